/*
 * One gateway entry: a numeric gateway id and timeout, plus a nested deviceId element read as
 * XmlDeviceId.
 */
namespace S16Tool
{
    using System.Xml.Serialization;

    public class XmlGatewayS16Descriptor
    {
        [XmlElement("gatewayId")]
        public uint GatewayId { get; set; }

        [XmlElement("timeout")]
        public uint Timeout { get; set; }

        [XmlElement("deviceId")]
        public XmlDeviceId DeviceId { get; set; }
    }
}
