/*
 * Defines the byte codes of the request protocol. SubFunction selects the operation, PrivateASDU
 * gives the two CONTROL and MONITOR identifiers, and ErrorCode gives the result of an operation.
 * All three are byte-backed, so each value fits in one byte of a message.
 */
using System.Runtime.CompilerServices;

namespace UserRequests
{
    /// <summary>
    /// The codes are not contiguous: 0x00–0x02, 0x0A, 0x0C and 0x17 have no member. Casting one of
    /// those bytes still yields a SubFunction value, just one without a name.
    /// </summary>
    public enum SubFunction : byte
    {
        LOG_REQUEST     = 0x03,
        RESTART_DEVICE  = 0x04,
        MEMORY_READ     = 0x05,
        MEMORY_WRITE    = 0x06,
        MEMORY_STATUS_READ = 0x07,
        MEMORY_STATUS_WRITE = 0x08,
        MEMORY_SECTOR_CLEAR = 0x09,
        MEMORY_CHECKSUM = 0x0B,
        TIME_SET        = 0x0D,
        PARAMETERS_READ = 0x0E,
        PARAMETERS_WRITE = 0x0F,
        SETTINGS_READ   = 0x10,
        SETTINGS_WRITE  = 0x11,
        EVENTS_READ     = 0x12,
        EVENTS_CLEAR    = 0x13,
        ONLINE_REQUEST  = 0x14,
        DOWNLOAD_MODE   = 0x15,
        CORRECTIONS_GET = 0x16,
        PERFORMANCE_GET_SET = 0x18,
        PERFORMANCE_DATA_RESET = 0x19,
        AFTER_CONFIG_CLEANUP = 0x1A,
        COUNTER_RESET   = 0x1B,
        VFS_READ        = 0x1C,
        VFS_WRITE       = 0x1D,
        PARAMETERSET_ACTIVATE = 0x1E,
        PARAMETERSET_INFO     = 0x1F
    }

    public enum PrivateASDU : byte
    {
        CONTROL = 0xEE,
        MONITOR = 0xEF
    }

    public enum ErrorCode : byte
    {
        OPERATION_OK                = 0,
        OPERATION_ERROR             = 1,
        OPERATION_ERROR_LOCAL_PARAM = 2,
        // No device sends it; it only selects the log text of an error answer without text.
        UNKNOWN                     = 0xFF,
        /// <summary>
        /// Its value 3 follows the real codes 0–2, so UNKNOWN at 0xFF stays clear of them whatever
        /// the order of declaration.
        /// </summary>
        OPERATION_ERROR_UNIMPLEMENTED = 3
    }
}
