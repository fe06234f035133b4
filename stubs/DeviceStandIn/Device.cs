// Stand-in for the EuroGateway and S16 relay hardware (DEVICE.md section 5), not part of the tool.
// One simulated S16 device: its state (DEVICE.md 5.2) and its answers to the private ASDU (5.4).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace DeviceStandIn
{
    /// <summary>The fixed identity texts of Appendix B, as loaded from Data/.</summary>
    internal sealed class SeedTexts
    {
        public string DeviceId, Nameplate, Modules, Status;
    }

    internal sealed class Device
    {
        private const int FsBase = 0x1B0000, FsFirstFile = 0x1B0400, TableLength = 1024;
        private const uint RecordValid = 0x12345678;
        private const int EventsBase = 0x00F00000, EventsArea = 0x8000, MaxEvents = 2047;
        private const ushort InternalFlash = 0x0004, ExternalFlash = 0x0002, PsAdEeprom = 0xFEA4;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1);

        public readonly uint GatewayId;
        private readonly int parsets;
        private readonly bool hmiLocked;
        private readonly SeedTexts seeds;
        private readonly string serialNumber;
        private readonly Dictionary<ushort, SparseMemory> memories = new Dictionary<ushort, SparseMemory>();
        private readonly Dictionary<string, byte[]> vfsFiles = new Dictionary<string, byte[]>();
        private readonly List<string> vfsOrder = new List<string>();
        private readonly List<string> log = new List<string>();
        private readonly uint[] counters = new uint[16];
        private readonly uint[] perf = new uint[54];
        private readonly DateTime simStart = DateTime.Now;
        private readonly object sync = new object();
        private uint requestCount;

        private DeviceConfig config;
        private byte[] storedSettings, appliedSettings;
        private byte[][] parSets;
        private int activeSet;
        private int eventCount, newestEvent;
        private bool tripped, downloadMode, erasePending;
        private TimeSpan clockOffset = TimeSpan.Zero;
        private DateTime uptimeStart = DateTime.Now;
        private double maxTemperature = double.MinValue;
        private DateTime maxTemperatureStamp;

        /// <summary>Throws FormatException if the descriptor is not a usable device.xml.</summary>
        public Device(uint gatewayId, byte[] descriptor, SeedTexts seeds, int parsets, bool hmiLocked)
        {
            GatewayId = gatewayId;
            this.seeds = seeds;
            this.parsets = parsets;
            this.hmiLocked = hmiLocked;
            parSets = new byte[parsets][];
            AddMemory(InternalFlash, 0x400000, 0x10000, true);
            AddMemory(ExternalFlash, 0x1000000, 0x10000, true);
            AddMemory(0xFF00, 0x7FFFFFFF, 0x100, false);
            AddMemory(0xFEAC, 512, 128, false);
            AddMemory(PsAdEeprom, 8192, 128, false);
            AddMemory(0xFEA2, 8192, 128, false);
            AddMemory(0xFEA6, 8192, 128, false);

            // File system: one record, device.xml at 0x1B0400; the other records stay FF.
            var record = Enumerable.Repeat((byte)0xFF, 64).ToArray();
            Put32(record, 0, RecordValid);
            Put32(record, 4, FsFirstFile);
            Put32(record, 8, (uint)descriptor.Length);
            Put32(record, 12, (uint)descriptor.Sum(b => (long)b));
            record[16] = (byte)InternalFlash;
            record[17] = 0;
            byte[] name = Encoding.ASCII.GetBytes("device.xml\0");
            Array.Copy(name, 0, record, 24, name.Length);
            memories[InternalFlash].Write(FsBase, record);
            memories[InternalFlash].Write(FsFirstFile, descriptor);

            memories[PsAdEeprom].Write(0, DefaultCorrections());

            XmlDocument id = Load(seeds.DeviceId);
            serialNumber = Text(id, "serialNumber") + gatewayId;
            storedSettings = BuildSettings(Text(id, "stationName"), Text(id, "bayName"), Text(id, "deviceName") + gatewayId);
            appliedSettings = (byte[])storedSettings.Clone();

            string error = LoadConfig();
            if (error != null)
                throw new FormatException(error);
            Log("Device started");
        }

        private void AddMemory(ushort id, long size, int page, bool flash)
        {
            memories[id] = new SparseMemory(id, size, page, flash);
        }

        private DateTime Clock { get { return DateTime.Now + clockOffset; } }

        private uint Uptime { get { return (uint)(DateTime.Now - uptimeStart).TotalSeconds; } }

        private void Log(string text)
        {
            log.Add(Clock.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv) + " " + text);
            if (log.Count > 1000)
                log.RemoveAt(0);
        }

        // ---------------------------------------------------------------- configuration

        /// <summary>Reloads the config from the device.xml of the file system; returns an error text or null.</summary>
        private string LoadConfig()
        {
            DeviceConfig loaded;
            try
            {
                loaded = DeviceConfig.Parse(ReadDeviceXml());
            }
            catch (FormatException e)
            {
                return e.Message;
            }
            if (config == null || !config.Header.SequenceEqual(loaded.Header) || config.Lines.Count != loaded.Lines.Count)
            {
                parSets = new byte[parsets][];
                activeSet = 0;
            }
            config = loaded;
            return null;
        }

        private byte[] ReadDeviceXml()
        {
            SparseMemory flash = memories[InternalFlash];
            byte[] table = flash.Read(FsBase, TableLength);
            for (int r = 0; r < TableLength; r += 64)
            {
                if (BitConverter.ToUInt32(table, r) != RecordValid)
                    continue;
                int end = Array.IndexOf(table, (byte)0, r + 24, 40);
                string name = Encoding.ASCII.GetString(table, r + 24, (end < 0 ? r + 64 : end) - r - 24);
                if (name != "device.xml")
                    continue;
                int start = BitConverter.ToInt32(table, r + 4), length = BitConverter.ToInt32(table, r + 8);
                if (!flash.Inside(start, length))
                    throw new FormatException("The device.xml record points outside the internal flash");
                return flash.Read(start, length);
            }
            throw new FormatException("No device.xml in the file system at 0x1B0000");
        }

        // ---------------------------------------------------------------- settings and corrections

        private static byte[] BuildSettings(string station, string bay, string device)
        {
            // protocol, baud index, link, common address, language, rough/fine time source, PPS, PPM,
            // active edge, out-of-sync warning, daylight saving, backlight timeout, dim mode
            uint[] values = { 1, 3, 1, 1, 0, 0, 0, 200, 200, 0, 0, 0, 300, 1 };
            var b = new byte[256];
            Put32(b, 4, 1);
            for (int i = 0; i < values.Length; i++)
                Put32(b, 8 + 4 * i, values[i]);
            string[] names = { station, bay, device };
            for (int i = 0; i < 3; i++)
            {
                byte[] n = Encoding.UTF8.GetBytes(names[i]);
                Array.Copy(n, 0, b, 64 + 64 * i, Math.Min(64, n.Length));
            }
            Put32(b, 0, SettingsChecksum(b));
            return b;
        }

        private static uint SettingsChecksum(byte[] b)
        {
            uint sum = 0;
            for (int i = 4; i < b.Length; i++)
                sum += b[i];
            return unchecked(0u - sum);
        }

        private string SettingsName(int slot)
        {
            return Encoding.UTF8.GetString(appliedSettings, 64 + 64 * slot, 64).TrimEnd('\0');
        }

        /// <summary>8 channels of 132 bytes: 4 CT, 3 VT, 1 CTRL; ranges 1, 5, 10, 100 with ampCorr 1.</summary>
        private static byte[] DefaultCorrections()
        {
            byte[] types = { 1, 1, 1, 1, 2, 2, 2, 4 };
            float[] nominal = { 1f, 5f, 10f, 100f };
            var data = new byte[1056];
            for (int ch = 0; ch < 8; ch++)
            {
                int c = ch * 132;
                data[c] = 0x0F;   // hwMask
                data[c + 2] = types[ch];
                data[c + 3] = 1;  // range
                for (int r = 0; r < 4; r++)
                {
                    Array.Copy(BitConverter.GetBytes(1f), 0, data, c + 4 + 32 * r, 4);
                    Array.Copy(BitConverter.GetBytes(nominal[r]), 0, data, c + 4 + 32 * r + 8, 4);
                }
            }
            return data;
        }

        // ---------------------------------------------------------------- simulation

        private float Current(DateTime now)
        {
            return (float)(8 + 4 * Math.Sin(2 * Math.PI * (now - simStart).TotalSeconds / 60));
        }

        /// <summary>First int line of the active set, else its config default; no int line: no trip.</summary>
        private double Threshold()
        {
            int k = config.Lines.FindIndex(l => l.Type == "int");
            if (k < 0)
                return double.MaxValue;
            byte[] file = parSets[activeSet];
            return file != null ? BitConverter.ToInt32(file, 128 + 4 * k) : (int)config.Lines[k].Default;
        }

        /// <summary>Called every second by the stand-in and before each request.</summary>
        public void Step()
        {
            lock (sync)
            {
                double current = Current(DateTime.Now), threshold = Threshold();
                if (!tripped && current > threshold)
                {
                    tripped = true;
                    AddEvent(1);
                    counters[0]++;
                    Log(string.Format(Inv, "Trip: I = {0:0.00} A > {1} A", current, threshold));
                }
                else if (tripped && !(current > threshold))
                {
                    tripped = false;
                    AddEvent(0);
                    Log(string.Format(Inv, "Trip reset: I = {0:0.00} A", current));
                }
            }
        }

        private void AddEvent(uint value)
        {
            SparseMemory ext = memories[ExternalFlash];
            if (eventCount == MaxEvents)
            {
                ext.Write(EventsBase, ext.Read(EventsBase + 16, (MaxEvents - 1) * 16));
                eventCount--;
            }
            DateTime t = Clock;
            var rec = new byte[16];
            Put32(rec, 0, value);  // channel 0 and quality 0 stay zero
            rec[8] = (byte)(t.Year - 2000);
            rec[9] = (byte)t.Month;
            rec[10] = (byte)t.Day;
            rec[11] = (byte)t.Hour;
            rec[12] = (byte)t.Minute;
            rec[13] = (byte)t.Second;
            rec[14] = (byte)t.Millisecond;
            rec[15] = (byte)(t.Millisecond >> 8);
            ext.Write(EventsBase + eventCount * 16, rec);
            eventCount++;
            newestEvent = (int)(t - UnixEpoch).TotalSeconds;
        }

        private void TouchPerformance(uint requests)
        {
            // Per counter: last, maximum and accumulated ticks.
            for (int c = 0; c < 18; c++)
            {
                uint v = (uint)(500 * (c + 1) + requests % 50);
                perf[3 * c] = v;
                perf[3 * c + 1] = Math.Max(perf[3 * c + 1], v);
                perf[3 * c + 2] = unchecked(perf[3 * c + 2] + v);
            }
        }

        // ---------------------------------------------------------------- requests

        private sealed class Refusal : Exception
        {
            public Refusal(string text) : base(text) { }
        }

        private static void Need(bool condition, string text)
        {
            if (!condition)
                throw new Refusal(text);
        }

        private static byte[] Answer(byte sf, byte code, byte[] data)
        {
            var a = new byte[3 + (data == null ? 0 : data.Length)];
            a[0] = 0xEF;
            a[1] = sf;
            a[2] = code;
            if (data != null)
                Array.Copy(data, 0, a, 3, data.Length);
            return a;
        }

        private static byte[] Error(byte sf, byte code, string text)
        {
            return Answer(sf, code, text == null ? null : Encoding.UTF8.GetBytes(text));
        }

        /// <summary>Answers one private ASDU (EE sf payload) with EF sf code data.</summary>
        public byte[] Handle(byte[] asdu)
        {
            if (asdu.Length < 2 || asdu[0] != 0xEE)
                return Error(asdu.Length > 1 ? asdu[1] : (byte)0, 1, "Malformed request: expected EE <subfunction>");
            byte sf = asdu[1];
            byte[] p = asdu.Skip(2).ToArray();
            Step();
            lock (sync)
            {
                TouchPerformance(++requestCount);
                try
                {
                    return Dispatch(sf, p);
                }
                catch (Refusal r)
                {
                    return Error(sf, 1, r.Message);
                }
            }
        }

        private static byte[] Ok(byte sf, byte[] data)
        {
            return Answer(sf, 0, data);
        }

        private SparseMemory Memory(byte[] p, int offset)
        {
            ushort id = BitConverter.ToUInt16(p, offset);
            SparseMemory m;
            Need(memories.TryGetValue(id, out m), string.Format("Unknown memory id 0x{0:X4}", id));
            return m;
        }

        private static void NeedInside(SparseMemory m, long address, long count)
        {
            Need(m.Inside(address, count), string.Format("Range 0x{0:X} + {1} is outside memory 0x{2:X4} (size 0x{3:X})", address, count, m.Id, m.Size));
        }

        private static void NeedLength(byte[] p, int length, byte sf)
        {
            Need(p.Length >= length, string.Format("Sub-function 0x{0:X2} needs {1} payload bytes, got {2}", sf, length, p.Length));
        }

        private byte[] Dispatch(byte sf, byte[] p)
        {
            switch (sf)
            {
                case 0x03: // LOG_REQUEST
                {
                    string text = string.Join("\0", log);
                    log.Clear();
                    return Ok(sf, Encoding.UTF8.GetBytes(text));
                }
                case 0x04: // RESTART_DEVICE
                {
                    appliedSettings = (byte[])storedSettings.Clone();
                    string error = LoadConfig();
                    uptimeStart = DateTime.Now;
                    downloadMode = false;
                    counters[1]++;
                    Log("Device restarted");
                    if (error != null)
                        Log("Configuration not loaded: " + error);
                    return Ok(sf, null);
                }
                case 0x05: // MEMORY_READ
                {
                    NeedLength(p, 8, sf);
                    int address = BitConverter.ToInt32(p, 0), count = BitConverter.ToInt16(p, 4);
                    SparseMemory m = Memory(p, 6);
                    Need(count >= 1 && count <= 2048, "Byte count must be 1..2048, was " + count);
                    NeedInside(m, address, count);
                    return Ok(sf, p.Take(8).Concat(m.Read(address, count)).ToArray());
                }
                case 0x06: // MEMORY_WRITE
                {
                    NeedLength(p, 8, sf);
                    int address = BitConverter.ToInt32(p, 0), length = BitConverter.ToInt16(p, 4);
                    SparseMemory m = Memory(p, 6);
                    Need(length == p.Length - 8, string.Format("Length {0} does not match the {1} data bytes", length, p.Length - 8));
                    NeedInside(m, address, length);
                    m.Write(address, p, 8, length);
                    return Ok(sf, null);
                }
                case 0x07: // MEMORY_STATUS_READ
                {
                    NeedLength(p, 2, sf);
                    Memory(p, 0);
                    byte status = erasePending ? (byte)1 : (byte)0;
                    erasePending = false;
                    return Ok(sf, new[] { p[0], p[1], status });
                }
                case 0x08: // MEMORY_STATUS_WRITE
                    return Ok(sf, null);
                case 0x09: // MEMORY_SECTOR_CLEAR
                {
                    NeedLength(p, 6, sf);
                    int address = BitConverter.ToInt32(p, 0);
                    SparseMemory m = Memory(p, 4);
                    Need(m.IsFlash, string.Format("Memory 0x{0:X4} is not a flash", m.Id));
                    NeedInside(m, address, 1);
                    m.Erase(address - address % m.Page, m.Page);
                    erasePending = true;
                    return Ok(sf, null);
                }
                case 0x0B: // MEMORY_CHECKSUM
                {
                    NeedLength(p, 8, sf);
                    int address = BitConverter.ToInt32(p, 0), length = BitConverter.ToInt16(p, 4);
                    SparseMemory m = Memory(p, 6);
                    Need(length >= 0 && length <= 16384, "Length must be 0..16384, was " + length);
                    NeedInside(m, address, length);
                    uint sum = 0;
                    foreach (byte b in m.Read(address, length))
                        sum += b;
                    return Ok(sf, BitConverter.GetBytes(sum));
                }
                case 0x0D: // TIME_SET
                {
                    NeedLength(p, 10, sf);
                    DateTime t;
                    try
                    {
                        t = new DateTime(p[8] + 2000, p[7], p[5], p[4], p[3], p[2], p[1] * 256 + p[0]);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        throw new Refusal("Invalid date");
                    }
                    clockOffset = t - DateTime.Now;
                    Log("Time set to " + t.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv));
                    return Ok(sf, null);
                }
                case 0x0E: // PARAMETERS_READ
                    NeedLength(p, 1, sf);
                    NeedSet(p[0]);
                    return Ok(sf, parSets[p[0]] ?? config.DefaultFile());
                case 0x0F: // PARAMETERS_WRITE
                {
                    if (hmiLocked)
                        return Answer(sf, 2, null);
                    NeedLength(p, 1, sf);
                    NeedSet(p[0]);
                    int n = p.Length - 1;
                    Need(n >= 6 && BitConverter.ToInt32(p, 1) == n, "The length prefix does not match the " + n + " bytes of the parameter file");
                    Need(n == config.FileLength, string.Format("The loaded configuration needs a parameter file of {0} bytes, got {1}", config.FileLength, n));
                    byte[] file = p.Skip(1).ToArray();
                    Need(DeviceConfig.Xor(file, n - 2) == (file[n - 2] << 8 | file[n - 1]), "Parameter file checksum error");
                    Need(file.Skip(4).Take(124).SequenceEqual(config.Header), "The parameter file header does not match the loaded configuration " + config.Name);
                    parSets[p[0]] = file;
                    Log("Parameter set " + p[0] + " written");
                    return Ok(sf, null);
                }
                case 0x10: // SETTINGS_READ
                    return Ok(sf, storedSettings);
                case 0x11: // SETTINGS_WRITE
                    Need(p.Length == 256, "The settings block must be 256 bytes, got " + p.Length);
                    Need(BitConverter.ToUInt32(p, 0) == SettingsChecksum(p), "Settings checksum error");
                    Need(BitConverter.ToUInt32(p, 4) == 1, "Unsupported settings version " + BitConverter.ToUInt32(p, 4));
                    storedSettings = p;
                    Log("Settings stored, applied at restart");
                    return Ok(sf, null);
                case 0x12: // EVENTS_READ: one block, eventId 0
                {
                    var d = new List<byte> { 1, 0, 0, 0, 0, 0 };
                    d.AddRange(BitConverter.GetBytes((ushort)eventCount));
                    d.AddRange(BitConverter.GetBytes(eventCount == 0 ? 0 : newestEvent));
                    return Ok(sf, d.ToArray());
                }
                case 0x13: // EVENTS_CLEAR
                    memories[ExternalFlash].Erase(EventsBase, EventsArea);
                    eventCount = 0;
                    newestEvent = 0;
                    Log("Events cleared");
                    return Ok(sf, null);
                case 0x14: // ONLINE_REQUEST
                    Need(p.Length == 2, "ONLINE_REQUEST needs 2 payload bytes, got " + p.Length);
                    return Ok(sf, Online());
                case 0x15: // DOWNLOAD_MODE
                    downloadMode = true;
                    Log("Download mode");
                    return Ok(sf, null);
                case 0x16: // CORRECTIONS_GET
                    return Ok(sf, memories[PsAdEeprom].Read(0, 1056));
                case 0x18: // PERFORMANCE_GET_SET
                    NeedLength(p, 1, sf);
                    Need(p[0] == 1 || p[0] == 2, "Performance sub-code must be 1 or 2, was " + p[0]);
                    if (p[0] == 2)
                    {
                        Array.Clear(perf, 0, perf.Length);
                        return Ok(sf, null);
                    }
                    return Ok(sf, Performance());
                case 0x19: // PERFORMANCE_DATA_RESET
                    Array.Clear(perf, 0, perf.Length);
                    return Ok(sf, null);
                case 0x1A: // AFTER_CONFIG_CLEANUP
                {
                    string error = LoadConfig();
                    Need(error == null, error);
                    Log("Configuration accepted: " + config.Name);
                    return Ok(sf, null);
                }
                case 0x1B: // COUNTER_RESET
                    NeedLength(p, 1, sf);
                    Need(p[0] < counters.Length, "Counter index " + p[0] + " out of range");
                    counters[p[0]] = 0;
                    Log("Counter " + p[0] + " reset");
                    return Ok(sf, null);
                case 0x1C: // VFS_READ
                {
                    int nul = Array.IndexOf(p, (byte)0);
                    Need(nul >= 0, "The VFS command must end with a NUL byte");
                    byte[] file = ReadVfs(Encoding.UTF8.GetString(p, 0, nul));
                    return file != null ? Ok(sf, file) : Answer(sf, 1, null);
                }
                case 0x1D: // VFS_WRITE
                {
                    int nul = Array.IndexOf(p, (byte)0);
                    Need(nul >= 0, "The VFS path must end with a NUL byte");
                    string path = Encoding.UTF8.GetString(p, 0, nul);
                    Need(path.Contains("://") && !path.StartsWith("device://"), "Cannot write VFS path " + path);
                    if (!vfsFiles.ContainsKey(path))
                        vfsOrder.Add(path);
                    vfsFiles[path] = p.Skip(nul + 1).ToArray();
                    return Ok(sf, null);
                }
                case 0x1E: // PARAMETERSET_ACTIVATE
                    NeedLength(p, 1, sf);
                    NeedSet(p[0]);
                    activeSet = p[0];
                    Log("Parameter set " + p[0] + " activated");
                    return Ok(sf, null);
                case 0x1F: // PARAMETERSET_INFO
                    return Ok(sf, new[] { (byte)parsets, (byte)activeSet });
                default:
                    return Error(sf, 3, string.Format("Unimplemented subfunction 0x{0:X2}", sf));
            }
        }

        private void NeedSet(byte index)
        {
            Need(index < parsets, string.Format("Parameter set index {0} out of range (0..{1})", index, parsets - 1));
        }

        private byte[] Performance()
        {
            var d = new byte[228];
            d[1] = 1;
            Put32(d, 4, 100000000);
            Put32(d, 8, unchecked((uint)(long)((DateTime.Now - uptimeStart).TotalSeconds * 1e8)));
            for (int i = 0; i < perf.Length; i++)
                Put32(d, 12 + 4 * i, perf[i]);
            return d;
        }

        /// <summary>Uptime, then one chunk per online typeID (ascending), joined by CD AB.</summary>
        private byte[] Online()
        {
            var d = new List<byte>(BitConverter.GetBytes(Uptime));
            float current = Current(DateTime.Now);
            bool first = true;
            foreach (KeyValuePair<int, int> kv in config.Online)
            {
                int type = kv.Key, count = kv.Value + 1;
                var chunk = new List<byte>(BitConverter.GetBytes((ushort)type));
                chunk.AddRange(new byte[2]);
                for (int i = 0; i < count; i++)
                {
                    switch (type)
                    {
                        case 305:
                            chunk.AddRange(FloatWithoutMarker(current + i, chunk[chunk.Count - 1]));
                            break;
                        case 8:
                            chunk.AddRange(BitConverter.GetBytes(i < counters.Length ? counters[i] : 0u));
                            break;
                        case 3004:
                            chunk.AddRange(BitConverter.GetBytes(i == 0 ? eventCount : 0));
                            break;
                        case 3003:
                            chunk.Add(i == 0 ? (byte)activeSet : (byte)0);
                            break;
                        case 1:
                        case 213:
                        case 3002:
                        case 3005:
                            chunk.Add(i == 0 && tripped ? (byte)1 : (byte)0);
                            break;
                        default:
                            chunk = null; // a type the program cannot decode is left out
                            break;
                    }
                    if (chunk == null)
                        break;
                }
                if (chunk == null)
                    continue;
                ushort length = (ushort)(chunk.Count - 4);
                chunk[2] = (byte)length;
                chunk[3] = (byte)(length >> 8);
                if (!first)
                {
                    d.Add(0xCD);
                    d.Add(0xAB);
                }
                d.AddRange(chunk);
                first = false;
            }
            return d.ToArray();
        }

        /// <summary>The float's bytes, nudged in the low bits until no CD AB occurs (with the byte before).</summary>
        private static byte[] FloatWithoutMarker(float value, byte previous)
        {
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(value), 0);
            while (true)
            {
                byte[] b = BitConverter.GetBytes(bits);
                if (!(previous == 0xCD && b[0] == 0xAB) && !HasMarker(b))
                    return b;
                bits++;
            }
        }

        private static bool HasMarker(byte[] b)
        {
            for (int i = 0; i + 1 < b.Length; i++)
                if (b[i] == 0xCD && b[i + 1] == 0xAB)
                    return true;
            return false;
        }

        // ---------------------------------------------------------------- VFS texts

        private byte[] ReadVfs(string command)
        {
            switch (command)
            {
                case "*":
                    var routers = new List<string> { "device" };
                    foreach (string path in vfsOrder)
                    {
                        string router = path.Substring(0, path.IndexOf("://", StringComparison.Ordinal));
                        if (!routers.Contains(router))
                            routers.Add(router);
                    }
                    return Encoding.UTF8.GetBytes(string.Join("\n", routers));
                case "device://deviceId":
                    return Encoding.UTF8.GetBytes(DeviceIdText());
                case "device://nameplate":
                {
                    XmlDocument doc = Load(seeds.Nameplate);
                    Set(doc, "config", config.Name);
                    Set(doc, "serialNumber", serialNumber);
                    return Encoding.UTF8.GetBytes(doc.OuterXml);
                }
                case "device://modules":
                    return Encoding.UTF8.GetBytes(Load(seeds.Modules).OuterXml);
                case "device://status":
                    return Encoding.UTF8.GetBytes(StatusText());
            }
            byte[] file;
            return vfsFiles.TryGetValue(command, out file) ? file : null;
        }

        /// <summary>The deviceId text (no XML declaration), also embedded in DEVICE_LIST.</summary>
        public string DeviceIdText()
        {
            lock (sync)
            {
                XmlDocument doc = Load(seeds.DeviceId);
                Set(doc, "systemVersion", config.SystemVersion);
                Set(doc, "stationName", SettingsName(0));
                Set(doc, "bayName", SettingsName(1));
                Set(doc, "deviceName", SettingsName(2));
                Set(doc, "configName", config.Name);
                Set(doc, "configVersion", config.Version);
                Set(doc, "configDate", config.Date);
                Set(doc, "serialNumber", serialNumber);
                return doc.OuterXml;
            }
        }

        private string StatusText()
        {
            XmlDocument doc = Load(seeds.Status);
            DateTime clock = Clock;
            double temperature = 35 + 5 * Math.Sin((DateTime.Now - simStart).TotalSeconds / 600);
            if (temperature >= maxTemperature)
            {
                maxTemperature = temperature;
                maxTemperatureStamp = clock;
            }
            Set(doc, "status/value", downloadMode ? "Warning" : "OK");
            Set(doc, "status/warning", downloadMode ? "Download mode" : "");
            Set(doc, "faultRelay/value", downloadMode ? "Alarm" : "No Alarm");
            Set(doc, "faultRelay/reason", downloadMode ? "Download mode" : "");
            Set(doc, "uptime", Uptime.ToString(Inv));
            Set(doc, "time", clock.ToString("yyyy-MM-dd HH:mm:ss", Inv));
            Set(doc, "temperatures/current", temperature.ToString("0.0", Inv));
            Set(doc, "temperatures/maximum/value", maxTemperature.ToString("0.0", Inv));
            Set(doc, "temperatures/maximum/stamp", maxTemperatureStamp.ToString("yyyy-MM-dd HH:mm:ss", Inv));
            return doc.OuterXml;
        }

        private static XmlDocument Load(string text)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(text);
            foreach (XmlNode comment in doc.SelectNodes("//comment()"))
                comment.ParentNode.RemoveChild(comment);
            return doc;
        }

        /// <summary>The element at a path of local names below the root (namespaces ignored).</summary>
        private static XmlElement Find(XmlDocument doc, string path)
        {
            XmlElement node = doc.DocumentElement;
            foreach (string part in path.Split('/'))
            {
                node = node == null ? null : node.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == part);
            }
            if (node == null)
                throw new InvalidOperationException("Seed text has no element " + path);
            return node;
        }

        private static void Set(XmlDocument doc, string path, string value)
        {
            Find(doc, path).InnerText = value;
        }

        private static string Text(XmlDocument doc, string path)
        {
            return Find(doc, path).InnerText;
        }

        private static void Put32(byte[] b, int offset, uint value)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, b, offset, 4);
        }
    }
}
