/*
 * Reads an XML protection-config file and a settings file into serializer-bound classes, then
 * converts the protection document into a ConfigTree. BuildConfigTree validates the root
 * attributes and the config element and parses the config date. It then builds one FunctionBlock
 * per function element under parameters, each filled with Parameter objects chosen by the
 * parameter's type attribute. Required attributes are checked for null first, raising
 * MissingAttributeException with the attribute name, and text that fails to parse raises
 * DeviceTreeException. Deserializing a file checks nothing; all checks happen in BuildConfigTree.
 */
using System.Xml.Serialization;
using System.IO;
using System.Globalization;
using System;

namespace S16Tool
{
    /// <summary>
    /// Implements DeviceTreeBuilder with XmlSerializer; apart from the two serializers it holds no
    /// state, and all building helpers are static.
    /// </summary>
    public sealed class XmlDeviceTreeBuilder : DeviceTreeBuilder
    {
        /// <summary>
        /// Both serializers are created once in the constructor and reused by every Deserialize
        /// call on this instance.
        /// </summary>
        private readonly XmlSerializer configSerializer;
        private readonly XmlSerializer settingsSerializer;
        public XmlDeviceTreeBuilder()
        {
            configSerializer = new XmlSerializer(typeof(XmlProtection));
            settingsSerializer = new XmlSerializer(typeof(XmlSettings));
        }

        /// <summary>
        /// Opens the path as a text stream and deserializes it as XmlProtection; the reader is
        /// disposed before the result is returned. Absent attributes and elements come back as null
        /// rather than failing, and file or malformed-XML errors propagate from StreamReader and
        /// XmlSerializer.
        /// </summary>
        public ConfigDescriptor DeserializeConfig(string path)
        {
            XmlProtection desc;
            using (StreamReader reader = new StreamReader(path))
            {
                desc = (XmlProtection)configSerializer.Deserialize(reader);
            }

            return desc;
        }

        /// <summary>
        /// Same pattern as DeserializeConfig, for a settings root; the result is returned without
        /// any attribute checks.
        /// </summary>
        public SettingsDescriptor DeserializeSettings(string path)
        {
            XmlSettings desc;
            using (StreamReader reader = new StreamReader(path))
            {
                desc = (XmlSettings)settingsSerializer.Deserialize(reader);
            }

            return desc;
        }

