using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using S16Tool;

namespace EuroGateway
{
    /// <summary>
    /// Defines the function codes of the EuroGateway messages
    /// </summary>
    public enum FunctionCode : short
    {
        /// <summary>
        /// Direction is given per code; a host should only send SELECT_DEVICE and DATA_RESPONSE.
        /// </summary>
        DEVICE_LIST         = 0x0001,   // EG -> HOST: List of available devices
        SELECT_DEVICE       = 0x0002,   // HOST -> EG: Select one of the listed devices by its ID
        DEVICE_ACCEPTED     = 0x0003,   // EG -> HOST: The device has opened a TCP server on a specific port
        UNABLE_TO_CONNECT   = 0x0004,   // EG -> HOST: Connection disconnected
        DATA                = 0x0005,   // EG -> HOST: Request for adding bytes with specified function code
        ERROR               = 0x0006,   // EG -> HOST: Indicate fail on sending a frame
        ACK                 = 0x0007,   // EG -> HOST: Hardware acknowledge on successfully processed data
        DATA_RESPONSE       = 0x0008,   // HOST -> EG: Indicates wait for response with a specified timeout
    }
}
