/*
 * Represents one USB-to-serial bridge found through WMI and the CP210x manufacturing library,
 * together with its serial port and the hardware descriptors read from the bridge. DiscoverDevices
 * checks for the library file, queries plug-and-play entities, builds a UsbDevice for each
 * matching entry and sorts the results by their index in the CP210x device list. The constructor
 * looks up the COM port name in the registry, matches the device against the CP210x list to read
 * its IDs, strings and power settings, and then creates a serial port object at 115200 baud.
 * CreateSpecificUI shows those descriptors on a function page, GetDetailsFromUI reads edited
 * values back, and SendDetailsToHardware writes them to the bridge and resets it. Every CP210x
 * result is passed through the ReturnCode setter, which throws on anything but success.
 */
using System;
using Microsoft.Win32;
using System.Management;
using System.Collections.Generic;
using CP210xManufacturing;
using S16Tool.Lines;
using Iec101;
using System.Text;
using S16Tool;
using System.IO;

namespace S16Tool
{
    /// <summary>
    /// The UsbDevice handles an USB device port.
    /// </summary>
    internal class UsbDevice : Device, IDisposable
    {
        /// <summary>
        /// Created in the constructor from PortName, so the registry lookup has to happen first.
        /// </summary>
        SerialComm itsCommunicationPort = null;

        /// <summary>
        /// Set only when the WMI device ID contains the vendor ID constant; otherwise it stays null
        /// and no CP210x entry can match it in CP210xIdentification.
        /// </summary>
        string rDeviceID;
        string rPnpDeviceID;
        string rName;

        //Parameters got from the CP210X driver
        uint CP210xID;
        ushort VendorID = 0; //!A 16-bit value used to identify the USB device attached to the host system.
        ushort ProductID = 0; //!A 16-bit value used to identify a specific USB device.
        string ProductString = null; //!The textual description of the USB product presently attached to the bridge.
        string SerialNumber = null; //!The serial number of USB device.
        ushort MaxPower = 0; //!The maximum power in milliamperes that the USB device can draw.
        ushort DeviceVersion = 0; //!The current revision of the USB device attached to the host system.
        bool SelfPower = false; //!If true indicates that the device is self-powered, and will not draw any power from its USB connection.
        string DeviceProductString = null; //!The product description of the USB device.

        /// <summary>
        /// Static, so once the library file has been found missing, later discoveries return an
        /// empty list without checking the disk or showing the error again.
        /// </summary>
        private static bool cp210xDllFound = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsbDevice"/> class.
        /// </summary>
        /// <param name="_deviceID">The device I.</param>
        /// <param name="_pnpDeviceID">The pnp device I.</param>
        /// <param name="_name">The _name.</param>
        UsbDevice(string _deviceID, string _pnpDeviceID, string _name)
        {
            if (_deviceID.Contains(DeviceParameters.DEVICE_VID))
            {
                // Drops the first 22 characters of the WMI ID; the rest must equal the upper-cased
                // CP210x string for identification to succeed.
                rDeviceID = _deviceID.Substring(22);
            }

            rPnpDeviceID = _pnpDeviceID;
            rName = _name;
            // The order matters: PortName is needed for the port object, and identification needs
            // rDeviceID set above.
            SetPortNameFromRegistry();
            CP210xIdentification();

            // When the registry lookup found nothing, PortName holds the translated "Not found"
            // text or null, and the port object is still created from it.
            itsCommunicationPort = new SerialComm(PortName, 115200);
            itsCommunicationPort.Address = 0xff;
        }

        /// <summary>
        /// Gets the device name.
        /// </summary>
        /// <param name="portRequired">should the port be on the returned string</param>
        /// <returns>Name of the device</returns>
        public string GetName(bool portRequired)
        {
            // A null serial number, left when identification failed, shows as the translated
            // "unknown"; for serial X on COM3 with portRequired set, the result is "X (COM3)".
            string result = SerialNumber == null ? Strings.T("unknown") : SerialNumber;

            if (portRequired == true)
            {
                result += " (" + PortName + ")";
            }

            return result;
        }