        /// <summary>
        /// The cast requires a descriptor produced by DeserializeConfig; any other ConfigDescriptor
        /// implementation throws InvalidCastException here. Protection attributes are checked
        /// before Config is read because that check rejects a null Config.
        /// </summary>
        public ConfigTree BuildConfigTree(ConfigDescriptor configDescriptor)
        {
            XmlProtection prot = (XmlProtection)configDescriptor;
            CheckProtectionAttributes(prot);
            XmlConfig xmlConfig = prot.Config;
            CheckConfigAttributes(xmlConfig);
            DateTime date;
            // The invariant culture reads the same date text alike on every machine.
            if (!DateTime.TryParse(xmlConfig.Date, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                throw new DeviceTreeException("Config date is not a valid representation of a date and time");
            }

            // The tree is created before any function is examined; if a later function fails, the
            // exception propagates and this partly filled tree is never returned.
            ConfigTree configTree = new ConfigTree(xmlConfig.Name,
                                                   date,
                                                   xmlConfig.Version,
                                                   xmlConfig.CustomerId);

            // An absent parameters element leaves Functions null.
            if (prot.Functions == null)
            {
                throw new DeviceTreeException("parameters element is missing");
            }

            // Functions are added in document order, and the first invalid function or parameter
            // aborts the whole build.
            foreach (XmlParameterFunction xmlFunction in prot.Functions)
            {
                configTree.AddFunction(BuildFunctionBlock(xmlFunction));
            }

            return configTree;
        }

        /// <summary>
        /// The three attributes are checked before the config element and the family value, so a
        /// document missing both vendor and config reports vendor. The family must equal S16
        /// exactly, case included, so s16 is rejected.
        /// </summary>
        private static void CheckProtectionAttributes(XmlProtection prot)
        {
            CheckAttributeAndThrowException(prot.DeviceFamily, "device-family");
            CheckAttributeAndThrowException(prot.Description, "description");
            CheckAttributeAndThrowException(prot.Vendor, "vendor");
            if (prot.Config == null)
            {
                throw new DeviceTreeException("config element is missing");
            }

            if (prot.DeviceFamily != "S16")
            {
                throw new DeviceTreeException("invalid device-family: " + prot.DeviceFamily);
            }
        }

        /// <summary>
        /// Only presence is checked here; the date is parsed afterwards in BuildConfigTree, while
        /// version and customerId pass to ConfigTree as text.
        /// </summary>
        private static void CheckConfigAttributes(XmlConfig config)
        {
            CheckAttributeAndThrowException(config.Name, "name");
            CheckAttributeAndThrowException(config.Date, "date");
            CheckAttributeAndThrowException(config.Version, "version");
            CheckAttributeAndThrowException(config.CustomerId, "customerId");
        }

        /// <summary>
        /// Any active value other than exactly 0 counts as active, so 1, yes and an empty string
        /// all give true. Only the exact name matrix selects MatrixFunctionBlock. A function
        /// without a parameters list returns an empty block.
        /// </summary>
        private static FunctionBlock BuildFunctionBlock(XmlParameterFunction xmlFunction)
        {
            CheckAttributeAndThrowException(xmlFunction.Name, "name");
            CheckAttributeAndThrowException(xmlFunction.Active, "active");
            Boolean isActive = xmlFunction.Active != "0";
            FunctionBlock functionBlock;
            if (xmlFunction.Name == "matrix")
            {
                functionBlock = new MatrixFunctionBlock(name: xmlFunction.Name, active: isActive);
            }
            else
            {
                functionBlock = new FunctionBlock(name: xmlFunction.Name, active: isActive);
            }

            if (xmlFunction.Parameters == null)
            {
                return functionBlock;
            }

            foreach (XmlParameter xmlParameter in xmlFunction.Parameters)
            {
                Parameter parameter = BuildParameter(xmlParameter);
                // Attaching goes through the parameter's own AddSelfToFunctionBlock rather than a
                // call on the block.
                parameter.AddSelfToFunctionBlock(functionBlock);
            }

            return functionBlock;
        }

        /// <summary>
        /// Type, name and typeId are required for every parameter kind. typeId uses UInt32.TryParse
        /// with default integer style, so 7 with surrounding spaces parses, while -1 or 4294967296
        /// fail. The types mxid and mxcol skip the general path, so index, order and default are
        /// not required for them.
        /// </summary>
        private static Parameter BuildParameter(XmlParameter param)
        {
            CheckAttributeAndThrowException(param.Type, "type");
            CheckAttributeAndThrowException(param.Name, "name");
            CheckAttributeAndThrowException(param.TypeID, "typeId");
            UInt32 typeId;
            if (!UInt32.TryParse(param.TypeID, out typeId))
            {
                throw new DeviceTreeException("typeId is not a valid non-negative number: " + param.TypeID);
            }

            switch (param.Type)
            {
                case "mxid":
                    return BuildMatrixIdParameter(param, typeId);
                case "mxcol":
                    return BuildMatrixColParameter(param, typeId);
                default:
                    return BuildGeneralParameter(param, typeId);
            }
        }

        /// <summary>
        /// Index, order and default are required before the type is examined, so an unknown type
        /// such as string that also lacks an index reports the missing index, not the invalid type.
        /// Index and order must be non-negative and fit in 32 bits.
        /// </summary>
        private static Parameter BuildGeneralParameter(XmlParameter param, uint typeId)
        {

            CheckAttributeAndThrowException(param.Index, "index");
            CheckAttributeAndThrowException(param.Order, "order");
            CheckAttributeAndThrowException(param.Default, "default");
            UInt32 index;
            if (!UInt32.TryParse(param.Index, out index))
            {
                throw new DeviceTreeException("index is not a valid non-negative number:" + param.Index);
            }

            UInt32 order;
            if (!UInt32.TryParse(param.Order, out order))
            {
                throw new DeviceTreeException("order is not a valid non-negative number: " + param.Order);
            }

            switch (param.Type)
            {
                case "enum":
                    return BuildEnumParameter(param, typeId, index, order);
                case "int":
                    return BuildIntParameter(param, typeId, index, order);
                case "float":
                    return BuildFloatParameter(param, typeId, index, order);
                case "bool":
                    return BuildBoolParameter(param, typeId, index, order);
                case "mxrow":
                    return BuildMatrixRowParameter(param, typeId, index, order);
                default:
                    throw new DeviceTreeException("invalid par type: " + param.Type);
            }
        }

        /// <summary>
        /// Only null counts as missing; an empty string passes here and reaches parsing, where
        /// numeric fields then reject it.
        /// </summary>
        private static void CheckAttributeAndThrowException(string subject, string name)
        {
            if (subject == null)
            {
                throw new MissingAttributeException(name);
            }
        }

        /// <summary>
        /// Min, max and step are required; parsing runs default, min, max, step, and the first
        /// failure is the one reported. Values must fit Int32, so 2147483648 fails, and step is
        /// unsigned, so -1 is rejected.
        /// </summary>
        private static IntParameter BuildIntParameter(XmlParameter param, uint typeId, uint index, uint order)
        {
            CheckAttributeAndThrowException(param.Min, "min");
            CheckAttributeAndThrowException(param.Max, "max");
            CheckAttributeAndThrowException(param.Step, "step");
            Int32 defaultValue;
            if (!Int32.TryParse(param.Default, out defaultValue))
            {
                throw new DeviceTreeException("default value is not a valid integer: " + param.Default);
            }

            Int32 min;
            if (!Int32.TryParse(param.Min, out min))
            {
                throw new DeviceTreeException("minimal value is not a valid integer: " + param.Min);
            }

            Int32 max;
            if (!Int32.TryParse(param.Max, out max))
            {
                throw new DeviceTreeException("maximal value is not a valid integer: " + param.Max);
            }

            UInt32 step;
            if (!UInt32.TryParse(param.Step, out step))
            {
                throw new DeviceTreeException("step attribute is not a valid unsigned integer: " + param.Step);
            }

            return new IntParameter(name: param.Name,
                                    typeId: typeId,
                                    index: index,
                                    order: order,
                                    defaultValue: defaultValue,
                                    min: min,
                                    max: max,
                                    step: step);
        }

        /// <summary>
        /// Float parsing uses NumberStyles.Float with the invariant culture, so 1.5 parses the same
        /// on every machine, 1,5 fails and 1e3 gives 1000. Digits is parsed as a plain Int32. Step
        /// is not required for this type.
        /// </summary>
        private static FloatParameter BuildFloatParameter(XmlParameter param, uint typeId, uint index, uint order)
        {
            NumberStyles style = NumberStyles.Float;
            CultureInfo culture = CultureInfo.InvariantCulture;
            CheckAttributeAndThrowException(param.Min, "min");
            CheckAttributeAndThrowException(param.Max, "max");
            CheckAttributeAndThrowException(param.Digits, "digits");
            Single defaultValue;
            if (!Single.TryParse(param.Default, style, culture, out defaultValue))
            {
                throw new DeviceTreeException("default value is not a valid floating point number: " + param.Default);
            }

            Single min;
            if (!Single.TryParse(param.Min, style, culture, out min))
            {
                throw new DeviceTreeException("minimal value is not a valid floating point number: " + param.Min);
            }

            Single max;
            if (!Single.TryParse(param.Max, style, culture, out max))
            {
                throw new DeviceTreeException("maximal value is not a valid floating pont number: " + param.Max);
            }

            Int32 digits;
            if (!Int32.TryParse(param.Digits, out digits))
            {
                throw new DeviceTreeException("digits attribute is not a valid integer: " + param.Digits);
            }

            return new FloatParameter(name: param.Name,
                                      typeId: typeId,
                                      index: index,
                                      order: order,
                                      defaultValue: defaultValue,
                                      min: min,
                                      max: max,
                                      digits: digits);
        }

        /// <summary>
        /// Only the default is parsed, as an unsigned integer, so -1 is rejected; no min, max or
        /// step attributes are read for enums.
        /// </summary>
        private static EnumParameter BuildEnumParameter(XmlParameter param, uint typeId, uint index, uint order)
        {
            UInt32 defaultValue;
            if (!UInt32.TryParse(param.Default, out defaultValue))
            {
                throw new DeviceTreeException("default value is not a valid unsigned integer: " + param.Default);
            }
            return new EnumParameter(name: param.Name,
                                     typeId: typeId,
                                     index: index,
                                     order: order,
                                     defaultValue: defaultValue);

        }

        /// <summary>
        /// The default must be exactly 0 or 1, mapping to false and true; true, false or 01 are
        /// rejected.
        /// </summary>
        private static BoolParameter BuildBoolParameter(XmlParameter param, uint typeId, uint index, uint order)
        {
            if ((param.Default != "0") &&
                (param.Default != "1"))
            {
                throw new DeviceTreeException("default is not a valid boolean value: " + param.Default);
            }
            return new BoolParameter(name: param.Name,
                                     typeId: typeId,
                                     index: index,
                                     order: order,
                                     defaultValue: param.Default == "1");
        }

        /// <summary>
        /// AssignedTo is required but kept as raw text; the default must parse as an unsigned
        /// integer.
        /// </summary>
        private static MatrixRowParameter BuildMatrixRowParameter(XmlParameter param, uint typeId, uint index, uint order)
        {
            CheckAttributeAndThrowException(param.AssignedTo, "assignedTo");
            UInt32 defaultValue;
            if (!UInt32.TryParse(param.Default, out defaultValue))
            {
                throw new DeviceTreeException("default value is not a valid unsigned integer: " + param.Default);
            }
            return new MatrixRowParameter(name: param.Name,
                                          typeId: typeId,
                                          index: index,
                                          order: order,
                                          defaultValue: defaultValue,
                                          assignedTo: param.AssignedTo);
        }

        /// <summary>
        /// Reached straight from BuildParameter, so only index and assignedTo are required beyond
        /// the common three; order and default are ignored.
        /// </summary>
        private static MatrixColParameter BuildMatrixColParameter(XmlParameter param, uint typeId)
        {
            CheckAttributeAndThrowException(param.Index, "index");
            CheckAttributeAndThrowException(param.AssignedTo, "assignedTo");
            UInt32 index;
            if (!UInt32.TryParse(param.Index, out index))
            {
                throw new DeviceTreeException("index is not a valid unsigned integer");
            }

            return new MatrixColParameter(name: param.Name,
                                          typeId: typeId,
                                          index: index,
                                          assignedTo: param.AssignedTo);
        }

        /// <summary>
        /// Needs only name and typeId, both already checked in BuildParameter.
        /// </summary>
        private static MatrixIdParameter BuildMatrixIdParameter(XmlParameter param, uint typeId)
        {
            return new MatrixIdParameter(name: param.Name,
                                         typeId: typeId);
        }
    }

