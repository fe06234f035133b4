using System;

namespace UserRequests
{
    /// <summary>
    /// Different subfunctions defined in the protocol document
    /// </summary>
    public enum SubFunction : byte
    {
        LOG_REQUEST = 3,
        RESTART_DEVICE = 4,
        MEMORY_READ = 5,
        MEMORY_WRITE = 6,
        MEMORY_STATUS_READ = 7,
        MEMORY_STATUS_WRITE = 8,
        MEMORY_SECTOR_CLEAR = 9,
        /// <summary>
        /// Codes are not contiguous: 1, 2, 10, 12 and 23 are not defined here.
        /// </summary>
        MEMORY_CHECKSUM = 0xB,
        TIME_SET = 13,
        PARAMETERS_READ = 14,
        PARAMETERS_WRITE = 15,
        SETTINGS_READ = 16,
        SETTINGS_WRITE = 17,
        EVENTS_READ = 18,
        EVENTS_CLEAR = 19,
        ONLINE_REQUEST = 20,
        DOWNLOAD_MODE = 21,
        CORRECTIONS_GET = 22,
        PERFORMANCE_GET_SET = 24,
        PERFORMANCE_DATA_RESET = 25,
        AFTER_CONFIG_CLEANUP = 26,
        COUNTER_RESET = 27,
        VFS_READ = 28,
        VFS_WRITE = 29,
        PARAMETERSET_ACTIVATE = 30,
        PARAMETERSET_INFO = 31,
    }

    /// <summary>
    /// Enum for the Private ASDU type values (239, 238)
    /// </summary>
    public enum PrivateASDU : byte
    {
        /// <summary>
        /// Private ASDU type ids 238 and 239, outside the range of the standard ones.
        /// </summary>
        CONTROL = 238,
        MONITOR = 239,
    }

    /// <summary>
    /// Enum for the error message codes
    /// </summary>
    public enum ErrorCode : byte
    {
        /// <summary>
        /// Only 0 means success; any other value is some kind of failure.
        /// </summary>
        OPERATION_OK = 0,
        OPERATION_ERROR = 1,
        OPERATION_ERROR_LOCAL_PARAM = 2,
        OPERATION_ERROR_UNIMPLEMENTED = 3,
    }
}