        public void CreateSpecificUI(FunctionPage page, Action specificMethod)
        {
            // Both fieldsets are removed first so that repeated calls replace them rather than add
            // copies; with a null specificMethod the page ends with no device-specific fields.
            page.RemoveFunctionByName("specific");
            page.RemoveFunctionByName("specific2");

            if (specificMethod == null)
            {
                return;
            }

            //Create the power supply fieldset
            AdvancedFieldset fsPowerSupply;
            fsPowerSupply = new AdvancedFieldset("specific", Strings.T("Power supply"));
            // Toggling this checkbox sets the port's DTR line through DtrChanged.
            CheckBoxLine cbDtr = new CheckBoxLine("dtr", Strings.T("Supply via USB"), false);
            cbDtr.CheckBoxChanged += DtrChanged;
            fsPowerSupply.AddLine(cbDtr);

            //Create the hardware properties fieldset
            ParFieldset fsHardwareProp;
            fsHardwareProp = new ParFieldset("specific2", true);
            fsHardwareProp.Title = Strings.T("Hardware properties");
            // The line names given here are the keys GetDetailsFromUI uses to read the values
            // back, so the two places must stay in step.
            TextLine tlProdDescription = new TextLine("deviceproductstring", DeviceProductString, 0, CP210x.MAX_PRODUCT_STRLEN, 0, 1, 0);
            tlProdDescription.Title = Strings.T("Product description");       
            TextLine tlSerialNumber = new TextLine("serialnumber", SerialNumber, 0, CP210x.MAX_SERIAL_STRLEN, 0, 1, 0);
            tlSerialNumber.Title = Strings.T("Serial number");
            HexadecimalIntegerLine tlVendorId = new HexadecimalIntegerLine("vendorID", 0, 0xFFFF, 1, VendorID);
            tlVendorId.Title = Strings.T("Vendor ID");
            HexadecimalIntegerLine tlProductId = new HexadecimalIntegerLine("productID", 0, 0xFFFF, 1, ProductID);
            tlProductId.Title = Strings.T("Product ID");
            HexadecimalIntegerLine tlDeviceVersion = new HexadecimalIntegerLine("deviceversion", 0, 0xFFFF, 1, DeviceVersion);
            tlDeviceVersion.Title = Strings.T("Device version");
            HexadecimalIntegerLine tlMaxPower = new HexadecimalIntegerLine("maxpower", 0, CP210x.MAX_MAXPOWER, 1, MaxPower);
            tlMaxPower.Title = Strings.T("Max power");
            BoolLine tlSelfPower = new BoolLine("selfpower", SelfPower, 0, 1, 0);
            tlSelfPower.Title = Strings.T("Self power");
            ButtonLine blUpdatePar = new ButtonLine("updatebtn", Strings.T("Update parameters"), true, specificMethod);

            fsHardwareProp.AddLine(tlProdDescription);
            fsHardwareProp.AddLine(tlSerialNumber);
            fsHardwareProp.AddLine(tlVendorId);
            fsHardwareProp.AddLine(tlProductId);
            fsHardwareProp.AddLine(tlDeviceVersion);
            fsHardwareProp.AddLine(tlMaxPower);
            fsHardwareProp.AddLine(tlSelfPower);
            fsHardwareProp.AddLine(blUpdatePar);


            page.AddFunction(fsPowerSupply);
            page.AddFunction(fsHardwareProp);
        }

        /// <summary>
        /// Gets the details from UI.
        /// </summary>
        /// <param name="page">The function page from which the settings will be determined.</param>
        /// <returns>False if any errors happened.</returns>
        public bool GetDetailsFromUI(FunctionPage page)
        {
            // Convert.ToUInt16 parses a decimal string and throws on text it cannot parse or on
            // values above 65535; such exceptions propagate, and otherwise the method returns
            // true.
            VendorID = Convert.ToUInt16(page.FindFirstLineByName("vendorID").ValueString);
            ProductID = Convert.ToUInt16(page.FindFirstLineByName("productID").ValueString);
            SerialNumber = page.FindFirstLineByName("serialnumber").ValueString;
            MaxPower = Convert.ToUInt16(page.FindFirstLineByName("maxpower").ValueString);
            DeviceVersion = Convert.ToUInt16(page.FindFirstLineByName("deviceversion").ValueString);
            // The flag comes back as an integer string, so "0" becomes false and any other integer
            // becomes true.
            SelfPower = Convert.ToBoolean(Convert.ToInt32(page.FindFirstLineByName("selfpower").ValueString));
            DeviceProductString = page.FindFirstLineByName("deviceproductstring").ValueString;

            return true;
        }

