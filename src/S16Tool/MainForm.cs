/*
 * Runs the application's main window: the small start screen and the full-screen frame of the
 * working modes. The constructor reads the command line and the stored settings, loads the
 * descriptor schemas, builds every page over its container panel and binds the page buttons to
 * their handlers. MainForm_Load then starts in StartMode; later modes arrive through the start
 * page tiles, and GoBackToStart or closing stops communication first. Clicks on the menu and the
 * button box are passed to itsCurrentPage. Every message box goes through Show, which logs the
 * text and moves the box onto the UI thread when called from elsewhere; a timer drains the log
 * queues into the log panel.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using S16Tool.Resources;

namespace S16Tool
{
    /// <summary>
    /// The main window: the small start screen and the full-screen frame of the working modes. It
    /// owns the pages, the menu and the page buttons, drives the mode changes, and is the visitor
    /// that shows the results of the device requests.
    /// </summary>
    public partial class MainForm : Form, UserRequestVisitor
    {
        #region members

        public const string APPLICATION_VERSION = "1.0";

        /// <summary>
        /// The window that the static dialog helpers reach. It is set in the constructor and
        /// cleared at closing; after that, Show uses boxes without an owner.
        /// </summary>
        static MainForm theInstance;
        /// <summary>
        /// The thread that built the window. When Show cannot post a box to the window, it refuses
        /// to open one on any other thread.
        /// </summary>
        static Thread uiThread;
        /// <summary>
        /// Takes over the dialogs when set, so that tests are not blocked by a modal box.
        /// </summary>
        internal static Func<string, string, MessageBoxButtons, MessageBoxIcon, DialogResult> DialogSink;
        /// <summary>
        /// Takes over the modal file, folder and print preview dialogs when set, for the same reason.
        /// </summary>
        internal static Func<object, DialogResult> ModalSink;

        /// <summary>
        /// Stays null until MainForm_Load, which is why the resize, closing and device-change
        /// handlers test it.
        /// </summary>
        public AppMode itsAppMode;
        /// <summary>
        /// The page that receives the routed button, menu button and list clicks. It starts as the
        /// start page.
        /// </summary>
        public Page itsCurrentPage;
        public StartPage itsStartPage;
        public ConnectionPage itsConnectionPage;
        public DeviceInformationPage itsDeviceInformationPage;
        public ParametersPage itsParamPage;
        public SettingsPage itsSettingsPage;
        public OnlinePage itsOnlinePage;
        public EventPage itsEventPage;
        public HelpPage itsHelpPage;
        public AdvancedPage itsAdvancedPage;
        public AdCorrectionsPage itsAdCorrectionsPage;
        public FakePrintPage itsPrintPage;

        public DeviceListController itsDeviceList;
        public DescriptorFactory itsDescriptorfactory;
        public FilePaths itsPaths;
        public DeviceInfo deviceInfo;
        public Events events;
        public EventTemplate eventTemplate;
        /// <summary>
        /// Filled by GetAvailableDeviceXmls and indexed by SetSelectedDeviceXml. It is never null,
        /// so an empty array makes every index out of range.
        /// </summary>
        public string[] files = new string[0];
        /// <summary>
        /// WndProc refreshes the device list only while this is Stopped.
        /// </summary>
        public Status programState = Status.Stopped;
        public bool showOnPrimaryScreen = true;
        /// <summary>
        /// Stays IPAddress.Any when no address is given on the command line or the given one does
        /// not parse.
        /// </summary>
        public IPAddress srHmiAddress = IPAddress.Any;
        /// <summary>
        /// Stays 0 when no device id is given, and becomes 0 when the given one does not parse.
        /// </summary>
        public uint srHmiDeviceId;

        /// <summary>
        /// May be null; DestroyUI and closing close it only when it exists.
        /// </summary>
        Terminal itsTerminal;
        /// <summary>
        /// The cursor position within the header at the button press, used as the origin of the
        /// drag offsets.
        /// </summary>
        Point itsDragStart;

        #endregion

        #region constructors destructor

        /// <summary>
        /// The arguments may name the EuroGateway and the device behind it that the EuroGateway mode
        /// looks for: "&lt;ip address&gt; [device id]".
        /// </summary>
        public MainForm(string[] args)
        {
            // From here on, dialogs find the window through theInstance. Until its handle exists
            // and it is visible, Show falls back to a box without an owner.
            theInstance = this;
            uiThread = Thread.CurrentThread;
            InitializeComponent();

            if (args.Length > 0)
            {
                // On a failed parse TryParse sets the out value to null, and the next line turns
                // that back into IPAddress.Any; for example "abc" gives Any.
                IPAddress.TryParse(args[0], out srHmiAddress);
                srHmiAddress = srHmiAddress ?? IPAddress.Any;
            }
            if (args.Length > 1)
            {
                // A failed parse leaves 0; for example "12x" gives 0.
                uint.TryParse(args[1], out srHmiDeviceId);
            }

            // CreateSubKey opens the key or creates it, so on a first run the reads below get
            // their defaults.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(DeviceParameters.REGKEY);
            itsPaths = new FilePaths(key);
            // Uses the two-letter name that SetRegistry stores, or "en" on a first run.
            Strings.Culture = new CultureInfo(key.GetValue("Language", "en").ToString());
            // Stored by SetRegistry as the text of a bool. Any text other than "True" means false.
            showOnPrimaryScreen = key.GetValue("ShowOnPrimaryScreen", "True").ToString() == "True";

            // Does nothing when the directory already exists. GetAvailableDeviceXmls lists this
            // directory, and the log panel starts browsing in it.
            Directory.CreateDirectory(FilePaths.BASE_DIRECTORY);
            Log.StartLogToFile();

            var factory = new XmlDescriptorFactory();
            if (Directory.Exists(FilePaths.SCHEMAS_DIRECTORY))
            {
                // Each .xsd file is added under its file name without extension. Without the
                // schema directory the factory gets no schemas.
                foreach (string schema in Directory.GetFiles(FilePaths.SCHEMAS_DIRECTORY, "*.xsd"))
                {
                    // The using block closes each stream as soon as AddSchema returns.
                    using (Stream stream = File.OpenRead(schema))
                    {
                        factory.AddSchema(stream, Path.GetFileNameWithoutExtension(schema));
                    }
                }
            }
            // Unknown descriptor elements go to the general log, which the log timer shows in the
            // panel.
            factory.UnknownElement += Log.General;
            itsDescriptorfactory = factory;
            deviceInfo = new DeviceInfo(this);

            itsStartPage = new StartPage(startpage_container);
            itsConnectionPage = new ConnectionPage(connection_container);
            itsDeviceInformationPage = new DeviceInformationPage(devinfo_container);
            itsParamPage = new ParametersPage(param_container);
            itsSettingsPage = new SettingsPage(settings_container);
            itsOnlinePage = new OnlinePage(online_container);
            itsEventPage = new EventPage(events_container);
            itsHelpPage = new HelpPage(help_container);
            itsAdvancedPage = new AdvancedPage(advanced_container);
            itsAdCorrectionsPage = new AdCorrectionsPage(corrections_container);
            itsPrintPage = new FakePrintPage(main_container);
            DeviceInformationGui.Create(itsDeviceInformationPage);
            SystemSettings.CreateGui(itsSettingsPage);
            // The start and help pages are in the menu too, but menu_MenuElementClicked handles
            // their clicks without showing them as pages.
            menu.InitPages(new Page[] { itsConnectionPage, itsDeviceInformationPage, itsParamPage, itsSettingsPage,
                itsOnlinePage, itsEventPage, itsHelpPage, itsAdvancedPage, itsAdCorrectionsPage, itsPrintPage, itsStartPage });

            startpage_container.StartPageButtonClicked += OnStartPageButtonClicked;
            itsDeviceInformationPage.Button1Clicked += SetDeviceTime;
            // The parameter handlers: showing the page reads the active set. Buttons 1 to 4 load,
            // save, print and set defaults; the menu button writes, and the list picks a set.
            itsParamPage.Shown += ReadParameters;
            itsParamPage.Button1Clicked += LoadParameters;
            itsParamPage.Button2Clicked += SaveParameters;
            itsParamPage.Button3Clicked += PrintParameters;
            itsParamPage.Button4Clicked += SetDefaultParameters;
            itsParamPage.MenuButtonClicked += WriteParameters;
            itsParamPage.MenuComboBoxChanged += ParameterSetChanged;
            itsSettingsPage.Shown += ReadSettings;
            itsSettingsPage.Button1Clicked += PrintSettings;
            itsSettingsPage.MenuButtonClicked += WriteSettings;
            itsOnlinePage.Shown += StartOnlineRefresh;
            itsEventPage.Shown += ReadEventsByUser;
            itsEventPage.Button1Clicked += ReadEventsByUser;
            itsEventPage.Button2Clicked += ClearEvents;
            itsEventPage.Button3Clicked += ExportEvents;
            itsAdvancedPage.Button1Clicked += RestartDeviceByUser;
            itsAdvancedPage.Button2Clicked += ShowMemoryAccess;
            itsAdvancedPage.Button3Clicked += GetPerformance;
            itsAdvancedPage.Button4Clicked += ShowManualRequest;
            itsAdvancedPage.Button5Clicked += OpenTerminal;
            itsAdCorrectionsPage.Shown += ReadCorrections;

            itsLogBox.CurrentDirectory = FilePaths.BASE_DIRECTORY;
            // From here on, log entries queued on any thread reach the panel at each tick.
            itsLogTimer.Start();
            // The routed clicks already have a page before any mode has started.
            itsCurrentPage = itsStartPage;
        }

        #endregion

        #region dialogs

        /// <summary>
        /// Like the other helpers, this goes through Show, so it logs the text and may be called
        /// from any thread.
        /// </summary>
        public static void Error(string message)
        {
            Show(message, Strings.T("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void Information(string message)
        {
            Show(message, Strings.T("Information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// When Show posts the box to the UI thread it returns None at once, so a question asked
        /// off that thread reads as No.
        /// </summary>
        public static bool Question(string message)
        {
            return Show(message, Strings.T("Question"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// An input the user typed is not valid.
        /// </summary>
        public static void FormatError(string message)
        {
            Show(message, Strings.T("Invalid value"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Off the UI thread the box is posted to the window; a box shown on a worker thread would
        /// keep the process alive. Without a window the text only goes to the log.
        /// </summary>
        static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // theInstance is read once, so a close that clears it cannot change the form between
            // the checks below.
            MainForm form = theInstance;
            // Every text is logged, including texts the sink takes or the thread check suppresses.
            Log.General(caption + ": " + text);
            if (form != null && form.IsHandleCreated && form.InvokeRequired)
            {
                try
                {
                    // The posted call runs Show again on the UI thread. There InvokeRequired is
                    // false, so it reaches the sink or the box.
                    form.BeginInvoke(new Action(() => Show(text, caption, buttons, icon)));
                }
                catch (InvalidOperationException)
                {
                }
                // The caller does not wait for the posted box. It gets None whether the box was
                // posted or dropped because the handle went away.
                return DialogResult.None;
            }
            // The sink is checked after the thread hop, so while the window exists a test sink
            // runs on the UI thread.
            if (DialogSink != null)
            {
                return DialogSink(text, caption, buttons, icon);
            }
            if (Thread.CurrentThread != uiThread)
            {
                return DialogResult.None;
            }
            // The window owns the box only while it is visible.
            return (form != null && form.Visible) ? MessageBox.Show(form, text, caption, buttons, icon)
                                                  : MessageBox.Show(text, caption, buttons, icon);
        }

        #endregion

        #region layout

        public bool LanguageFlagsVisible
        {
            set { flag_en.Visible = flag_hu.Visible = value; }
        }

        /// <summary>
        /// Builds a new array on each call. The start page container and main_container are not in
        /// it.
        /// </summary>
        private Panel[] PageContainers
        {
            get
            {
                return new[] { connection_container, devinfo_container, param_container, settings_container,
                    online_container, events_container, help_container, advanced_container, corrections_container };
            }
        }

        public bool MainContentVisible
        {
            set { page_name.Visible = value; }
        }

        public void FadeIn()
        {
            // Steps of 0.25, each with a short wait. Starting from 0 this gives 0, 0.25, 0.5 and
            // 0.75, and the last line sets 1.
            for (double opacity = Opacity; opacity < 1; opacity += 0.25)
            {
                Opacity = opacity;
                Utility.WaitFor(10);
            }
            Opacity = 1;
        }

        public void FadeOut()
        {
            // Starting from 1 this gives 1, 0.75, 0.5 and 0.25, and the last line sets 0.
            for (double opacity = Opacity; opacity > 0; opacity -= 0.25)
            {
                Opacity = opacity;
                Utility.WaitFor(10);
            }
            Opacity = 0;
        }

        /// <summary>
        /// Places the frame of the full-screen layout: the menu under the logo, the content right of
        /// the menu, the page buttons under it.
        /// </summary>
        public void SetLocationOfElements()
        {
            logo.Location = new Point(25, 5);
            // Placed from logo.Bottom, so the logo must be placed first.
            menu.Location = new Point(6, logo.Bottom + 5);
            page_name.Location = new Point(UIParameters.MAIN_MARGIN, 15);
            foreach (Panel container in PageContainers)
            {
                // Every page sits H1_MARGIN below the top of the content. PerformResize subtracts
                // the same margin from the page height.
                container.Location = new Point(0, UIParameters.H1_MARGIN);
            }
            pictureBack.Location = new Point(logo.Right + 8, logo.Top + 5);
            actualMessage.Location = new Point(main_container.Left + 300, main_container.Top + 25);
            // Keeps the message above the page containers that share its area.
            actualMessage.BringToFront();
        }

        /// <summary>
        /// Sizes the content, the pages and the log panel from the client area.
        /// </summary>
        public void PerformResize()
        {
            // For example, a client height of 800, a status strip of 22 and a button box of 40
            // give 800 - 22 - 40 - 10 = 728. The buttons go at 733, and the progress bar sits
            // above 728, right-aligned with the buttons.
            int bottom = ClientSize.Height - StatusStrip.Height - itsButtonBox.Height - 10;
            itsButtonBox.Location = new Point(main_container.Left, bottom + 5);
            itsProgressBar.Location = new Point(itsButtonBox.Right - itsProgressBar.Width, bottom - itsProgressBar.Height - 5);
            int width = ClientSize.Width - main_container.Left - 10;
            // A visible log panel takes its own height off the bottom, and the content shrinks to
            // end 5 pixels above it.
            if (itsLogBox.Visible)
            {
                itsLogBox.Size = new Size(width, itsLogBox.Height);
                itsLogBox.Location = new Point(main_container.Left, bottom - itsLogBox.Height);
                bottom = itsLogBox.Top - 5;
            }
            main_container.Size = new Size(width, bottom - main_container.Top);
            int pageHeight = main_container.Height - UIParameters.H1_MARGIN;
            // The print and start pages are not resized here.
            foreach (Page page in new Page[] { itsConnectionPage, itsDeviceInformationPage, itsParamPage, itsSettingsPage,
                itsOnlinePage, itsEventPage, itsHelpPage, itsAdvancedPage, itsAdCorrectionsPage })
            {
                page.Resize(width, pageHeight);
            }
        }

        /// <summary>
        /// Shows the opened configuration or device in the status bar.
        /// </summary>
        public void SetDisplayTexts(string text, Color color, string subText)
        {
            deviceNameLabel.Text = text;
            deviceNameLabel.ForeColor = color;
            // A null subtext clears the second label.
            deviceSubLabel.Text = subText ?? "";
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // Before MainForm_Load there is no mode, so there is no resize.
            if (itsAppMode != null && itsAppMode.IsResizeAllowed)
            {
                PerformResize();
            }
        }

        private void content_startHeader_MouseDown(object sender, MouseEventArgs e)
        {
            itsDragStart = e.Location;
        }

        /// <summary>
        /// Drags the borderless start window by its header.
        /// </summary>
        private void content_startHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // e.X and e.Y are relative to the header, so the window moves by the cursor's
                // offset from the press point. For example, a press at (10,5) and a move to (15,7)
                // shift the window by (5,2).
                Location = new Point(Location.X + e.X - itsDragStart.X, Location.Y + e.Y - itsDragStart.Y);
            }
        }

        #endregion

        #region modes and pages

        private void MainForm_Load(object sender, EventArgs e)
        {
            var start = new StartMode(this);
            itsAppMode = start;
            // The mode is stored before Validate runs, so anything Validate reaches through the
            // form finds it as itsAppMode.
            start.Validate();
        }

        /// <summary>
        /// The tile has already created the mode, and a StartMode-derived one has invalidated the
        /// previous mode itself.
        /// </summary>
        private void OnStartPageButtonClicked(AppMode newMode)
        {
            itsAppMode = newMode;
            itsAppMode.Validate();
        }

        private void GoBackToStart()
        {
            // The mode may refuse the leave; then the current mode and page stay.
            if (!itsAppMode.IsPageLeaveAllowed())
            {
                return;
            }
            // Communication stops before the new StartMode replaces the mode.
            itsAppMode.StopCommunication();
            var start = new StartMode(this);
            itsAppMode = start;
            start.Validate();
        }

        private void pictureBack_Click(object sender, EventArgs e)
        {
            GoBackToStart();
        }

        private void menu_MenuElementClicked(Page page, bool forced)
        {
            // The start and help entries are never shown as pages: one goes back to the start
            // screen, the other opens a document.
            if (page == itsStartPage)
            {
                GoBackToStart();
                return;
            }
            if (page == itsHelpPage)
            {
                OpenHelp();
                return;
            }
            // Show may refuse the page. Only an accepted change updates the menu and the online
            // refresh.
            if (page.Show(this))
            {
                menu.AllowPageChange(!itsAppMode.IsConnectionNeeded);
                // The online refresh is stopped unless the current page is the online page.
                if (itsCurrentPage != itsOnlinePage)
                {
                    StopOnlineRefresh();
                }
            }
        }

        private void menu_MenuButtonClicked()
        {
            itsCurrentPage.PerformMenuButtonFunction();
        }

        private void menu_MenuComboBoxChanged(byte index)
        {
            itsCurrentPage.PerformListBoxChangedFunction(index);
        }

        private void itsButtonBox_ButtonClicked(int number)
        {
            itsCurrentPage.PerformButtonFunction(number);
        }

        /// <summary>
        /// Opens the help of the current language, or the English one when it has none.
        /// </summary>
        private void OpenHelp()
        {
            string path = Utility.GetCurrentHelpPath();
            if (!File.Exists(new Uri(path).LocalPath))
            {
                // The path is in URI form, so the culture folder is swapped with forward slashes.
                // For example ".../Help/hu/..." becomes ".../Help/en/...".
                path = path.Replace("/Help/" + Strings.Culture + "/", "/Help/en/");
            }
            try
            {
                // The path is handed to the shell, which opens it with its default program.
                Process.Start(path);
            }
            catch (Exception exc) when (exc is System.ComponentModel.Win32Exception || exc is FileNotFoundException)
            {
                Error(Strings.T("The help cannot be opened: {0}", exc.Message));
            }
        }

        /// <summary>
        /// Undoes the start of a working mode; the static pages stay.
        /// </summary>
        public void DestroyUI()
        {
            // The description-built pages go first, then the connection and advanced pages. The
            // page containers are hidden and the start container is shown.
            DestroyConfigUI();
            itsConnectionPage.Remove();
            itsAdvancedPage.Remove();
            foreach (Panel container in PageContainers)
            {
                container.Visible = false;
            }
            startpage_container.Visible = true;
            itsTerminal?.Close();
            DeviceInformationGui.ClearValues(itsDeviceInformationPage);
            SetDisplayTexts("", Color.Black, null);
        }

        /// <summary>
        /// Removes what DeviceInfo.BuildDevice built from a device description.
        /// </summary>
        public void DestroyConfigUI()
        {
            itsParamPage.Remove();
            itsOnlinePage.Remove();
            itsAdCorrectionsPage.Remove();
            // events is null when no description was built or it was already removed, so a second
            // call skips this.
            if (events != null)
            {
                events.RemoveUI();
                events = null;
            }
            eventTemplate = null;
            // Emptied so that Accept(ActiveParametersRead) fills the parameter set list fresh for
            // the next device.
            menu.parsetComboBox.Items.Clear();
        }

        /// <summary>
        /// Prints a page of lines through a print preview, where the user picks the printer.
        /// </summary>
        private void PrintPage(FunctionPage page)
        {
            using (var document = new System.Drawing.Printing.PrintDocument())
            using (var preview = new PrintPreviewDialog())
            {
                document.DocumentName = page.Name;
                // Runs for each printed page. MarginBounds is copied into area, which Print may
                // change by ref without touching e.
                document.PrintPage += (sender, e) =>
                {
                    Rectangle area = e.MarginBounds;
                    page.Print(ref area, e);
                };
                preview.Document = document;
                // The document and the preview are disposed when the preview closes.
                ShowModal(preview);
            }
        }

        /// <summary>
        /// Shows a file, folder or print preview dialog over the window.
        /// </summary>
        internal DialogResult ShowModal(object dialog)
        {
            if (ModalSink != null)
            {
                return ModalSink(dialog);
            }
            // Open, save and folder dialogs are CommonDialogs; any other object is cast to Form,
            // as a print preview is.
            return (dialog is CommonDialog) ? ((CommonDialog)dialog).ShowDialog(this) : ((Form)dialog).ShowDialog(this);
        }

        #endregion

        #region language

        private void flag_en_Click(object sender, EventArgs e)
        {
            SetCulture("en");
        }

        private void flag_hu_Click(object sender, EventArgs e)
        {
            SetCulture("hu");
        }

        private void SetCulture(string language)
        {
            Strings.Culture = new CultureInfo(language);
            // Setting the culture first lets every part fetch its texts in the new language.
            SetLanguage();
        }

        /// <summary>
        /// Applies the texts of the current language to every part of the window.
        /// </summary>
        public void SetLanguage()
        {
            startpage_container.SetLanguage();
            menu.SetLanguage();
            itsLogBox.SetLanguage();
            events?.SetLanguage();
            DeviceInformationGui.SetLanguage(itsDeviceInformationPage);
            // The page title and button texts are taken from the current page.
            page_name.Text = itsCurrentPage.Name;
            itsButtonBox.Button1Text = itsCurrentPage.ButtonTitle1;
            itsButtonBox.Button2Text = itsCurrentPage.ButtonTitle2;
            itsButtonBox.Button3Text = itsCurrentPage.ButtonTitle3;
            itsButtonBox.Button4Text = itsCurrentPage.ButtonTitle4;
            itsButtonBox.Button5Text = itsCurrentPage.ButtonTitle5;
            itsButtonBox.Button6Text = itsCurrentPage.ButtonTitle6;
            menu.ButtonText = itsCurrentPage.MenuButtonTitle;
            itsSettingsPage.Remove();
            // The settings page is removed and built again rather than relabelled.
            SystemSettings.CreateGui(itsSettingsPage);
        }

        #endregion

        #region registry, log and closing

        public void SetRegistry()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(DeviceParameters.REGKEY);
            key.SetValue("LastConfigPath", itsPaths.Config);
            key.SetValue("LastFWFile", itsPaths.Firmware);
            key.SetValue("LastUartFWFile", itsPaths.UartFirmware);
            key.SetValue("LastDeviceXml", itsPaths.DeviceXml);
            // The same two-letter name that the constructor reads back into Strings.Culture.
            key.SetValue("Language", Strings.Culture.TwoLetterISOLanguageName);
            key.SetValue("ShowOnPrimaryScreen", showOnPrimaryScreen.ToString());
            // With no device list, or an empty serial number, the previously stored device stays.
            if (itsDeviceList != null && itsDeviceList.CurrentSerialNumber != "")
            {
                key.SetValue("Device", itsDeviceList.CurrentSerialNumber);
            }
        }

        /// <summary>
        /// The log queues are filled on every thread and emptied into the log panel here.
        /// </summary>
        private void itsLogTimer_Tick(object sender, EventArgs e)
        {
            // The general, device and link queues go to three different panel methods on each
            // tick.
            foreach (LogEntry entry in Log.GetGeneralEntries())
            {
                itsLogBox.AddMessage(entry);
            }
            foreach (LogEntry entry in Log.GetDeviceEntries())
            {
                itsLogBox.AddS16Message(entry);
            }
            foreach (LinkLogEntry entry in Log.GetLinkEntries())
            {
                itsLogBox.AddLinkMessage(entry);
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The mode can refuse the close, which then cancels it and leaves everything running.
            if (itsAppMode != null && !itsAppMode.IsPageLeaveAllowed())
            {
                e.Cancel = true;
                return;
            }
            if (itsAppMode != null)
            {
                itsAppMode.StopCommunication();
                // The mode is invalidated only after its communication has stopped.
                itsAppMode.Invalidate();
            }
            itsLogTimer.Stop();
            itsOnlineTimer.Stop();
            itsTerminal?.Close();
            Log.StopLogToFile();
            // Dialogs raised after this no longer find the window.
            theInstance = null;
        }

        /// <summary>
        /// A plugged or removed USB device refreshes the list while nothing is connected.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // The base handling runs first for every message, whether or not a refresh follows.
            base.WndProc(ref m);
            // A refresh needs a mode that permits it, a stopped program and an existing device
            // list; otherwise the message is ignored.
            if (m.Msg == WM.DEVICECHANGE && itsAppMode != null && itsAppMode.IsDeviceRefreshPermitted
                && programState == Status.Stopped && itsDeviceList != null)
            {
                int code = m.WParam.ToInt32();
                // Only arrival, complete removal and node changes refresh the list; other
                // device-change codes are ignored.
                if (code == DBT.DEVICEARRIVAL || code == DBT.DEVICEREMOVECOMPLETE || code == DBT.DEVNODES_CHANGED)
                {
                    RefreshDevices();
                }
            }
        }

        #endregion
    }
}
