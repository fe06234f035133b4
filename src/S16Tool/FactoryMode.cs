/*
 * Start mode for production: it builds a device list, then a single "Factory settings" fieldset
 * with path lines for configuration, firmware and UART firmware and a button to start
 * manufacturing, each path line wired to the form's select and path-changed handlers. Validate
 * opens the connection page, shows the back picture and hides the language flags without calling
 * the base Validate; Invalidate disposes the device list. IsConfigNeeded is a plain stored flag.
 */
using S16Tool.Lines;

namespace S16Tool
{
	internal sealed class FactoryMode : StartMode
	{
		private bool configNeeded;

		public FactoryMode(MainForm _userInterface) : base(_userInterface)
		{
			// The three flags are true, false, false here against false, true, false in
			// RearConnectionMode; their meaning lies in DeviceListController.
			ui.itsDeviceList = new DeviceListController(ui.itsDescriptorfactory, true, false, false);
			CreateStaticPages();
			ui.RefreshDevices();
		}

		public override void Validate()
		{
			ui.menu.OpenMenuItem(ui.itsConnectionPage);
			ui.pictureBack.Visible = true;
			ui.LanguageFlagsVisible = false;
		}

		public override void Invalidate()
		{
			base.Invalidate();
			ui.itsDeviceList.Dispose();
		}

		protected override void CreateStaticPages()
		{
			var fs_advanced = new AdvancedFieldset("fs_advanced", Strings.T("Factory settings"));

			var configPath = new FilePathLine("configpath", Strings.T("Config. path"), ui.itsPaths.Config,
				Strings.T("Download config."), false);
			var fwFile = new FilePathLine("fwfile", Strings.T("Firmware path"), ui.itsPaths.Firmware,
				Strings.T("Download firmware"), false);
			var uartFwFile = new FilePathLine("uartfwfile", Strings.T("Firmware path") + " (UART)", ui.itsPaths.UartFirmware,
				Strings.T("UART boot"), false);

			configPath.SelectButtonClicked += ui.GetNewPath;
			configPath.PathChanged += ui.ConfigPathChanged;
			fwFile.SelectButtonClicked += ui.GetNewFile;
			fwFile.PathChanged += ui.FwPathChanged;
			uartFwFile.SelectButtonClicked += ui.GetNewUartFile;
			uartFwFile.PathChanged += ui.UartFwPathChanged;

			var startFactory = new ButtonLine("factorybtn", Strings.T("Start manufacturing"), true,
				ui.StartDeviceManufacturing);

			fs_advanced.AddLine(configPath);
			fs_advanced.AddLine(fwFile);
			fs_advanced.AddLine(uartFwFile);
			fs_advanced.AddLine(startFactory);

			ui.itsConnectionPage.AddFunction(fs_advanced);
			// Built once, after all four lines are added to the fieldset and the fieldset to the
			// page.
			ui.itsConnectionPage.CreateUI();
		}

		public override bool IsConfigNeeded
		{
			get => configNeeded;
			set => configNeeded = value;
		}

		public override string ToString() => "Factory mode";
	}
}
