/*
 * Provides a mode for editing parameters with no device connected. Construction lists the
 * available device XML files and builds a connection page with one fieldset offering a file list
 * and an Open button. Choosing an entry updates the selected device XML. Open builds the device
 * from that file, switches to the full-screen layout with the parameters menu, and opens the
 * parameter page. While the mode is active, the parameter page's Shown handler ReadParameters is
 * detached; Invalidate attaches it again.
 */
using System;

using S16Tool.Lines;
using S16Tool.Resources;

namespace S16Tool
{
    internal sealed class OfflineMode : NotStartMode
    {
        public OfflineMode(MainForm _mainForm) : base(_mainForm)
        {
            ui.GetAvailableDeviceXmls();
            CreateStaticPages();
        }

        public override void Validate()
        {
            // Detaching here and reattaching in Invalidate stops ReadParameters from running when
            // the parameter page is shown during this mode.
            ui.itsParamPage.Shown -= ui.ReadParameters;
            base.Validate();
        }

        /// <summary>
        /// Replaces the base version rather than extending it, so the device list is not disposed
        /// when this mode ends.
        /// </summary>
        public override void Invalidate()
        {
            if (fullScreen)
            {
                ui.FadeOut();
            }
            ui.SetRegistry();
            ui.itsParamPage.Shown += ui.ReadParameters;
        }

        private void CreateStaticPages()
        {
            string descriptorList = Utility.GetConfigNameListFromFileArray(ui.files);
            // Position of the currently selected XML within ui.files; it preselects the matching
            // list entry.
            int index = Utility.GetSelectedDeviceXmlIndex(ui.files, ui.itsPaths.DeviceXml);

            AdvancedFieldset fs = new AdvancedFieldset("fs_offline", Strings.T("Off-line parameterization"));
            ListAndButtonLine cmb = new ListAndButtonLine("availablefiles", Strings.T("Avaliable configurations"), Strings.T("Open"), descriptorList, index, true);
            cmb.ButtonClicked += OpenSelectedConfig;
            cmb.SelectionChanged += ui.SetSelectedDeviceXml;
            fs.AddLine(cmb);
            ui.itsConnectionPage.AddFunction(fs);
            ui.itsConnectionPage.CreateUI();
        }

        public override void ControlStatus()
        {
            ui.itsButtonBox.ButtonsEnabled = true;
        }

        public override void LeavePage(FunctionPage page)
        {
            // Leaving a page discards edits: values go back to their defaults and the changed
            // markers are cleared.
            page.SetDefault();
            page.ChangedReset();
        }

        public override bool IsConnectionNeeded
        { 
			get{ return false; }
        }

        public override string ToString()
        {
            return "Off-Line mode";
        }

        protected override void ShowFullScreen()
        {
            base.ShowFullScreen();

            MenuVisibility mv = new MenuVisibility();
            mv.parameters = mv.help = mv.printLedTitles = mv.backMenu = true;
            ui.menu.SetVisibilityOfMenuElements(mv);

            ui.itsParamPage.CreateUI();
            ControlStatus();
        }

        private void OpenSelectedConfig()
        {
            // With no files there is nothing to open, so the layout stays as it is.
            if (ui.files.Length < 1)
            {
                return;
            }
            string err = "";
            // BuildDevice fills err on failure; the message shows it with the shortened file path,
            // and the mode stays on the start layout.
            if (!ui.deviceInfo.BuildDevice(ui.itsPaths.DeviceXml, ref err))
            {
                MainForm.Error(Strings.T("Error in device descriptor file") + err +
                                Environment.NewLine + Utility.ShortenPath(ui.itsPaths.DeviceXml));
                return;
            }
            ShowFullScreen();
            ui.menu.OpenMenuItem(ui.itsParamPage);
            string descriptorList = Utility.GetConfigNameListFromFileArray(ui.files);
            int index = Utility.GetSelectedDeviceXmlIndex(ui.files, ui.itsPaths.DeviceXml);
            // descriptorList is comma-separated, so the entry at index is shown; for example
            // "A,B,C" with index 1 shows "B".
            ui.SetDisplayTexts(descriptorList.Split(',')[index], Colors.seltelorRed, null);
        }
    }
}
