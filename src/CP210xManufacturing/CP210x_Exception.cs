using System;

using S16Tool.Properties;
using S16Tool;

namespace CP210xManufacturing
{
    internal class CP210x_Exception : SystemException
    {
        public CP210x_Exception(int retCode)
            : base(GetErrorMessage(retCode))
        {
        }

        private static string GetErrorMessage(int returnCode)
        {
            switch (returnCode)
            {
                case 0x0: return "No CP210x device found (.dll)";
                case 0x1: return "CP210x_INVALID_HANDLE";
                case 0x2: return "CP210x_INVALID_PARAMETER";
                case 0x3: return "CP210x_DEVICE_IO_FAILED";
                case 0x4: return "CP210x_FUNCTION_NOT_SUPPORTED";
                case 0x5: return "CP210x_GLOBAL_DATA_ERROR";
                case 0x6: return "CP210x_FILE_ERROR";
                case 0x8: return "CP210x_COMMAND_FAILED";
                case 0x9: return "CP210x_INVALID_ACCESS_TYPE";
                case 0xFF: return "CP210x_DEVICE_NOT_FOUND";
                case 0xEE: return "DEVICE ID MISMATCH";
                /* Unknown */
                default: return "UNKNOWN ERROR";
            }
        }
    }
}
