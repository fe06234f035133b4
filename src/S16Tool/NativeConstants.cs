/*
 * Mirrors Win32 numeric constants. WM holds the device-change message id, whose wParam carries one
 * of the DBT event codes. It also holds the non-client left-button-down message and the caption
 * hit-test value.
 */
namespace S16Tool
{
    // Device change broadcast event types
    static class DBT
    {
        public const int CONFIGCHANGED = 0x0018;
        public const int CUSTOMEVENT = 0x8006;
        public const int DEVICEARRIVAL = 0x8000;
        public const int DEVICEQUERYREMOVE = 0x8001;
        public const int DEVICEQUERYREMOVEFAILED = 0x8002;
        public const int DEVICEREMOVECOMPLETE = 0x8004;
        public const int DEVICEREMOVEPENDING = 0x8003;
        public const int DEVICETYPESPECIFIC = 0x8005;
        public const int DEVNODES_CHANGED = 0x0007;
        public const int QUERYCHANGECONFIG = 0x0017;
        public const int USERDEFINED = 0xFFFF;
    }

    // Window messages
    static class WM
    {
        public const int DEVICECHANGE = 0x0219;
        public const int NCLBUTTONDOWN = 0xA1;
        /// <summary>
        /// This is a hit-test value, not a message: it is the wParam that goes with NCLBUTTONDOWN.
        /// </summary>
        public const int HT_CAPTION = 0x2;
    }
}
