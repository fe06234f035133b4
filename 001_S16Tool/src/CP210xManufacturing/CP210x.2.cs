using System;
using System.Runtime.InteropServices;

namespace CP210xManufacturing
{
    /// <summary>
    /// Defines the interface of the CP210xManufacturing_x64.dll
    /// </summary>
    static class CP210x
    {
        /* ----------------------- CP210x Manufacturing API Constants ----------------- */

        public const string MANUFACTURING_DLL = "CP210xManufacturing_x64.dll";

        /// <summary>
        /// Every imported function returns one of these status codes; 0x07 is not defined here.
        /// </summary>
        public const int SUCCESS = 0x00;
        public const int INVALID_HANDLE = 0x01;
        public const int INVALID_PARAMETER = 0x02;
        public const int DEVICE_IO_FAILED = 0x03;
        public const int FUNCTION_NOT_SUPPORTED = 0x04;
        public const int GLOBAL_DATA_ERROR = 0x05;
        public const int FILE_ERROR = 0x06;
        public const int COMMAND_FAILED = 0x08;
        public const int INVALID_ACCESS_TYPE = 0x09;
        /// <summary>
        /// DEVICE_NOT_FOUND and DEV_ID_MISMATCH fall outside the 0x00 to 0x09 run of the other
        /// codes.
        /// </summary>
        public const int DEVICE_NOT_FOUND = 0xFF;
        public const int DEV_ID_MISMATCH = 0xEE;

        // Function type options
        public const int RETURN_SERIAL_NUMBER = 0x00;
        /// <summary>
        /// Values for the Options argument of GetProductString, choosing which string is returned.
        /// </summary>
        public const int RETURN_DESCRIPTION = 0x01;
        public const int RETURN_FULL_PATH = 0x02;

        /// <summary>
        /// Part-number values reported by GetPartNumber.
        /// </summary>
        public const int CP2101_VERSION = 0x01;                   // Billboard value for CP2101
        public const int CP2102_VERSION = 0x02;                   // Billboard value for CP2102
        public const int CP2103_VERSION = 0x03;                   // Billboard value for CP2103
        public const int CP2104_VERSION = 0x04;                   // Billboard value for CP2104
        public const int CP2105_VERSION = 0x05;                   // Billboard value for CP2105
        public const int CP2108_VERSION = 0x08;                   // Billboard value for CP2108
        public const int CP2109_VERSION = 0x09;                   // Billboard value for CP2109
        
        // CP210x string length maximums
        public const int MAX_DEVICE_STRLEN = 256;
        /// <summary>
        /// Buffer and length limits for strings and for the MaxPower byte; the string buffers
        /// passed in should be sized from these.
        /// </summary>
        public const int MAX_PRODUCT_STRLEN = 126;
        public const int MAX_SERIAL_STRLEN = 63;
        /// <summary>
        /// This upper limit applies to the MaxPower byte of SetMaxPower.
        /// </summary>
        public const int MAX_MAXPOWER = 250;

        /* --------------API Access-------------------------------------------------- */
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetNumDevices")]
        public static extern int GetNumDevices(ref UInt32 NumDevices);

        /// <summary>
        /// The caller allocates DeviceString; the native code fills it, so the array must be big
        /// enough for the chosen option.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetProductString")]
        public static extern int GetProductString(UInt32 DeviceNum, Byte[] DeviceString, UInt32 Options);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetPartNumber")]
        public static extern int GetPartNumber(IntPtr cyHandle, Byte[] lpbPartNum);


        /// <summary>
        /// Open fills Handle, which the later per-device calls take; it has to be released with
        /// Close.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_Open")]
        public static extern int Open(UInt32 DeviceNum, ref IntPtr Handle);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_Close")]
        public static extern int Close(IntPtr Handle);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetVid")]
        public static extern int SetVid(IntPtr Handle, UInt16 Vid);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetPid")]
        public static extern int SetPid(IntPtr Handle, UInt16 Pid);

        /// <summary>
        /// Length is a single byte, so a string is limited to 255 bytes before the MAX_ constants
        /// are even checked.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetProductString")]
        public static extern int SetProductString(IntPtr Handle, Byte[] Product, Byte Length, bool ConvertToUnicode);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetSerialNumber")]
        public static extern int SetSerialNumber(IntPtr Handle, Byte[] SerialNumber, Byte Length, bool ConvertToUnicode);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetSelfPower")]
        public static extern int SetSelfPower(IntPtr Handle, bool SelfPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetMaxPower")]
        public static extern int SetMaxPower(IntPtr Handle, Byte MaxPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetDeviceVersion")]
        public static extern int SetDeviceVersion(IntPtr Handle, UInt16 Version);

        /// <summary>
        /// SetLockValue takes no value, so the call itself applies the lock setting.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetLockValue")]
        public static extern int SetLockValue(IntPtr cyHandle);

        /// <summary>
        /// ConvertToASCII defaults to true, so without it the buffer receives ASCII rather than
        /// Unicode text.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceSerialNumber")]
        public static extern int GetDeviceSerialNumber(IntPtr Handle, Byte[] SerialNumber, out Byte Length, bool ConvertToASCII = true);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceVid")]
        public static extern int GetDeviceVid(IntPtr Handle, out UInt16 Vid);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDevicePid")]
        public static extern int GetDevicePid(IntPtr Handle, out UInt16 Pid);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetSelfPower")]
        public static extern int GetSelfPower(IntPtr Handle, out bool SelfPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetMaxPower")]
        public static extern int GetMaxPower(IntPtr Handle, out Byte MaxPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetLockValue")]
        public static extern int GetLockValue(IntPtr cyHandle, out byte lpbLockValue);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_Reset")]
        public static extern int Reset(IntPtr Handle);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceProductString")]
        public static extern int GetDeviceProductString(IntPtr Handle, Byte[] Product, out Byte Length, bool ConvertToASCII = true);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceVersion")]
        public static extern int GetDeviceVersion(IntPtr Handle, out UInt16 Version);
    }
}
