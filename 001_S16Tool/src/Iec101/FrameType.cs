namespace Iec101
{
    /// <summary>
    /// Each value is the frame's first byte on the wire, and the receiver picks how to parse the
    /// rest from it.
    /// </summary>
    enum FrameType : byte
    {
        SINGLE_CHAR     = 0xE5,
        FIXED_FRAME     = 0x10,
        NORMAL_FRAME    = 0x68,
        EXTENDED_FRAME  = 0x69
    }

    /// <summary>
    /// Primary and secondary codes share the four-bit function field of the control byte, so every
    /// value stays below 16.
    /// </summary>
    enum PrimaryFunctionCode : byte
    {
        RESET_OF_REMOTE_LINK = 0,
        RESET_OF_USER_PROCESS = 1,
        pfc02 = 2,
        SEND_USER_DATA = 3,
        SEND_USER_DATA_NO_REPLY = 4,
        pfcRes1 = 5,
        pfcRes2 = 6,
        pfcRes3 = 7,
        pfcReqACD = 8,
        REQUEST_STATUS_OF_LINK = 9,
        REQUEST_USER_DATA_CLASS1 = 10,
        REQUEST_USER_DATA_CLASS2 = 11,
        SWITCH_TO_LOG_MODE = 12,
        INVALID = 13
    }

    /// <summary>
    /// The placeholder names keep the numbering gapless, so any code from 0 to 11 casts to a named
    /// member.
    /// </summary>
    enum SecondaryFunctionCode : byte
    {
        ACK = 0,
        NACK = 1,
        slc02 = 2,
        slc03 = 3,
        slc04 = 4,
        slc05 = 5,
        slc06 = 6,
        slc07 = 7,
        USER_DATA = 8,
        DATA_NOT_AVAILABLE = 9,
        slc10 = 10,
        STATUS_OF_LINK_OR_ACCESS_DEMAND = 11
    }
}
