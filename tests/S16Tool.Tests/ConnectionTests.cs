/*
 * Drives MainForm through the Gui helper and checks each connection path. The EuroGateway tests
 * check what the device information page shows, the saved descriptor file, the device chosen from
 * the command line and that disconnecting returns to Stopped. The rear connection test compares
 * the device list with the serial ports the machine reports. The USB test expects a "File cannot
 * be found" dialog and an empty list. The "gui" collection keeps xUnit from running these tests in
 * parallel with each other.
 */
using System.IO;
using System.IO.Ports;
using System.Linq;
using S16Tool;
using Xunit;

namespace S16Tool.Tests
{
    [Collection("gui")]
    public class ConnectionTests
    {
        [Fact]
        public void EuroGatewayConnectIdentifiesTheDeviceAndDisconnects()
        {
            MainForm form = Gui.ConnectToStandIn();
            Gui.Run(() =>
            {
                Assert.Equal("1234561", Gui.Shown(form.itsDeviceInformationPage, "serialNumber"));
                Assert.Equal("S16-SAMPLE-ORDER", Gui.Shown(form.itsDeviceInformationPage, "orderCode"));
                Assert.Equal("SAMPLE_CFG_637504311670890000.xml", Path.GetFileName(FilePaths.CurrentDeviceDescriptorFile));
                Assert.True(File.Exists(FilePaths.CurrentDeviceDescriptorFile));
                form.menu.OpenMenuItem(form.itsConnectionPage);
                // The Disconnect button is only looked up after the connection page has been
                // opened on the line above.
                Gui.ClickButton(form.connection_container, "Disconnect");
                Assert.Equal(Status.Stopped, form.programState);
                Assert.NotNull(Gui.FindButton(form.connection_container, "Connect"));
            });
        }

        [Fact]
        public void RequestedDeviceIdFromTheCommandLineIsTheOneConnected()
        {
            // The result is thrown away; only the evaluation of Gui.Device.Value is needed here,
            // because this test calls Gui.Start itself instead of Gui.ConnectToStandIn.
            Gui.Device.Value.GetType();
            // The serial number expected below differs from the first test's 1234561 only in its
            // last digit, which matches the "2" passed here.
            MainForm form = Gui.Start("127.0.0.1", "2");
            Gui.ClickTile(form, "EuroGateway mode");
            // The null check has to come before the Enabled check, or reading Enabled on a button
            // not yet created would throw.
            Gui.WaitFor(() => form.itsAppMode is EuroGatewayMode && Gui.FindButton(form.connection_container, "Connect") != null
                && Gui.FindButton(form.connection_container, "Connect").Enabled);
            Gui.Run(() => Gui.ClickButton(form.connection_container, "Connect"));
            Gui.WaitFor(() => Gui.Shown(form.itsDeviceInformationPage, "serialNumber") != "");
            Gui.Run(() => Assert.Equal("1234562", Gui.Shown(form.itsDeviceInformationPage, "serialNumber")));
        }

        [Fact]
        public void RearConnectionListsTheSerialPortsOfTheMachine()
        {
            MainForm form = Gui.Start();
            Gui.ClickTile(form, "Rear connection");
            string[] ports = SerialPort.GetPortNames();
            // With no serial ports the baudrate line is not waited for, so a machine without ports
            // still passes on an empty list.
            Gui.WaitFor(() => form.itsDeviceList.NumberOfDevices == ports.Length
                && (ports.Length == 0 || form.itsConnectionPage.FindFirstLineByName("baudrate") != null));
            // The expected text is the port names joined by commas, in the order GetPortNames
            // returns them.
            Gui.Run(() => Assert.Equal(string.Join(",", ports), form.itsDeviceList.DeviceList(false)));
        }

        [Fact]
        public void UsbSearchWithoutTheBridgeLibraryReportsItAndListsNothing()
        {
            MainForm form = Gui.Start();
            Gui.ClickTile(form, "USB connection");
            Gui.WaitFor(() => Gui.Dialogs.Any(x => x.Contains("File cannot be found")));
            Gui.Run(() => Assert.Equal(0, form.itsDeviceList.NumberOfDevices));
        }
    }
}
