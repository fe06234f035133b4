using System;
using System.Collections.Generic;
using System.IO.Ports;
using Iec101;
using S16Tool.Lines;

namespace S16Tool.Communication
{
    /// <summary>
    /// A device on a plain serial port (the rear port), reached through an IEC-101 link with the
    /// baud rate and link address chosen on the connection page.
    /// </summary>
    internal class NonUsbDevice : Device
    {
        static readonly string[] BAUD_RATES = { "1200", "2400", "4800", "9600", "19200", "38400", "57600" };

        SerialComm itsCommunicationPort;

        NonUsbDevice(string portName)
        {
            PortName = portName;
            itsCommunicationPort = new SerialComm(portName, int.Parse(BAUD_RATES[0]));
            itsCommunicationPort.Address = 1;
        }

        /// <summary>
        /// One device for every serial port of the machine.
        /// </summary>
        public static List<NonUsbDevice> DiscoverDevices()
        {
            return new List<string>(SerialPort.GetPortNames()).ConvertAll(x => new NonUsbDevice(x));
        }

        public string PortName { get; private set; }

        public string GetName(bool portRequired)
        {
            return PortName;
        }

        /// <summary>
        /// Adds the baud rate and link address lines; the rear connection mode passes no specific
        /// method, so they are added without one too.
        /// </summary>
        public void CreateSpecificUI(FunctionPage page, Action specificMethod)
        {
            page.RemoveFunctionByName("specific");
            page.RemoveFunctionByName("specific2");

            var fsSerial = new AdvancedFieldset("specific", Strings.T("Serial port"));
            var baudRate = new AdSelectLine("baudrate", Strings.T("Baud rate"), BAUD_RATES);
            baudRate.SelectionChanged += () => itsCommunicationPort.BaudRate = int.Parse(BAUD_RATES[baudRate.Selected]);
            var link = new AdvancedIntegerLine("link", Strings.T("Link address"), 0, 254, 1, itsCommunicationPort.Address);
            link.ValueChanged += x => itsCommunicationPort.Address = x;
            fsSerial.AddLine(baudRate);
            fsSerial.AddLine(link);
            page.AddFunction(fsSerial);
            // The new list shows its first rate.
            itsCommunicationPort.BaudRate = int.Parse(BAUD_RATES[0]);
        }

        public bool GetDetailsFromUI(FunctionPage page)
        {
            return true;
        }

        /// <summary>
        /// A plain serial port has no hardware details to write.
        /// </summary>
        public bool SendDetailsToHardware(out string error)
        {
            error = "";
            return true;
        }

        public CommunicationPort ItsCommunicationPort
        {
            get { return itsCommunicationPort; }
        }

        public LinkLayer CreateLinkLayer()
        {
            LinkLayer resp = new Iec101Link(itsCommunicationPort);
            Log.General(Strings.T("IEC101 link created (port: {0}, baud rate: {1} bps, timeout: {2} ms)", PortName, itsCommunicationPort.BaudRate, itsCommunicationPort.ReadTimeout));
            return resp;
        }

        public bool CheckAndUpdateSerialNumber(DeviceId deviceId)
        {
            return false;
        }

        public void Dispose()
        {
            // A port that was never opened has nothing to close.
            if (itsCommunicationPort.IsOpen)
            {
                itsCommunicationPort.Close();
            }
        }
    }
}
