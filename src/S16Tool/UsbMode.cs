/*
 * Provides the USB connection mode. At construction it creates its own device list controller,
 * builds the static pages and refreshes the devices. Its status check enables the buttons and menu
 * only while running, and the device row only while stopped.
 */
using S16Tool.Lines;

namespace S16Tool
{
    internal sealed class UsbMode : UserMode
    {
        public UsbMode(MainForm _userInterface) : base(_userInterface)
        {
            ui.itsDeviceList = new DeviceListController(ui.itsDescriptorfactory, true, false, false);
            CreateStaticPages();
            ui.RefreshDevices();
        }

        public override void ControlStatus()
        {
            ui.itsButtonBox.ButtonsEnabled = ui.menu.ButtonEnabled = (ui.programState == Status.Running);
            AdvancedLine devices = (AdvancedLine)ui.itsConnectionPage.FindFirstLineByName("devices");
            devices.Enabled = (ui.programState == Status.Stopped);
        }

        public override string ToString()
        {
            return "Usb mode";
        }
    }
}
