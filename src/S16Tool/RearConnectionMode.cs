/*
 * User mode for a rear connection: it builds the device list and, in ControlStatus, enables
 * buttons and menu only while running and the device, baud rate and link lines only while stopped.
 */
using S16Tool;
using S16Tool.Lines;

namespace S16Tool
{
	internal sealed class RearConnectionMode : UserMode
	{
		public RearConnectionMode(MainForm _userInterface) : base(_userInterface)
		{
			ui.itsDeviceList = new DeviceListController(ui.itsDescriptorfactory, false, true, false);
			CreateStaticPages();
			ui.RefreshDevices();
		}

		public override void ControlStatus()
		{
			ui.itsButtonBox.ButtonsEnabled = ui.menu.ButtonEnabled = ui.programState == Status.Running;
			var devices = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices");
			var baudRate = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("baudrate");
			var connectionType = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("link");

			devices.Enabled = ui.programState == Status.Stopped;
			// The baud rate and link lines may be absent from the page, so they change only when
			// both are found.
			if (baudRate != null && connectionType != null)
			{
				connectionType.Enabled = baudRate.Enabled = ui.programState == Status.Stopped;
			}

		}

		public override string ToString() => "Rear connection mode";
	}
}
