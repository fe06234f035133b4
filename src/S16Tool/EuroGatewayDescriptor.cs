/*
 * Exposes the S16 devices described by a gateway descriptor.
 */
using System.Xml.Serialization;

namespace S16Tool
{
    public interface EuroGatewayDescriptor
    {
        XmlGatewayS16Descriptor[] Devices { get; }
    }
}
