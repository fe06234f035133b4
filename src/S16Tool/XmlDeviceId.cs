/*
 * Maps the children of the deviceId element onto the descriptor strings that DeviceId checks.
 * Every value stays raw text, so a missing element becomes null, and DeviceId parses configDate
 * later.
 */
namespace S16Tool
{
    using System.Xml.Serialization;

    [XmlRoot("deviceId")]
    public class XmlDeviceId : DeviceIdDescriptor {
        [XmlElement("systemName")]
        public string SystemName { get; set; }

        [XmlElement("systemVersion")]
        public string SystemVersion { get; set; }

        [XmlElement("stationName")]
        public string StationName { get; set; }

        [XmlElement("bayName")]
        public string BayName { get; set; }

        [XmlElement("deviceName")]
        public string DeviceName { get; set; }
            
        [XmlElement("configName")]
        public string ConfigName { get; set; }

        [XmlElement("configVersion")]
        public string ConfigVersion { get; set; }

        [XmlElement("configDate")]
        public string ConfigDate { get; set; }

        [XmlElement("firmwareVersion")]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The element name differs from the property: pldVersion text fills CPLDVersion.
        /// </summary>
        [XmlElement("pldVersion")]
        public string CPLDVersion { get; set; }

        [XmlElement("serialNumber")]
        public string SerialNumber { get; set; }

        [XmlElement("flash")]
        public string FlashName { get; set; }
    }
}
