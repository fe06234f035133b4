// Stand-in for the EuroGateway and S16 relay hardware (DEVICE.md section 5), not part of the tool.
// Plays a EuroGateway on 127.0.0.1: TCP 2418 (DEVICE_LIST, select, ASDU) and UDP discovery on 2407.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStandIn
{
    public sealed class StandIn : IDisposable
    {
        public const int TcpPort = 2418;
        public const int UdpPort = 2407;
        private const string UdpAnswer = "DCSID02,02,StandIn,-,-,-,-,-,-,-,-,-,-,-,-,-,127.0.0.1,255.0.0.0";

        private readonly List<Device> devices = new List<Device>();
        private readonly List<Socket> clients = new List<Socket>();
        private readonly int timeoutMs;
        private readonly bool noUdp;
        private TcpListener listener;
        private UdpClient udp;
        private Timer timer;
        private volatile bool running;

        /// <summary>
        /// Builds the devices (gatewayId 1..devices), each with device.xml from descriptorPath
        /// (null: Data/device.xml beside this assembly) in its file system.
        /// </summary>
        public StandIn(int devices = 2, string descriptorPath = null, int timeoutMs = 1000, int parsets = 2, bool hmiLocked = false, bool noUdp = false)
        {
            if (devices < 1 || devices > 65535)
                throw new ArgumentOutOfRangeException("devices", "1..65535 devices");
            if (timeoutMs < 1)
                throw new ArgumentOutOfRangeException("timeoutMs", "the timeout must not be 0");
            if (parsets < 1 || parsets > 255)
                throw new ArgumentOutOfRangeException("parsets", "1..255 parameter sets");
            this.timeoutMs = timeoutMs;
            this.noUdp = noUdp;
            string data = DataDirectory();
            byte[] descriptor = File.ReadAllBytes(descriptorPath ?? Path.Combine(data, "device.xml"));
            var seeds = new SeedTexts
            {
                DeviceId = File.ReadAllText(Path.Combine(data, "deviceId.xml"), Encoding.UTF8),
                Nameplate = File.ReadAllText(Path.Combine(data, "nameplate.xml"), Encoding.UTF8),
                Modules = File.ReadAllText(Path.Combine(data, "modules.xml"), Encoding.UTF8),
                Status = File.ReadAllText(Path.Combine(data, "deviceStatus.xml"), Encoding.UTF8)
            };
            for (int i = 1; i <= devices; i++)
                this.devices.Add(new Device((uint)i, descriptor, seeds, parsets, hmiLocked));
        }

        /// <summary>The Data folder shipped beside the assembly (or the application base).</summary>
        public static string DataDirectory()
        {
            var candidates = new[]
            {
                Path.GetDirectoryName(typeof(StandIn).Assembly.Location),
                new Uri(typeof(StandIn).Assembly.CodeBase).LocalPath,
                AppDomain.CurrentDomain.BaseDirectory
            };
            foreach (string c in candidates)
            {
                string dir = Path.Combine(Directory.Exists(c) ? c : Path.GetDirectoryName(c) ?? "", "Data");
                if (File.Exists(Path.Combine(dir, "deviceId.xml")))
                    return dir;
            }
            throw new FileNotFoundException("The stand-in's Data folder was not found beside " + candidates[0]);
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, TcpPort);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            running = true;
            new Thread(AcceptLoop) { IsBackground = true, Name = "StandIn TCP" }.Start();
            if (!noUdp)
                StartUdp();
            timer = new Timer(_ => devices.ForEach(d => d.Step()), null, 1000, 1000);
        }

        /// <summary>Closes the listener, every client connection and the UDP socket.</summary>
        public void Stop()
        {
            running = false;
            if (timer != null)
                timer.Dispose();
            if (listener != null)
                listener.Stop();
            lock (clients)
            {
                foreach (Socket s in clients)
                    s.Close();
                clients.Clear();
            }
            if (udp != null)
                udp.Close();
            timer = null;
            listener = null;
            udp = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptLoop()
        {
            TcpListener l = listener;
            while (running)
            {
                Socket s;
                try
                {
                    s = l.AcceptSocket();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                s.NoDelay = true;
                lock (clients)
                {
                    if (!running)
                    {
                        s.Close();
                        return;
                    }
                    clients.Add(s);
                }
                new Thread(() => Serve(s)) { IsBackground = true, Name = "StandIn client" }.Start();
            }
        }

        /// <summary>01 00, count, then the list XML; every deviceId without a declaration.</summary>
        private byte[] DeviceList()
        {
            var xml = new StringBuilder("<EuroGateway>");
            foreach (Device d in devices)
            {
                xml.Append("<S16><gatewayId>").Append(d.GatewayId.ToString(CultureInfo.InvariantCulture))
                   .Append("</gatewayId><timeout>").Append(timeoutMs.ToString(CultureInfo.InvariantCulture))
                   .Append("</timeout>").Append(d.DeviceIdText()).Append("</S16>");
            }
            xml.Append("</EuroGateway>");
            var frame = new List<byte> { 1, 0, (byte)devices.Count, (byte)(devices.Count >> 8) };
            frame.AddRange(Encoding.UTF8.GetBytes(xml.ToString()));
            return frame.ToArray();
        }

        private void Serve(Socket s)
        {
            var buffer = new List<byte>();
            var chunk = new byte[65536];
            Device selected = null;
            try
            {
                s.Send(DeviceList());
                while (true)
                {
                    int n = s.Receive(chunk);
                    if (n == 0)
                        return;
                    buffer.AddRange(new ArraySegment<byte>(chunk, 0, n));
                    while (buffer.Count >= 2)
                    {
                        int code = buffer[0] | buffer[1] << 8;
                        if (code == 2)
                        {
                            if (buffer.Count < 6)
                                break;
                            uint id = BitConverter.ToUInt32(buffer.GetRange(2, 4).ToArray(), 0);
                            buffer.RemoveRange(0, 6);
                            Device d = devices.FirstOrDefault(x => x.GatewayId == id);
                            if (d != null)
                                selected = d;
                            s.Send(new byte[] { (byte)(d != null ? 3 : 4), 0 });
                        }
                        else if (code == 8)
                        {
                            if (buffer.Count < 4)
                                break;
                            int length = buffer[2] | buffer[3] << 8;
                            if (buffer.Count < 4 + length)
                                break;
                            byte[] asdu = buffer.GetRange(4, length).ToArray();
                            buffer.RemoveRange(0, 4 + length);
                            if (selected == null)
                            {
                                s.Send(new byte[] { 6, 0 });
                                continue;
                            }
                            byte[] answer = selected.Handle(asdu);
                            var frame = new byte[4 + answer.Length];
                            frame[0] = 8;
                            frame[2] = (byte)answer.Length;
                            frame[3] = (byte)(answer.Length >> 8);
                            Array.Copy(answer, 0, frame, 4, answer.Length);
                            s.Send(frame);
                        }
                        else
                        {
                            buffer.Clear();
                            s.Send(new byte[] { 6, 0 });
                        }
                    }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                    clients.Remove(s);
                s.Close();
            }
        }

        private void StartUdp()
        {
            var u = new UdpClient();
            try
            {
                u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                u.EnableBroadcast = true;
                u.Client.Bind(new IPEndPoint(IPAddress.Broadcast, UdpPort));
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine("Warning: UDP discovery is off, cannot bind 255.255.255.255:{0}: {1}", UdpPort, e.Message);
                u.Close();
                return;
            }
            udp = u;
            new Thread(() => UdpLoop(u)) { IsBackground = true, Name = "StandIn UDP" }.Start();
        }

        private void UdpLoop(UdpClient u)
        {
            byte[] answer = Encoding.UTF8.GetBytes(UdpAnswer);
            while (running)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] message = u.Receive(ref from);
                    if (Encoding.UTF8.GetString(message) == "DCSID01")
                        u.Send(answer, answer.Length, from);
                }
                catch (SocketException)
                {
                    if (!running)
                        return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        public static int Main(string[] args)
        {
            int devices = 2, timeout = 1000, parsets = 2;
            string descriptor = null;
            bool hmiLocked = false, noUdp = false;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--devices": devices = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--descriptor": descriptor = args[++i]; break;
                        case "--timeout": timeout = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--parsets": parsets = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--hmi-locked": hmiLocked = true; break;
                        case "--no-udp": noUdp = true; break;
                        default: throw new FormatException("Unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("Usage: DeviceStandIn [--devices N] [--descriptor PATH] [--timeout MS] [--parsets N] [--hmi-locked] [--no-udp]");
                return 2;
            }

            StandIn standIn;
            try
            {
                standIn = new StandIn(devices, descriptor, timeout, parsets, hmiLocked, noUdp);
                standIn.Start();
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is ArgumentException || e is SocketException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("DeviceStandIn cannot start: " + e.Message);
                return 1;
            }

            Console.WriteLine("DeviceStandIn listening on 127.0.0.1:{0} with {1} device(s){2}; Ctrl+C or closing stdin stops it",
                TcpPort, devices, noUdp ? "" : ", discovery on UDP " + UdpPort);
            var done = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                done.Set();
            }) { IsBackground = true }.Start();
            done.WaitOne();
            standIn.Stop();
            return 0;
        }
    }
}
