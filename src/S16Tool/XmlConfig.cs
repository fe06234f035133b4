/*
 * Maps the name, version, customerid and date attributes of an XML element to strings; the date
 * stays unparsed text.
 */
namespace S16Tool {
    using System.Xml.Serialization;

    public class XmlConfig {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("customerid")]
        public string CustomerId { get; set; }

        [XmlAttribute("date")]
        public string Date { get; set; }
    }
}
