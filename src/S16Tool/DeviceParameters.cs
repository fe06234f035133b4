/*
 * Holds the strings used to find the bridge hardware and the product. REGKEY_USB includes the hive
 * name and ends with a backslash; REGKEY has neither.
 */
using System;

namespace S16Tool
{
    static class DeviceParameters
    {
        public const string HW_DESCRIPTION = "Silicon Labs CP210x USB to UART Bridge";
        public const string REGKEY_USB = "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\";
        public const string DEVICE_VID = "10C4";
        public const string PRODUCT_DESCRIPTION = "IED EP+ S16 Protection Device";
        public const string REGKEY = "Software\\Seltelor\\S16Tool";
    }
}
