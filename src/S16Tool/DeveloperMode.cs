/*
 * A UI mode built on NotStartMode that shows every menu section, the log view and the advanced
 * file and download lines. The constructor builds the device list and the static pages once.
 * Validate then shows the full screen, and Invalidate removes the A/D control fieldset that this
 * mode added to the shared device information page. ControlStatus enables or disables lines and
 * buttons from ui.programState and runs again at the end of ShowFullScreen.
 */
using S16Tool.Lines;
using System.CodeDom;
using System.Windows.Forms;

namespace S16Tool
{
	internal sealed class DeveloperMode : NotStartMode
	{
		public DeveloperMode(MainForm _userInterface) : base(_userInterface)
		{
			// The device list must exist before CreateStaticPages builds its controls on the
			// connection page, and RefreshDevices runs last so the list is filled only after those
			// controls exist.
			ui.itsDeviceList = new DeviceListController(ui.itsDescriptorfactory, true, true, true);
			CreateStaticPages();
			ui.RefreshDevices();
		}

		public override void Validate()
		{
			base.Validate();
			ShowFullScreen();
		}

		public override void Invalidate()
		{
			base.Invalidate();
			// Removes by name the fieldset that CreateStaticPages added, so the A/D control does
			// not stay on the device information page after this mode is left.
			ui.itsDeviceInformationPage.RemoveFunctionByName("adCtrlFunction");
		}

		private void CreateStaticPages()
		{
			ui.itsDeviceList.CreateUI(ui.itsConnectionPage, true, ui.MainButtonClicked, ui.CP210xDownload, ui.ManuallyRefreshDevices);

			// ControlStatus looks up the names "configpath", "fwfile" and "uartfwfile" again, so
			// renaming one here means renaming it there too. Each file line wires path selection,
			// its download or boot action and path edits to MainForm handlers.
			var advancedFieldset = new AdvancedFieldset("fs_advanced", Strings.T("Advanced settings"));
			var configPathLine = new FilePathLine("configpath", Strings.T("Config. path"), ui.itsPaths.Config, Strings.T("Download config."),true);
			configPathLine.SelectButtonClicked += ui.GetNewPath;
			configPathLine.PerformOperationClicked += ui.DownloadConfigByUser;
			configPathLine.PathChanged += ui.ConfigPathChanged;

			var fwFileLine = new FilePathLine("fwfile", Strings.T("Firmware path"), ui.itsPaths.Firmware, Strings.T("Download fw."), true);
			fwFileLine.SelectButtonClicked += ui.GetNewFile;
			fwFileLine.PerformOperationClicked += ui.DownloadFirmwareByUser;
			fwFileLine.PathChanged += ui.FwPathChanged;

			var uartFwFileLine = new FilePathLine("uartfwfile", Strings.T("Firmware path") + " (UART)", ui.itsPaths.UartFirmware, Strings.T("UART boot"), true);
			uartFwFileLine.SelectButtonClicked += ui.GetNewUartFile;
			uartFwFileLine.PerformOperationClicked += ui.StartUARTBootByUser;
			uartFwFileLine.PathChanged += ui.UartFwPathChanged;

			var logLine = new CheckBoxLine("showlog", Strings.T("Log view"), true);
			logLine.CheckBoxChanged += ui.LogBoxChanged;

			advancedFieldset.AddLine(configPathLine);
			advancedFieldset.AddLine(fwFileLine);
			advancedFieldset.AddLine(uartFwFileLine);
			advancedFieldset.AddLine(logLine);

			ui.itsAdvancedPage.AddFunction(advancedFieldset);
			ui.itsAdvancedPage.CreateUI();

			// DeviceInformationGui fills and clears the "adCtrl" line only when it finds it, so
			// adding the line here is what turns on the A/D control display.
			var adCtrlFunction = new OnlineFieldset("adCtrlFunction", true);
			var adCtrlLine = new OnlineRangeLine("adCtrl");
			adCtrlFunction.Title = @"A/D control";
			adCtrlLine.Title = @"A/D control";
			adCtrlFunction.AddLine(adCtrlLine);
			ui.itsDeviceInformationPage.AddFunction(adCtrlFunction);
			ui.itsDeviceInformationPage.RefreshUI();
		}

		public override void ControlStatus()
		{
			// The devices, euroGatewayIp and three file lines are used without null checks, so
			// they must exist on their pages. The baudrate and link lines and the two advanced
			// functions are optional and are checked before use.
			var deviceComboBox = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices");
			var euroGatewayIp = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("euroGatewayIp");
			var fwConfigFileLine = (AdvancedLine)ui.itsAdvancedPage.FindFirstLineByName("configpath");
			var fwFileLine = (AdvancedLine)ui.itsAdvancedPage.FindFirstLineByName("fwfile");
			var uartFwFileLine = (AdvancedLine)ui.itsAdvancedPage.FindFirstLineByName("uartfwfile");
			var baudRateLine = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("baudrate");
			var linkLine = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("link");

			// Device choice, gateway IP and UART boot can be used only while Stopped; config and
			// firmware download, the button box and the menu buttons only while Running. In any
			// other state both groups are disabled.
			deviceComboBox.Enabled = uartFwFileLine.Enabled = ui.programState == Status.Stopped;
			euroGatewayIp.Enabled = ui.programState == Status.Stopped;
			fwConfigFileLine.Enabled = fwFileLine.Enabled = ui.itsButtonBox.ButtonsEnabled = ui.menu.ButtonEnabled = ui.programState == Status.Running;
			if (baudRateLine != null && linkLine != null)
			{
				baudRateLine.Enabled = ui.programState == Status.Stopped;
				linkLine.Enabled = ui.programState == Status.Stopped;
			}

			var memReadFields = (DirectMemoryAccessField)ui.itsAdvancedPage.FindFunctionByName(@"fs_flashRead");
			if (memReadFields != null)
				memReadFields.Enabled = ui.programState == Status.Running;

			var requestField = (ManualRequestField)ui.itsAdvancedPage.FindFunctionByName(@"manualRequest");
			if (requestField != null)
				requestField.Enabled = ui.programState == Status.Running;
		}

		public override void LeavePage(FunctionPage page)
		{
			page.RestoreDeviceValue();
		}

		public override void StopCommunication()
		{
			base.StopCommunication();
			// Any pending config request is dropped when communication stops, so IsConfigNeeded
			// reads false until something sets it again.
			configNeeded = false;
		}

		bool configNeeded = false;

		public override bool ShowCOM
		{
			get { return true; }
		}

		public override bool IsConfigNeeded
		{
			get { return configNeeded; }
			set { configNeeded = value; }
		}

		public override bool IsPeriodicLogNeeded
		{
			get { return true; }
		}

		public override string ToString()
		{
			return "Developer mode";
		}

		protected override void ShowFullScreen()
		{
			base.ShowFullScreen();
			// The log box is shown whatever the showlog checkbox says. The connection page is
			// opened and the layout resized before ControlStatus runs, so the enabled states match
			// the current programState.
			ui.itsLogBox.Visible = true;
			ui.menu.SetVisibilityOfMenuElements(new S16Tool.Resources.MenuVisibility
			{
				communication = true,
				deviceInformation = true,
				parameters = true,
				systemSettings = true,
				online = true,
				events = true,
				help = true,
				advanced = true,
				corrections = true,
				printLedTitles = true,
				backMenu = true,
			});
			ui.menu.OpenMenuItem(ui.itsConnectionPage);
			ui.PerformResize();
			ControlStatus();
		}
	}
}