        public string PortName { get; private set; }

        /// <summary>
        /// Sends the device description to hardware.
        /// </summary>
        /// <param name="error">The string in which the possible error message will be placed.</param>
        /// <returns>True in the case of success.</returns>
        public bool SendDetailsToHardware(out string error)
        {
            IntPtr hdl = new IntPtr();

            // Encoding.GetBytes throws on null, so SerialNumber and DeviceProductString must be
            // set. Resizing zero-pads short strings and cuts long ones to the library maximum, and
            // the full buffer length is passed as the string length.
            byte[] convertedSerialNumber = Encoding.UTF8.GetBytes(SerialNumber);
            Array.Resize(ref convertedSerialNumber, CP210x.MAX_SERIAL_STRLEN);

            byte[] convertedProductString = Encoding.UTF8.GetBytes(DeviceProductString);
            Array.Resize(ref convertedProductString, CP210x.MAX_PRODUCT_STRLEN);

            CP210x.Open(CP210xID, ref hdl);
            try
            {
                // Each assignment to ReturnCode throws CP210x_Exception on a non-success result,
                // which skips the remaining writes and the reset and lands in the catch block.
                ReturnCode = CP210x.SetVid(hdl, VendorID);
                ReturnCode = CP210x.SetPid(hdl, ProductID);
                ReturnCode = CP210x.SetSerialNumber(hdl, convertedSerialNumber, (byte)convertedSerialNumber.GetLength(0), true);
                // MaxPower is cast to a byte, so only its low eight bits are written.
                ReturnCode = CP210x.SetMaxPower(hdl, (byte)MaxPower);
                ReturnCode = CP210x.SetDeviceVersion(hdl, DeviceVersion);
                ReturnCode = CP210x.SetSelfPower(hdl, SelfPower);
                ReturnCode = CP210x.SetProductString(hdl, convertedProductString, (byte)convertedProductString.GetLength(0), true);

                // The bridge is reset only after all descriptors have been written.
                ReturnCode = CP210x.Reset(hdl);
                ReturnCode = CP210x.Close(hdl);
            }
            catch (CP210x_Exception exc)
            {
                CP210x.Close(hdl);
                error = exc.Message;
                return false;
            }
            // On success the out message is the library's success name rather than an empty
            // string.
            error = "CP210x_SUCCESS";
            return true;
        }

        /// <summary>
        /// Gets the port for the hardware communication.
        /// </summary>
        /// <remarks>
        /// The port could be either a serial port or an ethernet one.
        /// </remarks>
        /// <value>
        /// The port used for communication with the devices.
        /// </value>
        public CommunicationPort ItsCommunicationPort
        {
            get
            {
                return itsCommunicationPort;
            }
        }

        /// <summary>
        /// Setup the device link layer and open the used port.
        /// </summary>
        /// <returns>The initialized link layer.</returns>
        public LinkLayer CreateLinkLayer()
        {
            // Wraps the serial port in an IEC 101 link layer; the log entry records the port, the
            // baud rate and the read timeout.
            LinkLayer resp = new Iec101Link(itsCommunicationPort);

            Log.General(Strings.T("IEC101 link created (port: {0}, baud rate: {1} bps, timeout: {2} ms)", PortName, itsCommunicationPort.BaudRate, itsCommunicationPort.ReadTimeout));

            return resp;
        }

        /// <summary>
        /// Check and update the USB serial number comparing with serial number stored in the device
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        public bool CheckAndUpdateSerialNumber(DeviceId deviceId)
        {
            // Returns false both when nothing can be compared and when the numbers already match;
            // it returns true only when a mismatch was found and the new number was written.
            if (SerialNumber == null || deviceId == null)
            {
                return false;
            }

            if (SerialNumber != deviceId.SerialNumber)
            {
                // Device serial numbers shorter than three characters are treated as invalid and
                // are not copied to the USB bridge.
                if (deviceId.SerialNumber.Length < 3)
                {
                    Log.General(Strings.T("Unable to update USB serial number. The device does not contain a valid serial number."));
                    return false;
                }
                Log.General(Strings.T("Device and USB serial numbers do not match. Device: {0}, USB: {1}", deviceId.SerialNumber, SerialNumber));
                return UpdateUsbSerialNumber(deviceId.SerialNumber);
            }
            return false;
        }


