using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using UserRequests;

namespace S16Tool
{
    /// <summary>
    /// Different param types supported for the parameter and settings lines
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// These numeric values may be matched against type ids elsewhere, so renumbering them
        /// could change how parameters are read.
        /// </summary>
        none = 0,
        integer = 1,
        floating = 2,
        boolean = 3,
        enumeration = 4,
        counter = 5,
        text = 6,
        matrix_col = 7,
        matrix_row = 8,
        matrix_id = 9
    };

    /// <summary>
    /// Analog channel type values
    /// </summary>
    public enum AnalogType : byte
    {
        UNKNOWN = 0,
        CT = 1,
        VT = 2,
        PEAK = 3,
        CTRL = 4,
        SPARE1 = 5,
        SPARE2 = 6,
        SPARE3 = 7
    }

    /// <summary>
    /// Statuses are used to store the state of the form objects, mainly in MainForm and LinkLayer classes
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Order matters if states are compared by value; Running also stands for Connected.
        /// </summary>
        Stopped = 0,
        Disconnected,
        Connecting,
        Running,            // = Connected
        Operating
    }

    /// <summary>
    /// Defines the statuses of the Link layer
    /// </summary>
    public enum LinkStatus
    {
        Connecting = 0,
        Connected = 1,
        Disconnected = 2
    };

    /// <summary>
    /// Interface for the different app modes
    /// Each program mode must have the same methods and variables
    /// </summary>
    public interface AppMode    // Iec101, EGClient
    {
        /// <summary>
        /// Each app mode implements all of these members, so adding one here means adding it to
        /// every mode.
        /// </summary>
        void ControlStatus();
        bool IsPageLeaveAllowed();
        void Invalidate();
        void LeavePage(FunctionPage page);
        void StartCommunication();
        void StopCommunication();
        void Validate();

        bool ShowCOM { get; }
        bool IsResizeAllowed { get; }
        bool IsConfigNeeded { get; set; }
        bool IsConnectionNeeded { get; }
        bool IsPeriodicLogNeeded { get; }
        bool IsDeviceRefreshPermitted { get; }

        /// <summary>
        /// Called only in automatic mode.
        /// </summary>
        void DeviceConnected();    // Automatic mode only
    }

    /// <summary>
    /// Interface for the User Requests. Each request must implement all of these methods in case of XML visitor.
    /// The default implementation implements no action thus Binary visitor implements only the BinaryRequestPacketId
    /// property and the CreateBytes method
    /// </summary>
    public interface UserRequestVisitor
    {
        /// <summary>
        /// Every request type needs its own overload here, so a new request means a new Accept in
        /// every visitor.
        /// </summary>
        void Accept(UserRequest request);
        void Accept(IdentifyDevice request);
        void Accept(GetDeviceXmlRequest request);
        void Accept(SettingsRead request);
        void Accept(ParametersRead request);
        void Accept(ReadEvents request);
        void Accept(CorrectionsGet request);
        void Accept(PerformanceGet request);
        void Accept(ReadAnyMemory request);
        void Accept(ManualStringRequest request);
        void Accept(OnlineRequest request);
        void Accept(EventsClear request);
        void Accept(CheckParamChanges request);
        void Accept(ParametersWrite request);
        void Accept(VerifyParameters request);
        void Accept(ActiveParametersRead request);
        void Accept(CounterReset request);
        void Accept(TimeSet request);
        void Accept(WriteSettingsAndRestart request);
        void Accept(GetVfsDeviceStatus request);
        void Accept(ManualReadVfs request);
        void Accept(ManualGetVfsFile request);
        void Accept(ManualReadVfsTextFile request);
    }

    /// <summary>
    /// Represents windows messages
    /// </summary>
    static class WM
    {
        /// <summary>
        /// Windows message ids; sending NCLBUTTONDOWN with HT_CAPTION lets a window be dragged by
        /// its client area.
        /// </summary>
        public const int NCLBUTTONDOWN = 0xA1;
        public const int DEVICECHANGE = 0x219;
        public const int HT_CAPTION = 0x2;
    }

    /// <summary>
    /// Defines the device change events
    /// </summary>
    static class DBT
    {
        /// <summary>
        /// Device-change event codes carried in WM_DEVICECHANGE messages.
        /// </summary>
        public const int DEVNODES_CHANGED = 0x0007;
        public const int QUERYCHANGECONFIG = 0x0017;
        public const int CONFIGCHANGED = 0x0018;
        public const int CUSTOMEVENT = 0x8006;
        public const int DEVICEARRIVAL = 0x8000;
        public const int DEVICEQUERYREMOVE = 0x8001;
        public const int DEVICEQUERYREMOVEFAILED = 0x8002;
        public const int DEVICEREMOVEPENDING = 0x8003;
        public const int DEVICEREMOVECOMPLETE = 0x8004;
        public const int DEVICETYPESPECIFIC = 0x8005;
        public const int USERDEFINED = 0xFFFF;
    }

    /// <summary>
    /// Defines certain device-related constants
    /// </summary>
    static class DeviceParameters
    {
        public const string HW_DESCRIPTION = "Silicon Labs CP210x USB to UART Bridge";
        public const string REGKEY_USB = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\";
        /// <summary>
        /// The vendor id is kept as a hex string, matching how it appears in USB device ids under
        /// REGKEY_USB.
        /// </summary>
        public const string DEVICE_VID = "10C4";
        /// <summary>
        /// Used to tell the relay apart from other CP210x bridges.
        /// </summary>
        public const string PRODUCT_DESCRIPTION = "IED EP+ S16 Protection Device";
        public const string REGKEY = @"Software\Seltelor\S16Tool";
    }

    /// <summary>
    /// Defines an interface for a device
    /// </summary>
    public interface Device : IDisposable
    {
        /// <summary>
        /// Devices are IDisposable, so the caller that receives them from Discover has to dispose
        /// them.
        /// </summary>
        string GetName(bool portRequired);
        bool CheckAndUpdateSerialNumber(DeviceId deviceId);
        bool GetDetailsFromUI(FunctionPage page);
        bool SendDetailsToHardware(out string error);
        void CreateSpecificUI(FunctionPage page, Action specificMethod);

        CommunicationPort ItsCommunicationPort { get; }
        string PortName { get; }

        /// <summary>
        /// Each call returns a new link layer for this device's port.
        /// </summary>
        LinkLayer CreateLinkLayer();
    }

    public interface DeviceExplorer
    {
        List<Device> Discover();
    }

    /// <summary>
    /// Defines an interface for a link layer of the communication
    /// </summary>
    public interface LinkLayer
    {
        event Action<LinkStatus> LinkStateChanged;
        event Action<List<byte>> DataReceived;

        event Action<string> LinkError;
        event Action Timeout;
        event Action LinkStopped;

        void Run();
        void Stop();
        /// <summary>
        /// Asynchronous: results and failures come back through DataReceived, LinkError and
        /// Timeout, not through a return value.
        /// </summary>
        void SendDataAsync(LinkData data);
    }
}
