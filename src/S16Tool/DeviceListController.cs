using System;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using Microsoft.Win32;
using CP210xManufacturing;
using EuroGateway;
using S16Tool.Communication;
using S16Tool.Lines;

namespace S16Tool
{
    /// <summary>
    /// Helps to operate more different devices from S16Tool.
    /// </summary>
    public class DeviceListController : IDisposable
    {
        /// <summary>
        /// These three flags decide which interfaces GetDevices searches. The second constructor
        /// allows only EuroGateway.
        /// </summary>
        private readonly bool usb;
        private readonly bool regularSerial;
        private readonly bool euroGw;
        private readonly List<Device> devices = new List<Device>();
        private readonly DescriptorFactory itsDescriptorFactory;
        private readonly uint requestedId;
        private int selected;
        private IPAddress requestedIp = IPAddress.Any;   //IP address of the EGW to be searched (UDP message will not be sent if a valid ip address is given)
        string lastDeviceFromRegistry;
        FunctionPage itsPage;
        Action itsSpecificMethod;

        /// <summary>
        /// Creates an instance of the DeviceListController.
        /// </summary>
        /// <param name="factory">XMLFactory object, which help for the code to create objects</param>
        /// <param name="_usb">Is USB supported by the controller</param>
        /// <param name="_regularSerial">Is RS232 supported by the controller</param>
        /// <param name="_euroGw">Is EuroGateway supported by the controller</param>
        public DeviceListController(DescriptorFactory factory, bool _usb, bool _regularSerial, bool _euroGw)
        {
            itsDescriptorFactory = factory;
            usb = _usb;
            regularSerial = _regularSerial;
            euroGw = _euroGw;
            // The key is created if it does not exist yet. The stored device name can be null, and
            // in that case it matches no device.
            var key = Registry.CurrentUser;
            key = key.CreateSubKey(@"Software\Seltelor\S16Tool");
            lastDeviceFromRegistry = (string)key.GetValue("Device");
            key.Close();
        }

        /// <summary>
        /// This constructor reads no stored device from the registry. After a refresh, the
        /// requested device is placed first and selected.
        /// </summary>
        public DeviceListController(DescriptorFactory factory, IPAddress euroGwAddress, uint deviceId)
        {
            itsDescriptorFactory = factory;
            usb = false; regularSerial = false; euroGw = true;
            requestedIp = euroGwAddress;
            requestedId = deviceId;
        }

        /// <summary>
        /// Returns the index of the device currently selected.  Devices are indexed from zero.
        /// </summary>
        public int CurrentDeviceIndex => selected;

        /// <summary>
        /// Returns the serial number of the currently selected device
        /// </summary>
        public string CurrentSerialNumber => IsDeviceAvailable == false ? "" : devices[selected].GetName(false);

        /// <summary>
        /// Shows the list of the devices.
        /// </summary>
        /// <param name="ComRequired">Must list contain device address (RS485/RS232C)</param>
        /// <returns>The list as comma separated string</returns>
        public string DeviceList(bool ComRequired)
        {
            var result = "";
            for (int i = 0; i < devices.Count; i++)
            {
                // Names are joined with commas, so a device name that contains a comma would break
                // the list apart.
                if (i != 0) result += ",";
                result += devices[i].GetName(ComRequired);
            }
            return result;
        }