        /// <summary>
        /// Discovers the USB devices. 
        /// </summary>
        /// <returns>A list of usb devices.</returns>
        public static List<UsbDevice> DiscoverDevices()
        {
            if (!cp210xDllFound)
            {
                return new List<UsbDevice>();
            }

            // A relative path, resolved against the process's current directory.
            if (!File.Exists("CP210xManufacturing_x86.dll"))
            {
                cp210xDllFound = false;
                MainForm.Error(Strings.T("File cannot be found:\n") + "CP210xManufacturing_x86.dll");
                return new List<UsbDevice>();
            }

            return GetDevicesByDll();
        }

        private static List<UsbDevice> GetDevicesByDll()
        {
            ManagementObjectCollection mObjCollection;
            // Queries every plug-and-play entity; only those whose DeviceID contains the vendor ID
            // constant and whose Description equals the expected hardware description become
            // UsbDevice objects.
            using (ManagementObjectSearcher mObjSearcher = new ManagementObjectSearcher("Select * From Win32_PnPEntity"))
            {
                mObjCollection = mObjSearcher.Get();
            }
            List<UsbDevice> UsbDevList = new List<UsbDevice>();


            foreach (ManagementObject mObj in mObjCollection)
            {
                String deviceID = (string)mObj.GetPropertyValue("DeviceID");
                String description = (string)mObj.GetPropertyValue("Description");

                if (deviceID.Contains(DeviceParameters.DEVICE_VID) && description == DeviceParameters.HW_DESCRIPTION)
                {
                    String pnpDeviceID = (string)mObj.GetPropertyValue("PNPDeviceID");
                    String name = (string)mObj.GetPropertyValue("Name");

                    // Building each device reads the registry and calls the CP210x library, so
                    // discovery does that work once per matching entity.
                    UsbDevice usbDevice = new UsbDevice(deviceID, pnpDeviceID, name);
                    UsbDevList.Add(usbDevice);
                }
            }

            mObjCollection.Dispose();

            // Orders the list by CP210x index, the library's own device numbering.
            UsbDevList.Sort(CompareByCP210xIndex);
            return UsbDevList;
        }

