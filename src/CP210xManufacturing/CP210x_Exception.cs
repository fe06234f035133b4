/*
 * Turns a numeric return code from the CP210x device library into an exception whose message names
 * that code, so a failing library call can be reported by throwing one exception type.
 */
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
            // Zero gets its own no-device text, and the ID-mismatch code gets a readable phrase
            // instead of its constant name. Any code not listed falls through to the generic
            // unknown-error message.
            switch (returnCode)
            {
                case 0x0: return "No CP210x device found (.dll)";
                case CP210x.INVALID_HANDLE: return "CP210x_INVALID_HANDLE";
                case CP210x.INVALID_PARAMETER: return "CP210x_INVALID_PARAMETER";
                case CP210x.DEVICE_IO_FAILED: return "CP210x_DEVICE_IO_FAILED";
                case CP210x.FUNCTION_NOT_SUPPORTED: return "CP210x_FUNCTION_NOT_SUPPORTED";
                case CP210x.GLOBAL_DATA_ERROR: return "CP210x_GLOBAL_DATA_ERROR";
                case CP210x.FILE_ERROR: return "CP210x_FILE_ERROR";
                case CP210x.COMMAND_FAILED: return "CP210x_COMMAND_FAILED";
                case CP210x.INVALID_ACCESS_TYPE: return "CP210x_INVALID_ACCESS_TYPE";
                case CP210x.DEVICE_NOT_FOUND: return "CP210x_DEVICE_NOT_FOUND";
                case CP210x.DEV_ID_MISMATCH: return "DEVICE ID MISMATCH";
                /* Unknown */
                default: return "UNKNOWN ERROR";
            }
        }
    }
}
