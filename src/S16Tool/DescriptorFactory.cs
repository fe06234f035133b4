/*
 * Declares how XML texts for device identity, status, gateway, nameplate and module descriptors
 * are deserialized, how schemas are added, and how unknown elements are reported.
 */
using System.IO;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace S16Tool
{
    public interface DescriptorFactory
    {
        event System.Action<string> UnknownElement;
        DeviceIdDescriptor DeserializeDeviceId(string text);
        deviceStatus DeserializeDeviceStatus(string text);
        EuroGatewayDescriptor DeserializeEuroGateway(string text);
        nameplate DeserializeNameplate(string text);
        modules DeserializeModules(string text);
        void AddSchema(Stream inputStream, string name);
    }
}
