/*
 * Reads an EuroGateway root element, whose repeated S16 children become the Devices array in
 * document order.
 */
namespace S16Tool {
    using System.Xml.Serialization;

    [XmlRoot("EuroGateway")]
    public class XmlEuroGatewayDescriptor : EuroGatewayDescriptor
    {
        [XmlElement("S16")]
        public XmlGatewayS16Descriptor[] Devices { get; set; }
    }
}