        /// <summary>
        /// Returns -1, 1 or 0 by comparing the unsigned indexes directly.
        /// </summary>
        private static int CompareByCP210xIndex(UsbDevice x, UsbDevice y)
        {
            if (x.CP210xID < y.CP210xID)
            {
                return -1;
            }
            else if (x.CP210xID > y.CP210xID)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        void DtrChanged(bool current)
        {
            itsCommunicationPort.DtrEnable = current;
        }

        /// <summary>
        /// A write-only property used as a check: assigning any library result other than SUCCESS
        /// throws CP210x_Exception carrying that code, so a run of assignments stops at the first
        /// failure.
        /// </summary>
        private int ReturnCode
        {
            set
            {
                if (value != CP210x.SUCCESS)
                {
                    throw new CP210x_Exception(value);
                }
            }
        }

        void SetPortNameFromRegistry()
        {
            string key = DeviceParameters.REGKEY_USB;
            // The PNP ID is appended to the base key with doubled backslashes reduced to single
            // ones, and then the Device Parameters subkey is added.
            key += rPnpDeviceID.Replace(@"\\", @"\");

            key += @"\Device Parameters";

            // Registry.GetValue returns the given default when the value is missing and null when
            // the key itself does not exist.
            PortName = (string)Registry.GetValue(key, "PortName", Strings.T("Not found"));
        }

        void CP210xIdentification()
        {
            uint numDevs = 0;
            IntPtr hdl = new IntPtr();

            try
            {
                // Zero devices is turned into an exception so that it takes the same logging path
                // as a library failure.
                ReturnCode = CP210x.GetNumDevices(ref numDevs);
                if (numDevs == 0)
                {
                    throw new CP210x_Exception(0);
                }

                for (uint dev = 0; dev < numDevs; dev++)
                {
                    byte[] productString = new byte[CP210x.MAX_DEVICE_STRLEN];
                    // Read by index without opening the device; the flag constant selects which
                    // string the library writes into the buffer.
                    ReturnCode = CP210x.GetProductString(dev, productString, CP210x.RETURN_SERIAL_NUMBER);

                    // Every zero byte is dropped, not only trailing padding, before UTF-8
                    // decoding.
                    productString = Array.FindAll(productString, x => x != 0);
                    string convertedProductString = Encoding.UTF8.GetString(productString);

                    // Only the library string is upper-cased before the compare, and the loop
                    // still reads every later entry after a match.
                    if (convertedProductString.ToUpper() == rDeviceID)
                    {
                        CP210xID = dev;
                        ProductString = convertedProductString;

                        // The reads go into local variables and are copied to the fields only
                        // after Close succeeds, so a failure partway through leaves the fields
                        // unchanged.
                        ReturnCode = CP210x.Open(CP210xID, ref hdl);
                        ushort vendorId;
                        ReturnCode = CP210x.GetDeviceVid(hdl, out vendorId);
                        ushort productId;
                        ReturnCode = CP210x.GetDevicePid(hdl, out productId);
                        byte[] serialNumber = new byte[CP210x.MAX_SERIAL_STRLEN];
                        byte serialNumberLength = new byte();
                        ReturnCode = CP210x.GetDeviceSerialNumber(hdl, serialNumber, out serialNumberLength, true);
                        byte maxPower;
                        ReturnCode = CP210x.GetMaxPower(hdl, out maxPower);
                        ushort deviceVersion;
                        ReturnCode = CP210x.GetDeviceVersion(hdl, out deviceVersion);
                        bool selfPower;
                        ReturnCode = CP210x.GetSelfPower(hdl, out selfPower);
                        byte[] productDescriptionString = new byte[CP210x.MAX_PRODUCT_STRLEN];
                        byte productDescriptionLength;
                        ReturnCode = CP210x.GetDeviceProductString(hdl, productDescriptionString, out productDescriptionLength, true);
                        ReturnCode = CP210x.Close(hdl);

                        VendorID = vendorId;
                        ProductID = productId;
                        serialNumber = Array.FindAll(serialNumber, x => x != 0);
                        SerialNumber = Encoding.UTF8.GetString(serialNumber);
                        MaxPower = maxPower;
                        DeviceVersion = deviceVersion;
                        SelfPower = selfPower;
                        productDescriptionString = Array.FindAll(productDescriptionString, x => x != 0);
                        DeviceProductString = Encoding.UTF8.GetString(productDescriptionString);
                    }
                }
            }
            catch (CP210x_Exception exc)
            {
                // Failures are only logged and the handle is closed; the descriptor fields keep
                // their defaults, including a null SerialNumber.
                Log.General(exc.Message);
                CP210x.Close(hdl);
            }
        }

        bool UpdateUsbSerialNumber(string newSerialNumber)
        {
            // The same zero-padding or truncation to the serial maximum as in
            // SendDetailsToHardware; the bridge is reset after the write.
            byte[] convertedSerialNumber = Encoding.UTF8.GetBytes(newSerialNumber);
            Array.Resize(ref convertedSerialNumber, CP210x.MAX_SERIAL_STRLEN);

            IntPtr hdl = new IntPtr();

            CP210x.Open(CP210xID, ref hdl);
            try
            {
                ReturnCode = CP210x.SetSerialNumber(hdl, convertedSerialNumber, (byte)convertedSerialNumber.Length, true);
                ReturnCode = CP210x.Reset(hdl);
                ReturnCode = CP210x.Close(hdl);
            }
            catch (CP210x_Exception exc)
            {
                CP210x.Close(hdl);
                // The failure is logged with the library message and reported to
                // CheckAndUpdateSerialNumber as false.
                Log.General(Strings.T("Unable to set new USB serial number: ") + exc.Message);
                return false;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }
}
