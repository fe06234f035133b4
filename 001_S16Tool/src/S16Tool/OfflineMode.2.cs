using System;
using System.Windows.Forms;

using S16Tool.Lines;
using S16Tool.Resources;

namespace S16Tool
{
	/// <summary>
	/// Offline editing mode: opens a saved device configuration from disk and edits its parameters
	/// without any device connection.
	/// </summary>
	sealed class OfflineMode : NotStartMode
	{
		public OfflineMode(MainForm _mainForm) : base(_mainForm)
		{
			ui.GetAvailableDeviceXmls();
			CreateStaticPages();
		}

		public override void Validate()
		{
			// Detaches the parameter reader attached in Invalidate, so showing the parameter page
			// in this mode does not try to read from a device.
			ui.itsParamPage.Shown -= ui.ReadParameters;
			base.Validate();
			
		}
		public override void Invalidate()
		{
			if(fullScreen)
				ui.FadeOut();
			ui.SetRegistry();
			// Reattaches the handler removed in Validate, so other modes read parameters again
			// when the parameter page is shown.
			ui.itsParamPage.Shown += ui.ReadParameters;
		}

		void CreateStaticPages()
		{
			String names = Utility.GetConfigNameListFromFileArray(ui.files);
			int configIndex = Utility.GetSelectedDeviceXmlIndex(ui.files, ui.itsPaths.DeviceXml);

			AdvancedFieldset fs = new AdvancedFieldset("fs_offline", Strings.T("Off-line parameterization"));

			ListAndButtonLine l = new ListAndButtonLine("availablefiles", Strings.T("Avaliable configurations"), Strings.T("Open"), names, configIndex, true);
			l.ButtonClicked += OpenSelectedConfig;
			l.SelectionChanged += ui.SetSelectedDeviceXml;
			fs.AddLine(l);

			ui.itsConnectionPage.AddFunction(fs);	

			ui.itsConnectionPage.CreateUI();
		}

		public override void ControlStatus()
		{
			ui.itsButtonBox.ButtonsEnabled = true;
		}

		public override void LeavePage(FunctionPage page)
		{
			page.SetDefault();
			page.ChangedReset();
		}

		public override bool IsConnectionNeeded { get { return false; } }
		public override string ToString() { return "Off-Line mode"; }

		protected override void ShowFullScreen()
		{
			base.ShowFullScreen();
			MenuVisibility mv = new MenuVisibility();
			mv.parameters = mv.help  = mv.printLedTitles = mv.backMenu = true;
			ui.menu.SetVisibilityOfMenuElements(mv);
			ui.itsParamPage.CreateUI();
			ControlStatus();
		}

		void OpenSelectedConfig()
		{
			// With no configuration files there is nothing to open, and the index lookup below
			// would have no list to pick from.
			if(ui.files.Length < 1)
				return;
            string error = "";
			// The device is built before switching to full screen, so a broken descriptor leaves
			// the start screen in place and only shows the error.
			if(!ui.deviceInfo.BuildDevice(ui.itsPaths.DeviceXml, ref error))
            {
                MainForm.Error(Strings.T("Error in device descriptor file") + error + Environment.NewLine + Utility.ShortenPath(ui.itsPaths.DeviceXml));
                return;
            }
            ShowFullScreen();
            ui.menu.OpenMenuItem(ui.itsParamPage);

			String names = Utility.GetConfigNameListFromFileArray(ui.files);
			int configIndex = Utility.GetSelectedDeviceXmlIndex(ui.files, ui.itsPaths.DeviceXml);
			// The name list is comma separated and indexed by the selected file's position, e.g.
			// "A,B,C" with index 1 shows "B".
			ui.SetDisplayTexts(names.Split(new char[]{','})[configIndex] , Colors.seltelorRed, null);
		}
	}
}
