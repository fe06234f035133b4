// Stand-in for the EuroGateway and S16 relay hardware (DEVICE.md section 5), not part of the tool.
// The configuration a simulated device holds, parsed from the device.xml in its own file system,
// and the parameter file layout of DEVICE.md 4.2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace DeviceStandIn
{
    /// <summary>One line of the parameter file: a par of type int/float/bool/enum/text, or a matrix row.</summary>
    internal sealed class ParLine
    {
        public string Name;
        public string Type;
        public int TypeId;
        public int Index;
        public uint Default;
    }

    internal sealed class DeviceConfig
    {
        public string Name, Version, Date, SystemVersion;
        /// <summary>Parameter lines in file order: ascending (TypeId, Index).</summary>
        public List<ParLine> Lines = new List<ParLine>();
        /// <summary>Online typeID to its highest index, ascending by typeID.</summary>
        public SortedDictionary<int, int> Online = new SortedDictionary<int, int>();
        public List<string> Events = new List<string>();
        /// <summary>Bytes 4..127 of the parameter file (version, date, name).</summary>
        public byte[] Header;

        public int FileLength { get { return 130 + 4 * Lines.Count; } }

        /// <summary>Parses a device.xml; throws FormatException with a readable text.</summary>
        public static DeviceConfig Parse(byte[] xmlBytes)
        {
            try
            {
                return ParseCore(xmlBytes);
            }
            catch (Exception e) when (e is XmlException || e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw new FormatException("Invalid device.xml: " + e.Message);
            }
        }

        private static DeviceConfig ParseCore(byte[] xmlBytes)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(Encoding.UTF8.GetString(xmlBytes).TrimStart('\uFEFF'));
            XmlElement root = doc.DocumentElement;
            if (root.Name != "protection" || Attr(root, "vendor") == "" || Attr(root, "device-family") != "S16")
                throw new FormatException("root must be <protection vendor=\"...\" device-family=\"S16\">");
            XmlElement config = root["config"];
            if (config == null || root["parameters"] == null || root["online"] == null || root["events"] == null || root["languages"] == null)
                throw new FormatException("config, languages, parameters, online and events are required");

            var c = new DeviceConfig
            {
                Name = Attr(config, "name"),
                Version = Attr(config, "version"),
                Date = Attr(config, "date"),
                SystemVersion = Attr(config, "systemVersion")
            };
            if (c.Name == "" || c.Version == "" || c.Date == "" || c.SystemVersion == "")
                throw new FormatException("config needs name, version, date and systemVersion");
            DateTime parsed;
            if (!DateTime.TryParseExact(c.Date, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                throw new FormatException("config date must be yyyy-MM-dd HH:mm:ss.fff");
            string[] ver = c.SystemVersion.Split('.');
            short dummy;
            if (ver.Length < 3 || !short.TryParse(ver[0], out dummy) || !short.TryParse(ver[2], out dummy))
                throw new FormatException("systemVersion must be a.9.b");
            if (c.Name.Length > 104 || c.Name.Any(ch => ch > 127))
                throw new FormatException("config name must be ASCII, at most 104 bytes");

            var lines = new List<ParLine>();
            foreach (XmlElement function in root["parameters"].GetElementsByTagName("function"))
            {
                int row = 0;
                foreach (XmlElement par in function.GetElementsByTagName("par"))
                {
                    string type = Attr(par, "type");
                    string def = Attr(par, "default");
                    var line = new ParLine { Name = Attr(par, "name"), Type = type, TypeId = Int(par, "typeID"), Index = Int(par, "index") };
                    switch (type)
                    {
                        case "int":
                        case "bool":
                        case "enum":
                            line.Default = unchecked((uint)Int(par, "default"));
                            break;
                        case "float":
                            float f = def == "" ? 0f : float.Parse(def, CultureInfo.InvariantCulture);
                            line.Default = BitConverter.ToUInt32(BitConverter.GetBytes(f), 0);
                            break;
                        case "text":
                            break;
                        case "mxrow":
                            line.Index = row++; // matrix rows are numbered by position (DeviceInfo.XmlMatrix)
                            line.Default = unchecked((uint)Int(par, "default"));
                            break;
                        default:
                            continue; // mxid, mxcol
                    }
                    lines.Add(line);
                }
            }
            c.Lines = lines.OrderBy(l => l.TypeId).ThenBy(l => l.Index).ToList();

            foreach (XmlElement onl in root["online"].GetElementsByTagName("onl"))
            {
                int type = Int(onl, "typeID"), index = Int(onl, "index");
                int max;
                c.Online[type] = c.Online.TryGetValue(type, out max) ? Math.Max(max, index) : index;
            }
            foreach (XmlElement ev in root["events"].GetElementsByTagName("event"))
                c.Events.Add(Attr(ev, "name"));

            c.Header = c.BuildHeader(ver);
            return c;
        }

        private static string Attr(XmlElement e, string name)
        {
            return e.HasAttribute(name) ? e.GetAttribute(name) : "";
        }

        private static int Int(XmlElement e, string name)
        {
            string v = Attr(e, name);
            return v == "" ? 0 : int.Parse(v, CultureInfo.InvariantCulture);
        }

        /// <summary>As DeviceInfo.SerializeProperties: version parts 0 and 2, the date fields, the name in 104 bytes.</summary>
        private byte[] BuildHeader(string[] ver)
        {
            var h = new List<byte>();
            Action<string> add16 = s => h.AddRange(BitConverter.GetBytes(short.Parse(s, CultureInfo.InvariantCulture)));
            add16(ver[0]);
            add16(ver[2]);
            add16(Date.Substring(0, 4));
            add16(Date.Substring(5, 2));
            h.AddRange(new byte[2]);
            add16(Date.Substring(8, 2));
            add16(Date.Substring(11, 2));
            add16(Date.Substring(14, 2));
            add16(Date.Substring(17, 2));
            add16(Date.Substring(20));
            byte[] name = Encoding.UTF8.GetBytes(Name);
            h.AddRange(name);
            h.AddRange(new byte[104 - name.Length]);
            return h.ToArray();
        }

        /// <summary>A complete parameter file: length, header, one UInt32 per line, XOR checksum.</summary>
        public byte[] BuildFile(IList<uint> values)
        {
            var f = new List<byte>(BitConverter.GetBytes(FileLength));
            f.AddRange(Header);
            foreach (uint v in values)
                f.AddRange(BitConverter.GetBytes(v));
            byte[] data = f.ToArray();
            ushort x = Xor(data, data.Length);
            f.Add((byte)(x >> 8));
            f.Add((byte)x);
            return f.ToArray();
        }

        public byte[] DefaultFile()
        {
            return BuildFile(Lines.Select(l => l.Default).ToList());
        }

        /// <summary>XOR of big-endian 16-bit words over the first len bytes (Parameters.CalculateChecksum).</summary>
        public static ushort Xor(byte[] data, int len)
        {
            ushort sum = 0;
            for (int i = 0; i + 1 < len; i += 2)
                sum ^= (ushort)(data[i] << 8 | data[i + 1]);
            return sum;
        }
    }
}
