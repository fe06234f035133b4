using System;
using System.Runtime.InteropServices;

namespace CP210xManufacturing
{
    /// <summary> 
    /// CP210x API v1.1.0 specification
    /// -------------------------------
    /// Enable APIs for developer's programming tools. 
    /// </summary>    
    internal static class CP210x
    {
        // Import DLL
        public const String MANUFACTURING_DLL = "CP210xManufacturing_x86.dll";

        // Note: All functions declarted in CP210xManufacturing.dll will return API status, which has the type of Int
        // For example: Function returning '0' means success as below
        public const int SUCCESS = 0;
        /// <summary>
        /// These imports load only in a process of the same bitness as the DLL file named in
        /// MANUFACTURING_DLL. Every call returns one of these status codes, and only SUCCESS means
        /// it worked.
        /// </summary>
        public const int INVALID_HANDLE = 1;                   // The specified Handle is invalid.
        public const int INVALID_PARAMETER = 2;                // One or more parameters passed into the function is invalid.
        public const int DEVICE_IO_FAILED = 3;                 // Indicates that Read or Write to device failed.
        public const int FUNCTION_NOT_SUPPORTED = 4;           // Exceuting functions not supported by current chip version
        public const int GLOBAL_DATA_ERROR = 5;                // Indicates that the data structures for storing chip information on the PC 
                                                                      // have been corrupted, possibly due to overwriting memory.
        public const int FILE_ERROR = 6;                       // Indicates that invalid file(s) are being provided as function parameters.
        public const int COMMAND_FAILED = 8;                   // Indicates the command failed
        public const int INVALID_ACCESS_TYPE = 9;              // The device stated in the input paremeter is not CP2103/04/05 
        public const int DEVICE_NOT_FOUND = 0xFF;              // Indicates that the device could not be opened. This error is returned if the device with the specified device index doesn't exist
        public const int DEV_ID_MISMATCH = 0xEE;               // Indicates request failed due to the device selection being incorrectly 



        /// <summary>
        /// Values for the Options argument of GetProductString. They pick which string is returned
        /// for the device at DeviceNum.
        /// </summary>
        public const int RETURN_SERIAL_NUMBER = 0x00;
        public const int RETURN_DESCRIPTION   = 0x01;
        public const int RETURN_FULL_PATH     = 0x02;

        /// <summary>
        /// One part number code per chip. 6 and 7 have no constant, so a switch over these codes
        /// needs a default case.
        /// </summary>
        public const int CP2101_VERSION = 0x0001;
        public const int CP2102_VERSION = 0x0002;
        public const int CP2103_VERSION = 0x0003;
        public const int CP2104_VERSION = 0x0004;
        public const int CP2105_VERSION = 0x0005;
        public const int CP2108_VERSION = 0x0008;
        public const int CP2109_VERSION = 0x0009;

        /// <summary>
        /// The Length arguments of the string setters are a Byte, so a string passed to them can be
        /// at most 255 bytes. The product and serial limits are lower still.
        /// </summary>
        public const int MAX_DEVICE_STRLEN = 256;
        public const int MAX_PRODUCT_STRLEN = 126;
        public const int MAX_SERIAL_STRLEN = 63;
        /// <summary>
        /// SetMaxPower takes a Byte, which holds up to 255, so the type alone does not keep values
        /// above this limit out.
        /// </summary>
        public const int MAX_MAXPOWER = 250;

        //NumDevices -output
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetNumDevices")]
        public static extern Int32 GetNumDevices(ref uint NumDevices);

        /// <summary>
        /// DeviceNum is an index below the count from GetNumDevices. The DEVICE_NOT_FOUND code
        /// covers an index with no device.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetProductString")]
        public static extern Int32 GetProductString(uint DeviceNum, Byte[] DeviceString, uint Options);
        
        /// <summary>
        /// This works on a handle from Open, unlike GetProductString, which takes a device index.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetPartNumber")]
        public static extern int GetPartNumber(IntPtr cyHandle, Byte[] lpbPartNum);

        // Handle  - Output
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_Open")]
        public static extern Int32 Open(uint DeviceNum, ref IntPtr Handle);

        /// <summary>
        /// This pairs with Open. The handle is not to be used after this call.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_Close")]
        public static extern Int32 Close(IntPtr Handle);
        
        //Write
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetVid")]
        public static extern Int32 SetVid(IntPtr Handle, UInt16 Vid);
        
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetPid")]
        public static extern Int32 SetPid(IntPtr Handle, UInt16 Pid);

        /// <summary>
        /// Length is a Byte and the array is passed as it is, so Length must not exceed the array's
        /// size. By default bool marshals as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetProductString")]
        public static extern Int32 SetProductString(IntPtr Handle, Byte[] Product, Byte Length, bool ConvertToUnicode);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetSerialNumber")]
        public static extern Int32 SetSerialNumber(IntPtr Handle, Byte[] SerialNumber, Byte Length, bool ConvertToUnicode);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetSelfPower")]
        public static extern Int32 SetSelfPower(IntPtr Handle, bool SelfPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetMaxPower")]
        public static extern Int32 SetMaxPower(IntPtr Handle, Byte MaxPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetDeviceVersion")]
        public static extern Int32 SetDeviceVersion(IntPtr Handle, UInt16 Version);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_SetLockValue")]
        public static extern int SetLockValue(IntPtr cyHandle);

        //ouput
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceSerialNumber")]
        public static extern Int32 GetDeviceSerialNumber(IntPtr Handle, Byte[] SerialNumber, out Byte Length, bool ConvertToASCII = true);
        
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceVid")]
        public static extern Int32 GetDeviceVid(IntPtr Handle, out UInt16 Vid);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDevicePid")]
        public static extern Int32 GetDevicePid(IntPtr Handle, out UInt16 Pid);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetSelfPower")]
        public static extern Int32 GetSelfPower(IntPtr Handle, out bool SelfPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetMaxPower")]
        public static extern Int32 GetMaxPower(IntPtr Handle, out Byte MaxPower);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetLockValue")]
        public static extern int GetLockValue(IntPtr cyHandle, out Byte lpbLockValue);

        //Others
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_Reset")]
        public static extern Int32 Reset(IntPtr Handle);
        
        /// <summary>
        /// Product is filled in place, so the caller allocates it. The out Length, not the array
        /// size, bounds the string. ConvertToASCII defaults to true.
        /// </summary>
        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceProductString")]
        public static extern Int32 GetDeviceProductString(IntPtr Handle, Byte[] Product, out Byte Length, bool ConvertToASCII = true);

        [DllImport(MANUFACTURING_DLL, EntryPoint = "CP210x_GetDeviceVersion")]
        public static extern Int32 GetDeviceVersion(IntPtr Handle, out UInt16 Version);
    }
}
