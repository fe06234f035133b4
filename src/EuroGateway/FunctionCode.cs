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
        // A host sends only SELECT_DEVICE and DATA_RESPONSE; the link names them by its own use.
        DEVICE_REQUEST  = SELECT_DEVICE,
        ASDU            = DATA_RESPONSE,
        DATA_RESPONSE   = 8
    }
}