    /// <summary>
    /// Every attribute is bound as a string, so XmlSerializer accepts any text and leaves absent
    /// attributes null; the builder does all presence checks and numeric parsing.
    /// </summary>
    public class XmlParameter
    {
        [XmlAttribute("type")]
        public string Type { get; set; }
        [XmlAttribute("typeID")]
        public string TypeID { get; set; }
        [XmlAttribute("index")]
        public string Index { get; set; }
        [XmlAttribute("name")]
        public string Name { get; set; }
        [XmlAttribute("default")]
        public string Default { get; set; }
        [XmlAttribute("order")]
        public string Order { get; set; }
        [XmlAttribute("min")]
        public string Min { get; set; }
        [XmlAttribute("max")]
        public string Max { get; set; }
        [XmlAttribute("step")]
        public string Step { get; set; }
        [XmlAttribute("digits")]
        public string Digits { get; set; }
        [XmlAttribute("assignedTo")]
        public string AssignedTo { get; set; }
    }

    /// <summary>
    /// Bound to the protection root element; of its members, BuildConfigTree reads only the three
    /// attributes, Config and Functions.
    /// </summary>
    [XmlRoot("protection")]
    public class XmlProtection : ConfigDescriptor
    {
        [XmlAttribute("desc")]
        public string Description { get; set; }
        [XmlAttribute("vendor")]
        public string Vendor { get; set; }
        [XmlAttribute("device-family")]
        public string DeviceFamily { get; set; }
        [XmlElement("config")]
        public XmlConfig Config { get; set; }
        /// <summary>
        /// Function elements here sit inside a parameters wrapper element, and a missing wrapper
        /// leaves the array null.
        /// </summary>
        [XmlArray("parameters"), XmlArrayItem("function")]
        public XmlParameterFunction[] Functions { get; set; }
        [XmlArray("online"), XmlArrayItem("function")]
        public XmlOnlineFunction[] OnlineFunctions { get; set; }
        [XmlArray("events"), XmlArrayItem("event")]
        public XmlEvent[] Events { get; set; }
        [XmlArray("languages"), XmlArrayItem("language")]
        public XmlLanguage[] Languages { get; set; }
    }

    /// <summary>
    /// Bound to the settings root element.
    /// </summary>
    [XmlRoot("settings")]
    public class XmlSettings : SettingsDescriptor
    {
        [XmlAttribute("version")]
        public string Version { get; set; }
        /// <summary>
        /// Unlike XmlProtection, function elements sit directly under the root with no wrapper
        /// element.
        /// </summary>
        [XmlElement("function")]
        public XmlParameterFunction[] Functions { get; set; }
        [XmlArray("languages"), XmlArrayItem("language")]
        public XmlLanguage[] Languages { get; set; }
    }
}
