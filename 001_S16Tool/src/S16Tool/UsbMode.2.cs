using S16Tool.Lines;
using S16Tool.Services;

namespace S16Tool
{
	/// <summary>
	/// USB connection mode; the device list is created here and disposed when the mode is
	/// invalidated.
	/// </summary>
	sealed class UsbMode : UserMode
	{
		public UsbMode(MainForm _userInterface) : base(_userInterface)
		{
			ui.itsDeviceList = new DeviceListController(ui.itsDescriptorfactory, true, false, false);
			CreateStaticPages();
			ui.RefreshDevices();
		}

		public override void ControlStatus()
		{
			// Buttons are usable only while communication runs; device selection only while
			// stopped. This assumes a "devices" line exists.
			ui.itsButtonBox.ButtonsEnabled = ui.menu.ButtonEnabled = ui.programState == Status.Running;
			((AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices")).Enabled = ui.programState == Status.Stopped;
		}

		public override string ToString() { return "Usb mode";	}
	}
}
