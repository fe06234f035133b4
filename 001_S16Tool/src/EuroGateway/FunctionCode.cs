using EuroGateway;

namespace EuroGateway
{
    /// <summary>
    /// Backed by short, so a value read from a two-byte field casts straight to a member.
    /// </summary>
    public enum FunctionCode : short
    {
        DEVICE_LIST     = 1,
        SELECT_DEVICE   = 2,
        DEVICE_ACCEPTED = 3,
        UNABLE_TO_CONNECT = 4,
        DATA            = 5,
        ERROR           = 6,
        ACK             = 7,
        DATA_RESPONSE   = 8
    }
}
