/*
 * Lays out six ModeButton tiles and routes their callbacks: hover enters and leaves change the
 * info text, and each text change runs a timer-driven fade of the info icon through
 * ChangeInfoOpacity. A click looks up the tile's AppMode type, creates it with the MainForm given
 * to SetUI and raises StartPageButtonClicked with the new mode. SetUI must run before clicks do
 * anything, and SetLanguage fills in titles, hover texts and the default info text. The fade state
 * (fadeIn, fadeCounter) is shared between StartFade and the timer tick, and mouseIsOnControl is
 * shared between the enter and leave handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using S16Tool.Properties;

namespace S16Tool.Resources
{
  /// <summary>
  /// Start page of connection-mode tiles. Hover text appears below them with a fading icon. A click
  /// creates the matching AppMode and raises StartPageButtonClicked.
  /// </summary>
  public class StartPageContainer : UserControl
  {
    public event Action<AppMode> StartPageButtonClicked;

    /// <summary>
    /// Each tile maps to an AppMode subtype created by Activator. Every listed type needs a public
    /// constructor taking a MainForm.
    /// </summary>
    private readonly Dictionary<ModeButton, Type> buttonModes = new Dictionary<ModeButton, Type>(); 
    private bool hasFullUserRights;
    /// <summary>
    /// Set on every tile enter and cleared at the start of each leave, so a leave can tell whether
    /// another tile was entered during its wait.
    /// </summary>
    private bool mouseIsOnControl;
    private MainForm itsUI;
    private const float FADE_COUNTER_MAX = 20f;
    /// <summary>
    /// Read on every tick, so it decides the direction of whichever fade is running at that moment.
    /// </summary>
    private bool fadeIn;
    private float fadeCounter;
    private IContainer components;
    private Label separator;
    private ModeButton usbBtn;
    private ModeButton opticalBtn;
    private ModeButton offlineBtn;
    private ModeButton factoryBtn;
    private ModeButton developerBtn;
    private Label infoLabel;
    /// <summary>
    /// A Windows Forms timer, so ticks run on the UI thread and can touch infoPicture directly.
    /// </summary>
    private Timer fadeTimer = new Timer();
    private ModeButton euroGWbutton;
    private PictureBox infoPicture;

    public StartPageContainer()
    {
      InitializeComponent();
      
      // Each tile must be added once, since Dictionary.Add throws on a duplicate key.
      buttonModes.Add(usbBtn, typeof(UsbMode));
      buttonModes.Add(opticalBtn, typeof(RearConnectionMode));
      buttonModes.Add(offlineBtn, typeof(OfflineMode));
      buttonModes.Add(euroGWbutton, typeof(EuroGatewayMode));
      buttonModes.Add(factoryBtn, typeof(FactoryMode));
      buttonModes.Add(developerBtn, typeof(DeveloperMode));

      // This wiring must follow InitializeComponent, which creates the tiles.
      foreach (var mode in buttonModes)
      {
        mode.Key.MouseEntered += Control_mouseEnter;
        mode.Key.MouseLeft += Control_mouseLeave;
        mode.Key.ButtonClicked += ButtonClick;
      }

      // With FADE_COUNTER_MAX at 20, one fade paints 21 frames, one per tick.
      fadeTimer.Interval = 5;
      fadeTimer.Tick += FadeTimer_Tick;
    }

    public bool FullUserRights
    {
      get { return hasFullUserRights; }
      // Until this is set, InitializeComponent leaves the factory and developer tiles and the info
      // icon hidden but the info label shown.
      set
      {
        // The factory and developer row sits where the info icon and text are, so they swap
        // visibility. The separator grows from 151 to 230 pixels to span the third row.
        factoryBtn.Visible = developerBtn.Visible = value;
        infoPicture.Visible = infoLabel.Visible = !value;
        hasFullUserRights = value;
        separator.Size = value ? new Size(2, 230) : new Size(2, 151);
      }
    }

    /// <summary>
    /// Each title passes through ModeButton.Title, which cuts it at 20 characters. Only four tiles
    /// get hover text here; the factory and developer tiles keep the empty DetailedInfo from
    /// InitializeComponent.
    /// </summary>
    public void SetLanguage()
    {
      usbBtn.Title = Strings.T("USB connection");
      opticalBtn.Title = Strings.T("Rear connection");
      offlineBtn.Title = Strings.T("Off-line mode");
      euroGWbutton.Title = Strings.T("EuroGateway mode");
      factoryBtn.Title = Strings.T("Device manufacturing");
      developerBtn.Title = Strings.T("Developer mode");

      usbBtn.DetailedInfo = Strings.T("You can directly connect the S16 protection device via " +
        "its USB service port on the front panel. This mode enables the fastest connection.");
      opticalBtn.DetailedInfo = Strings.T("This mode lets you reach all of S16 protection devices" +
        " connected to the substation communication network via their serial port on the back panel.");
      offlineBtn.DetailedInfo = Strings.T("This mode displays the default parameter values of a selected" +
        " configuration. This helps you to set and save parameters to file for a future use.");
      euroGWbutton.DetailedInfo = Strings.T("This mode allows you to reach remote S16 protection devices" +
        " on IP network using EuroGateway.");

      // On the auto-sized label, a new text can change its size, and infoLabel_SizeChanged then
      // centres it again.
      infoLabel.Text = DefaultText;
    }

    public void SetUI(MainForm ui)
    {
      itsUI = ui;
    }

    public void Control_mouseEnter(string detailedInfo)
    {
      mouseIsOnControl = true;
      SetInfoText(detailedInfo);
    }

    /// <summary>
    /// If another tile raises MouseEntered during the wait, the flag is set again. Its text is then
    /// kept instead of flashing the default.
    /// </summary>
    public void Control_mouseLeave()
    {
      mouseIsOnControl = false;
      Utility.WaitFor(10);
      if (mouseIsOnControl)
      {
        return;
      }
      SetInfoText(DefaultText);
    }

    private String DefaultText
    {
      get { return Strings.T("Please select one of the connection options above or click to visit our help"); }
    }

    private void OnRaiseStartPageButtonClickEvent(AppMode newMode)
    {
      var startPageButtonClicked = StartPageButtonClicked;
      if (startPageButtonClicked != null)
      {
        startPageButtonClicked(newMode);
      }
    }

    private void infoLabel_SizeChanged(object sender, EventArgs e)
    {
      // Centres the auto-sized label in the 78-pixel band starting at y 165. A 14-pixel line lands
      // at 165 + 32 = 197.
      infoLabel.Location = new Point(65, 165 + (infoLabel.MaximumSize.Height - infoLabel.Size.Height) / 2);
    }

    private void info_Clicked(object sender, EventArgs e)
    {
      // A click on either the label or the icon opens the help path with the shell's default
      // handler.
      System.Diagnostics.Process.Start(Utility.GetCurrentHelpPath());
    }

    private void ButtonClick(ModeButton sender)
    {
      // Clicks are ignored until SetUI has supplied the MainForm passed to each mode.
      if (itsUI == null)
      {
        return;
      }
      Type modeType;
      // Every tile wired in the constructor is a key. An unknown sender would leave modeType null, and
      // CreateInstance would throw.
      buttonModes.TryGetValue(sender, out modeType);
      var newMode = (AppMode)Activator.CreateInstance(modeType, itsUI);
      // The container keeps no reference to the mode, so every click creates a fresh instance.
      OnRaiseStartPageButtonClickEvent(newMode);
    }

    private void SetInfoText(string text)
    {
      // Identical text does not restart the fade.
      if (infoLabel.Text == text)
      {
        return;
      }
      // Both calls only set the direction and restart the counter, so the timer runs the fade-in
      // set last.
      FadeOut();
      infoLabel.Text = text;
      FadeIn();
    }

    private void ChangeInfoOpacity(float opacityvalue)
    {
      // The icon is loaded again and drawn on each frame, so every tick starts from the original
      // and not from an already faded image.
      var infoImage = S16Tool.Properties.Resources.info;
      var newImage = new Bitmap(infoImage.Width, infoImage.Height);
      using (var graphics = Graphics.FromImage(newImage))
      {
        // Matrix33 scales the alpha channel: 0 gives a transparent icon, 1 the original.
        var colorMatrix = new ColorMatrix { Matrix33 = opacityvalue };
        var attr = new ImageAttributes();
        attr.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
        graphics.DrawImage(infoImage, new Rectangle(0, 0, newImage.Width, newImage.Height), 0, 0, infoImage.Width,
          infoImage.Height, GraphicsUnit.Pixel, attr);
        attr.Dispose();
      }
      infoImage.Dispose();
      // The old image is disposed only after the PictureBox holds the new one, so it never shows a
      // disposed bitmap.
      Image oldImage = infoPicture.Image;
      infoPicture.Image = newImage;
      oldImage.Dispose();
      infoPicture.Invalidate();
    }

    private void FadeOut()
    {
      fadeIn = false;
      StartFade();
    }

    private void FadeIn()
    {
      fadeIn = true;
      StartFade();
    }

    private void StartFade()
    {
      // Restarting sets the counter back to 20 even if a fade is running, and Start leaves an
      // already running timer running.
      fadeCounter = FADE_COUNTER_MAX;
      fadeTimer.Start();
    }

    /// <summary>
    /// Opacity follows the counter from 20 down to 0. In a fade-in, counter 5 gives 1 - 5/20 =
    /// 0.75. The tick at 0 still paints full opacity before the timer stops.
    /// </summary>
    private void FadeTimer_Tick(object sender, EventArgs e)
    {
      // The counter drops by whole numbers from 20, so the float equality with 0 is exact.
      if (fadeCounter == 0)
      {
        fadeTimer.Stop();
      }
      var tempCounter = fadeCounter / FADE_COUNTER_MAX;
      // In a fade-out, counter 5 gives 5/20 = 0.25.
      var opacity = fadeIn ? 1 - tempCounter : tempCounter;
      ChangeInfoOpacity(opacity);
      // After the final tick the counter sits at -1 until StartFade resets it.
      fadeCounter--;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      var componentResourceManager = new ComponentResourceManager(typeof(StartPageContainer));
      separator = new Label();
      infoLabel = new Label();
      infoPicture = new PictureBox();
      euroGWbutton = new ModeButton();
      developerBtn = new ModeButton();
      factoryBtn = new ModeButton();
      offlineBtn = new ModeButton();
      opticalBtn = new ModeButton();
      usbBtn = new ModeButton();
      ((ISupportInitialize)infoPicture).BeginInit();
      SuspendLayout();

      separator.BorderStyle = BorderStyle.Fixed3D;
      separator.Location = new Point(319, 10);
      separator.Name = "separator";
      separator.Size = new Size(2, 151);
      separator.TabIndex = 0;

      infoLabel.AutoSize = true;
      infoLabel.BackColor = Color.Transparent;
      infoLabel.Font = new Font("Verdana", 9f, FontStyle.Regular, GraphicsUnit.Point, 238);
      infoLabel.Location = new Point(65, 195);
      infoLabel.MaximumSize = new Size(533, 78);
      infoLabel.Name = "infoLabel";
      infoLabel.Size = new Size(59, 14);
      infoLabel.TabIndex = 6;
      infoLabel.Text = "info text";
      infoLabel.TextAlign = ContentAlignment.MiddleLeft;
      infoLabel.SizeChanged += infoLabel_SizeChanged;
      infoLabel.Click += info_Clicked;
      infoLabel.Cursor = Cursors.Hand;


      infoPicture.BackColor = Color.Transparent;
      infoPicture.Image = (Image)componentResourceManager.GetObject("infoPicture.Image");
      infoPicture.Location = new Point(40, 194);
      infoPicture.Name = "infoPicture";
      infoPicture.Size = new Size(20, 20);
      infoPicture.TabIndex = 8;
      infoPicture.TabStop = false;
      infoPicture.Visible = false;
      infoPicture.Click += info_Clicked;
      infoPicture.Cursor = Cursors.Hand;

      euroGWbutton.BackColor = Color.Transparent;
      euroGWbutton.Cursor = Cursors.Hand;
      euroGWbutton.DetailedInfo = "";
      euroGWbutton.Location = new Point(339, 7);
      euroGWbutton.MaximumSize = new Size(279, 78);
      euroGWbutton.MinimumSize = new Size(279, 78);
      euroGWbutton.Name = "euroGWbutton";
      euroGWbutton.Picture = S16Tool.Properties.Resources.egw;
      euroGWbutton.Size = new Size(279, 78);
      euroGWbutton.TabIndex = 7;
      euroGWbutton.Title = "title";

      developerBtn.BackColor = Color.Transparent;
      developerBtn.Cursor = Cursors.Hand;
      developerBtn.DetailedInfo = "";
      developerBtn.Location = new Point(339, 165);
      developerBtn.MaximumSize = new Size(279, 78);
      developerBtn.MinimumSize = new Size(279, 78);
      developerBtn.Name = "developerBtn";
      developerBtn.Picture = S16Tool.Properties.Resources.developer;
      developerBtn.Size = new Size(279, 78);
      developerBtn.TabIndex = 5;
      developerBtn.Title = "title";
      developerBtn.Visible = false;

      factoryBtn.BackColor = Color.Transparent;
      factoryBtn.Cursor = Cursors.Hand;
      factoryBtn.DetailedInfo = "";
      factoryBtn.Location = new Point(20, 165);
      factoryBtn.MaximumSize = new Size(279, 78);
      factoryBtn.MinimumSize = new Size(279, 78);
      factoryBtn.Name = "factoryBtn";
      factoryBtn.Picture = S16Tool.Properties.Resources.factory;
      factoryBtn.Size = new Size(279, 78);
      factoryBtn.TabIndex = 4;
      factoryBtn.Title = "title";
      factoryBtn.Visible = false;

      offlineBtn.BackColor = Color.Transparent;
      offlineBtn.Cursor = Cursors.Hand;
      offlineBtn.DetailedInfo = "";
      offlineBtn.Location = new Point(339, 86);
      offlineBtn.MaximumSize = new Size(279, 78);
      offlineBtn.MinimumSize = new Size(279, 78);
      offlineBtn.Name = "offlineBtn";
      offlineBtn.Picture = S16Tool.Properties.Resources.offline;
      offlineBtn.Size = new Size(279, 78);
      offlineBtn.TabIndex = 3;
      offlineBtn.Title = "title";

      opticalBtn.BackColor = Color.Transparent;
      opticalBtn.Cursor = Cursors.Hand;
      opticalBtn.DetailedInfo = "";
      opticalBtn.Location = new Point(20, 86);
      opticalBtn.MaximumSize = new Size(279, 78);
      opticalBtn.MinimumSize = new Size(279, 78);
      opticalBtn.Name = "opticalBtn";
      opticalBtn.Picture = S16Tool.Properties.Resources.optical;
      opticalBtn.Size = new Size(279, 78);
      opticalBtn.TabIndex = 2;
      opticalBtn.Title = "title";

      usbBtn.BackColor = Color.Transparent;
      usbBtn.Cursor = Cursors.Hand;
      usbBtn.DetailedInfo = "";
      usbBtn.Location = new Point(20, 7);
      usbBtn.MaximumSize = new Size(279, 78);
      usbBtn.MinimumSize = new Size(279, 78);
      usbBtn.Name = "usbBtn";
      usbBtn.Picture = S16Tool.Properties.Resources.usb;
      usbBtn.Size = new Size(279, 78);
      usbBtn.TabIndex = 1;
      usbBtn.Title = "title";

      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = Color.FromArgb(239, 239, 239);
      Controls.Add(infoPicture);
      Controls.Add(euroGWbutton);
      Controls.Add(infoLabel);
      Controls.Add(developerBtn);
      Controls.Add(factoryBtn);
      Controls.Add(offlineBtn);
      Controls.Add(opticalBtn);
      Controls.Add(usbBtn);
      Controls.Add(separator);
      DoubleBuffered = true;
      MaximumSize = new Size(638, 250);
      MinimumSize = new Size(638, 250);
      Name = "StartPageContainer";
      Size = new Size(638, 250);
      ((ISupportInitialize)infoPicture).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
