/*
 * Turns XML text into descriptor objects, using one XmlSerializer per document type, each created
 * once in the constructor. Status, nameplate and modules text is first loaded and, when a schema
 * is registered under its root element name, validated. Device id and gateway text goes straight
 * to the serializer. Parse, schema and serializer failures all surface as DescriptorException.
 * Elements the serializer does not recognise are reported through the UnknownElement event rather
 * than thrown.
 */
namespace S16Tool {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class XmlDescriptorFactory : DescriptorFactory {
        private readonly XmlSerializer deviceIdSerializer;
        private readonly XmlSerializer deviceStatuseSerializer;
        private readonly XmlSerializer euroGatewaySerializer;
        private readonly XmlSerializer nameplateSerializer;
        private readonly XmlSerializer modulesSerializer;
        /// <summary>
        /// Schemas are keyed by root element name. AddSchema must run before a document with that
        /// root arrives, or the document is not validated.
        /// </summary>
        private readonly Dictionary<string, XmlSchema> itsSchemas;

        /// <summary>
        /// Receives one message per unknown element, giving its name and line; with no subscriber,
        /// such elements are ignored.
        /// </summary>
        public event Action<string> UnknownElement;

        public XmlDescriptorFactory()
        {
            deviceIdSerializer = new XmlSerializer((typeof (XmlDeviceId)));
            deviceStatuseSerializer = new XmlSerializer(typeof(deviceStatus));
            euroGatewaySerializer = new XmlSerializer(typeof(XmlEuroGatewayDescriptor));
            nameplateSerializer = new XmlSerializer(typeof(nameplate));
            modulesSerializer = new XmlSerializer(typeof(modules));
            itsSchemas = new Dictionary<string, XmlSchema>();
        }

        public DeviceIdDescriptor DeserializeDeviceId(string text) {
            return (XmlDeviceId) Deserialize(deviceIdSerializer, text);
        }

        public deviceStatus DeserializeDeviceStatus(string text) {
            ValidateAgainstSchema(text);
            return (deviceStatus)Deserialize(deviceStatuseSerializer, text);
        }

        public EuroGatewayDescriptor DeserializeEuroGateway(string text) {
            return (XmlEuroGatewayDescriptor)Deserialize(euroGatewaySerializer, text);
        }

        public nameplate DeserializeNameplate(string text) {
            ValidateAgainstSchema(text);
            return (nameplate)Deserialize(nameplateSerializer, text);
        }

        public modules DeserializeModules(string text) {
            ValidateAgainstSchema(text);
            return (modules)Deserialize(modulesSerializer, text);
        }

        /// <summary>
        /// A duplicate name makes Dictionary.Add throw ArgumentException, which is rethrown as
        /// DescriptorException. Problems found while reading the schema also end in
        /// DescriptorException, through the throwing handler.
        /// </summary>
        public void AddSchema(Stream inputStream, string name) {
            try {
                var schema = XmlSchema.Read(inputStream, XmlValidationEventHandler);
                itsSchemas.Add(name, schema);
            } catch (XmlException ex) {
                throw new DescriptorException(ex.Message);
            } catch (ArgumentException ex) {
                throw new DescriptorException(ex.Message);
            }
        }

        /// <summary>
        /// Hooks the unknown-element handler only for this call and unhooks it in finally, so
        /// repeated calls never stack handlers on the shared serializer.
        /// </summary>
        private object Deserialize(XmlSerializer serializer, string source) {
            try {
                serializer.UnknownElement += Serializer_UnknownElement;
                using (var reader = new StringReader(source)) {
                    return serializer.Deserialize(reader);
                }
            } catch (InvalidOperationException ex) {
                // XmlSerializer wraps the underlying fault, such as malformed XML or a value that
                // does not convert, in InvalidOperationException, so the inner message is the one
                // passed on.
                throw new DescriptorException(ex.InnerException.Message);
            } finally {
                serializer.UnknownElement -= Serializer_UnknownElement;
            }
        }

        private void Serializer_UnknownElement(object sender, XmlElementEventArgs e) {
            if (UnknownElement == null) { return; }
            UnknownElement(string.Format("Unknown element \"{0}\" in line {1}", e.Element.Name, e.LineNumber));
        }

        /// <summary>
        /// Throwing from this callback stops reading or validation at the first reported problem,
        /// warnings included.
        /// </summary>
        private void XmlValidationEventHandler(object sender, ValidationEventArgs e)
        {
            throw new DescriptorException(e.Message);
        }

        private void ValidateAgainstSchema(string text) {
            var xdoc = new XmlDocument();
            // With no resolver, loading the text does not fetch external resources it refers to.
            xdoc.XmlResolver = null;
            
            try {
                xdoc.LoadXml(text);
            } catch (XmlException ex) {
                throw new DescriptorException(ex.Message);
            }
            
            XmlSchema xsd;
            // The root element's name picks the schema. A root with no registered schema skips
            // validation and goes on to deserialization.
            if (itsSchemas.TryGetValue(xdoc.DocumentElement.Name, out xsd)) {
                xdoc.Schemas.Add(xsd);
                xdoc.Validate(XmlValidationEventHandler); 
            }
        }
    }
}