        /// <summary>
        /// Looks for connected USB s16Tools.
        /// </summary>
        /// <param name="finishedCallback">The device search occurs in another thread, so a callback function have to be given</param>
        public void RefreshDevicesAsync(Action finishedCallback)
        {
            // A background thread does not keep the process alive when the application exits. The
            // callback runs on this worker thread, not on the UI thread.
            new Thread(() => RefreshDevices(finishedCallback)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Searches devices, and retains selection if possible
        /// </summary>
        /// <param name="finishedCallback">Will be called when refresh is finished</param>
        private void RefreshDevices(Action finishedCallback)
        {
            // The name is read before GetDevices replaces the list, so that the same device can be
            // selected again afterwards.
            var lastDevice = CurrentSerialNumber;
            try { GetDevices(); } 
            catch (CP210x_Exception ex) { MainForm.Error(ex.Message); }
            if (requestedId == 0)
            {
                // The order of preference is: the device selected before the refresh, then the
                // device stored in the registry, then index 0.
                var indexOfLastDevice = devices.FindIndex(x => x.GetName(false) == lastDevice);
                if (indexOfLastDevice < 0)
                    indexOfLastDevice = devices.FindIndex(x => x.GetName(false) == lastDeviceFromRegistry);
                selected = indexOfLastDevice >= 0
                    ? indexOfLastDevice
                    : 0;
            }
            else
            {
                // With a requested ID, the explorer has already moved that device to index 0.
                selected = 0;
            }
            SelectionChanged(selected);
            finishedCallback();
        }

        /// <summary>
        /// Looks for a device to see if at least one is available on the USB RS232C or EuroGateway interfaces
        /// </summary>
        public bool IsDeviceAvailable => devices.Count > 0;

        /// <summary>
        /// Returns the number of connected s16 devices
        /// </summary>
        public int NumberOfDevices => devices.Count;

        /// <summary>
        /// Returns the communication port object corresponding to the currently selected s16 device
        /// </summary>
        /// <returns>The communication port of the selected device.  If no devices are available, it returns with null.</returns>
        public CommunicationPort GetCommunicationPort()
        {
            // The selected index is valid only while devices is not empty. IsDeviceAvailable
            // guards every access by index.
            return IsDeviceAvailable == false ? null : devices[selected].ItsCommunicationPort;
        }

        /// <summary>
        /// Returns the link layer object corresponding to the currently selected s16 device
        /// </summary>
        /// <returns>The link layer of the selected device.  If no devices are available, it returns with null.</returns>
        public LinkLayer GetLinkLayer()
        {
            return IsDeviceAvailable == false ? null : devices[selected].CreateLinkLayer();
        }

        /// <summary>
        /// Compares the given serial number to the one of the currently selected device and
        /// updates it if neccessary
        /// </summary> 
        /// <param name="deviceId">The device ID read from the configuration file</param>
        public bool CheckAndUpdateCurrentSerialNumber(DeviceId deviceId)
        {
            return IsDeviceAvailable == false ? false : devices[selected].CheckAndUpdateSerialNumber(deviceId);
        }

        /// <summary>
        /// Show the needed controllers on the actual page.
        /// </summary>
        /// <param name="page">The actual page</param>
        /// <param name="showCOM">Show the port name or only serial number</param>
        /// <param name="startStopMethod">Click event of the Connect button</param>
        /// <param name="specificMethod">Action passed to the device specific UI</param>
        /// <param name="refreshMethod">Click event of the IP address line</param>
        /// <returns>True to on success</returns>
        public bool CreateUI(FunctionPage page, bool showCOM, Action startStopMethod, Action specificMethod, Action refreshMethod)
        {
            itsPage = page;
            itsSpecificMethod = specificMethod;
            var fs = new AdvancedFieldset("fs_connection", Strings.T("Device selection"));
            var list = new ListAndButtonLine("devices", Strings.T("Available devices"), Strings.T("Connect"), "" , 0, false);
            list.ButtonClicked += startStopMethod;
            list.SelectionChanged += this.SelectionChanged;
            fs.AddLine(list);
            if (euroGw)
            {
                var ipLine = new IpAddressLine("euroGatewayIp", Strings.T("Search target IP"), IPAddress.Any);
                ipLine.ButtonClicked += refreshMethod;
                fs.AddLine(ipLine);
            }
            page.AddFunction(fs);
            // Device specific controls are added before page.CreateUI, so they are built together
            // with the common lines.
            if (IsDeviceAvailable) devices[selected].CreateSpecificUI(page, specificMethod);
            page.CreateUI();
            page.SetDeviceValueUI();

            return true;
        }

        /// <summary>
        /// Download s16Tool specific value(s) from device or register/parameter descriptor(s) from config file.
        /// </summary>
        public bool GetDetailsFromUI(FunctionPage page)
        {
            return IsDeviceAvailable == false || page == null ? false : devices[selected].GetDetailsFromUI(page);
        }

        /// <summary>
        /// Upload s16Tool specific value(s) to device or GUI.
        /// </summary>
        public bool SendDetailsToHardware(out string error)
        {
            if (IsDeviceAvailable == false)
            {
                error = Strings.T("Device is not available");
                return false;
            }
            return devices[selected].SendDetailsToHardware(out error);
        }

        /// <summary>
        /// The EGW might have been refreshed manually and we know its IP address now, so we execute IpLine.Refresh()
        /// Call this method prior to SearchDevice() (S16ToolForm does it before calling SearchDevice(), others are not supposed to use
        /// manual refresh...
        /// </summary>
        public void ManuallyPerformedRefresh()
        {
            // This needs CreateUI to have run with EuroGateway enabled. Otherwise itsPage is null
            // or the line does not exist.
            var ip = (IpAddressLine)itsPage.FindFirstLineByName("euroGatewayIp");
            requestedIp = ip.IpAddress;
        }

        public void Dispose()
        {
            foreach (var device in devices) device.Dispose();
        }

        /// <summary>
        /// Searches the devices on the enabled interfaces
        /// </summary>
        private void GetDevices()
        {
            // Old devices are disposed before the list is cleared, so that their ports are
            // released before the search opens ports again.
            Dispose();
            devices.Clear();
            if (usb) GetUsbDevices();
            if (regularSerial) GetReqularSerialDevices();
            if (euroGw) GetEuroGatewayDevices();
        }

        private void GetUsbDevices()
        {
            var foundDevices = UsbDevice.DiscoverDevices();
            devices.AddRange(foundDevices);
        }

        private void GetReqularSerialDevices()
        {
            // Serial ports already taken by USB devices are left out, which is why the USB search
            // must run first.
            var foundDevices = NonUsbDevice.DiscoverDevices().FindAll(x => devices.Exists(y => y.PortName == x.PortName) == false);
            devices.AddRange(foundDevices);
        }

        private void GetEuroGatewayDevices()
        {
            var discoverer = new EuroGatewayDeviceExplorer(itsDescriptorFactory);
            discoverer.RemoteIp = requestedIp;
            discoverer.RequestedId = requestedId;
            devices.AddRange(discoverer.Discover());
            // A requested address is used for one search only. Later refreshes broadcast again
            // until ManuallyPerformedRefresh sets a new address.
            requestedIp = IPAddress.Any;
        }

        /// <summary>
        /// Reacts for the changes of the connection selection
        /// </summary>
        /// <param name="index">Index of the newly selected device</param>
        private void SelectionChanged(int index)
        {
            if (IsDeviceAvailable == false) return;
            selected = index;
            if (itsPage == null) return;
            // This can be called from the refresh thread, so the UI update is passed to the page's
            // thread through Invoke. On that thread, selected is assigned again with the same
            // index.
            if (itsPage.Parent.InvokeRequired)
            {
                Action<int> ac = new Action<int>(SelectionChanged);
                itsPage.Parent.Invoke(ac, index);
            }
            else
            {
                devices[selected].CreateSpecificUI(itsPage, itsSpecificMethod);
                itsPage.RefreshUI();
                itsPage.SetDeviceValueUI();
            }
        }
    }
}
