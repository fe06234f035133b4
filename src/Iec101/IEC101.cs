using System.IO.Ports;
using System.Timers;
using System.Windows.Forms;

namespace Iec101
{
    /// <summary>
    /// Defines the Frame Types of the protocol
    /// </summary>
    enum FrameType : byte
    {
        SINGLE_CHAR     = 0xE5,
        FIXED_FRAME     = 0x10,
        NORMAL_FRAME    = 0x68,
        /// <summary>
        /// Must not be used; frames are always built as NORMAL_FRAME.
        /// </summary>
        EXTENDED_FRAME  = 0x69     // Unfinished feature, normal frame always selected!
    }

    /// <summary>
    /// PRM = 1, DFC = FCV, FCV = 1, Table 5.2.2.1, IEC_60870-5-1:2013
    /// </summary>
    enum PrimaryFunctionCode : byte 
    {
        RESET_OF_REMOTE_LINK        = 0x00, // DFC = 0, Table 5.2.2.2, IEC_60870-5-1:2013
        RESET_OF_USER_PROCESS       = 0x01, // DFC = 0, Table 5.2.2.3, IEC_60870-5-1:2013
        /// <summary>
        /// Reserved values stay in the enum so that every 4-bit code from 0x00 to 0x0C maps to a
        /// member.
        /// </summary>
        pfc02                       = 0x02, // Reserved for balanced transmission procedure

        SEND_USER_DATA              = 0x03, // DFC = 1, Table 5.2.2.4, IEC_60870-5-1:2013
        SEND_USER_DATA_NO_REPLY     = 0x04, // DFC = 1, Table 5.2.2.5, IEC_60870-5-1:2013        
        pfcRes1                     = 0x05, // Reserved for other users
        pfcRes2                     = 0x06, // Reserved for other users

        pfcRes3                     = 0x07, // Reserved for other users

        pfcReqACD                   = 0x08, // FCB = ACD (Access Demand), FCV = 0, Table 5.2.2.6, IEC_60870-5-1:2013
        REQUEST_STATUS_OF_LINK      = 0x09, // FCB = reserved, FCV = 0, Table 5.2.2.7, IEC_60870-5-1:2013
        REQUEST_USER_DATA_CLASS1    = 0x0A, // FCB = Used, FCV = 1, Table 5.2.2.8, IEC_60870-5-1:2013
        REQUEST_USER_DATA_CLASS2    = 0x0B, // FCB = Used, FCV = 1, Table 5.2.2.9, IEC_60870-5-1:2013
        SWITCH_TO_LOG_MODE          = 0X0C,

        /// <summary>
        /// Not a protocol value; marks a frame that failed validation, so it must never be sent.
        /// </summary>
        INVALID                     = 0X0D  // indicates error in frame validity
    }

    /// <summary>
    /// PRM = 0, FCV = 1, Table 5.2.2.1, IEC_60870-5-1:2013
    /// </summary>
    enum SecondaryFunctionCode : byte
    {
        ACK                         = 0x00, // DFC = 0, Table 5.2.2.10, IEC_60870-5-1:2013
        NACK                        = 0x01, // DFC = 0, Table 5.2.2.11, IEC_60870-5-1:2013
        slc02                       = 0x02, // Reserved for balanced transmission procedure
        slc03                       = 0x03,
        slc04                       = 0x04,
        slc05                       = 0x05, // Reserved for other users     
        slc06                       = 0x06, // Reserved for other users
        slc07                       = 0x07, // Reserved for other users

        USER_DATA                   = 0x08, // DFC = 1, Table 5.2.2.12, IEC_60870-5-1:2013
        DATA_NOT_AVAILABLE          = 0x09, // DFC = 1, Table 5.2.2.13, IEC_60870-5-1:2013
        slc10                       = 0x0A, // Reserved for other users 

        /// <summary>
        /// Response to REQUEST_STATUS_OF_LINK.
        /// </summary>
        STATUS_OF_LINK_OR_ACCESS_DEMAND = 0X0B
    }
}
