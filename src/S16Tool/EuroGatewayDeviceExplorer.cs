using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using EuroGateway;

namespace S16Tool
{
    /// <summary>
    /// Discovers the EuroGateways and turns them and their s16 ports into EuroGatewayDevices
    /// </summary>
    public class EuroGatewayDeviceExplorer : DeviceExplorer
    {
        /// <summary>
        /// Time the discovery waits for gateway answers after the broadcast; a gateway that answers
        /// later than this is not listed.
        /// </summary>
        private const int UDP_TIMEOUT = 50;  //ms
        private const int UDP_PORT = 2407;
        /// <summary>
        /// Broadcast request text. The socket also hears its own broadcast, so UdpReceived must
        /// drop a message equal to this text.
        /// </summary>
        private const string DISCOVER_MESSAGE = "DCSID01";
        private const string DISCOVER_MESSAGE_RESPONSE = "DCSID02";

        private const int DEFAULT_TCP_TIMEOUT = 500; //ms

        private readonly DescriptorFactory itsDescriptorFactory;

        internal class EuroGateway
        {
            private readonly string itsName;
            private readonly IPAddress itsAddress;

            public EuroGateway(string name, IPAddress address)
            {
                itsName = name;
                itsAddress = address;
            }

            public EuroGateway(IPAddress address)
                : this(address.ToString(), address)
            { }

            public string Name => itsName;

            public IPAddress IpAddress => itsAddress;
        }

        /// <summary>
        /// Filled by the UDP receive callbacks, which run on thread pool threads, several at once,
        /// while PerformUdpDiscover sleeps and, for a late answer, after it; so it is used only
        /// under its own lock. It is cleared at the start of every discovery.
        /// </summary>
        private readonly List<EuroGateway> discoveredEuroGateways = new List<EuroGateway>();
        /// <summary>
        /// Holds the port of the gateway queried last. Every EuroGatewayDevice built in
        /// ProcessDescriptor keeps a reference to this port, so it must not be closed after a
        /// successful query.
        /// </summary>
        private TcpPort currentPort;
        /// <summary>
        /// Local IP address
        /// </summary>
        IPAddress itsLocalIp = IPAddress.Any;
        /// <summary>
        /// Remote IP address
        /// </summary>
        IPAddress itsRemoteIp = IPAddress.Any;
        /// <summary>
        /// TCP read timeout
        /// </summary>
        int itsTcpTimeout = DEFAULT_TCP_TIMEOUT;

        /// <summary>
        /// UDP and TCP communication is performed to find the required EGWs and to serach for their s16 devices
        /// </summary>
        /// <returns>Found s16 devices</returns>
        public List<Device> Discover()
        {
            GetRequiredEuroGateways();
            return GetConnectedDevicesFromEuroGateways();
        }

        /// <summary>
        /// Sets the local IP address
        /// </summary>
        public IPAddress LocalIp { set => itsLocalIp = value; }

        /// <summary>
        /// Sets the remote IP address
        /// </summary>
        public IPAddress RemoteIp { set => itsRemoteIp = value; }

        /// <summary>
        /// Sets the TCP read timeout
        /// </summary>
        public int TcpTimeout { set => itsTcpTimeout = value; }

        /// <summary>
        /// Sets the requested ID
        /// </summary>
        public uint RequestedId { set => itsRequestedId = value; }

        /// <summary>
        /// Zero means no preference. ReOrderListByRequestedId resets it to zero after one use, so
        /// it affects only the next Discover call.
        /// </summary>
        private uint itsRequestedId;

        public EuroGatewayDeviceExplorer(DescriptorFactory factory)
        {
            itsDescriptorFactory = factory;
        }

        /// <summary>
        /// Performs udp discovery to find local EGW(s).  If the target IP address is set, it does not do udp discovery, only 
        /// creates an EGW whit that address
        /// </summary>
        private void GetRequiredEuroGateways()
        {
            // Clearing here keeps gateways from an earlier Discover call from being queried again.
            discoveredEuroGateways.Clear();
            //Skipping UDP discovery if the remote IP address is set.  We know the IP address of EuroGateway.  In this case we are
            //Only creating an EuroGateway which represents that specific device
            if (itsRemoteIp.Equals(IPAddress.Any) == false)
            {
                discoveredEuroGateways.Add(new EuroGateway(itsRemoteIp));
                // The given address is used for one discovery only. The next Discover call goes
                // back to broadcasting unless RemoteIp is set again.
                itsRemoteIp = IPAddress.Any;
                return;
            }
            var localIps = new List<IPAddress>();
            if (itsLocalIp.Equals(IPAddress.Any))
            {   //It is requested to find EGWs on all local IP addresses (local IPV4 only)
                // Only IPv4 addresses of this host are kept, because the discovery sends a
                // broadcast, which IPv6 does not have.
                localIps.AddRange(Array.FindAll(Dns.GetHostEntry(Environment.MachineName).AddressList, x => x.AddressFamily == AddressFamily.InterNetwork));
            }
            else
            {
                localIps.Add(itsLocalIp);
            }
            //If multiple network interfaces available, perfrom udp discovery on all interfaces.  If same EGW is discover's more than once, it is not taken into account
            foreach (var localIp in localIps)
            {
                // Interfaces are probed one after another, so the total wait is UDP_TIMEOUT times
                // the number of local addresses. For example, 3 interfaces take at least 150 ms.
                Log.General(Strings.T("Discovering via IP address: ") + localIp?.ToString());
                PerformUdpDiscover(localIp);
            }
        }

        /// <summary>
        /// Goes through the EGWs and looks for s16 devices connected to them
        /// </summary>
        /// <returns>List of s16 devices</returns>
        private List<Device> GetConnectedDevicesFromEuroGateways()
        {
            var deviceList = new List<Device>();
            List<EuroGateway> gateways;
            lock (discoveredEuroGateways) gateways = new List<EuroGateway>(discoveredEuroGateways);
            foreach (var egw in gateways)
            {
                // A failing gateway is logged and skipped, so one unreachable gateway does not
                // stop the devices of the others from being listed.
                try
                {
                    Log.General(Strings.T("Connecting to {0}...", egw.IpAddress));
                    var foundDevices = QueryEgwForDevices(egw);
                    deviceList.AddRange(foundDevices);
                    // No device holds the port of a gateway without valid devices, so it is closed here.
                    if (foundDevices.Count == 0) currentPort.Close();
                    Log.General(Strings.T("...{0} device(s) found", foundDevices.Count));
                }
                catch (EuroGatewayException ex)
                {
                    // Only the port of the gateway that failed is closed. Ports handed to devices
                    // of earlier gateways stay open.
                    if (currentPort != null) currentPort.Close();
                    Log.General(ex.Message);
                }
                
            }
            return ReOrderListByRequestedId(deviceList);
        }

        private List<Device> ReOrderListByRequestedId(List<Device> deviceList)
        {
            if (itsRequestedId == 0) return deviceList;
            // The cast assumes that every entry came from this explorer, which holds here because
            // the list is built only from ProcessDescriptor.
            var requested = deviceList.Find(x => (x as EuroGatewayDevice).IdNumber == itsRequestedId);
            itsRequestedId = 0;
            if (requested == null) return deviceList;
            // The requested device is moved to index 0 and the others keep their relative order.
            // For example, with [A, B, C] and B requested, the result is [B, A, C].
            var reorderedList = new List<Device> { requested };
            reorderedList.AddRange(deviceList.FindAll(x => x != requested));
            return reorderedList;
        }

        /// <summary>
        /// Retrieves the s16 devices connected to the given EGW
        /// </summary>
        /// <param name="gateway">The EGW in question</param>
        /// <returns>The s16 devices</returns>
        private List<Device> QueryEgwForDevices(EuroGateway gateway)
        {
            // OpenSocket replaces currentPort, so the port that was opened for the previous
            // gateway is no longer held here.
            if (OpenSocket(gateway.IpAddress) == false)
                throw new EuroGatewayException(Strings.T("Unable to open the the required network socket"));

            var receivedDescriptor = ReadDescriptorFromSocket();
            if (receivedDescriptor == null)
                throw new EuroGatewayException(Strings.T("Device list has not arrived from EuroGateway: ") + gateway.Name);

            return ProcessDescriptor(receivedDescriptor, gateway.Name);
        }
        
        /// <summary>
        /// Executes the UDP discovery
        /// </summary>
        private void PerformUdpDiscover(IPAddress localIp)
        {
            try
            {
                // The socket is bound to the local address and port 2407 so that the broadcast
                // leaves through that interface. Binding fails with a SocketException if another
                // program already holds that port, and the error is only logged.
                using (var udpClient = new UdpClient(new IPEndPoint(localIp, UDP_PORT)))
                {
                    var messageBytes = Encoding.UTF8.GetBytes(DISCOVER_MESSAGE);
                    udpClient.Send(messageBytes, messageBytes.Length, new IPEndPoint(IPAddress.Broadcast, UDP_PORT));
                    // The receive is started before the sleep. Disposing the client at the end of
                    // the using block ends the receive loop, which UdpReceived detects as
                    // ObjectDisposedException.
                    udpClient.BeginReceive(new AsyncCallback(UdpReceived), udpClient);
                    Log.LinkOut(messageBytes);
                    Thread.Sleep(UDP_TIMEOUT); //Wait for the discover messages to arrive
                }
            }
            catch (SocketException ex)
            {
                Log.General(ex.Message);
            }
        }

        /// <summary>
        /// Opens the TCP/IP socket towards the given IP address
        /// </summary>
        /// <param name="remoteAddress">The address  of the remote host</param>
        /// <returns>True if successful, othervice false</returns>
        private bool OpenSocket(IPAddress remoteAddress)
        {
            try
            {
                currentPort = new TcpPort(remoteAddress);
                currentPort.Open();
                // The timeout is set after Open, so it applies only to reads and not to making the
                // connection.
                currentPort.ReadTimeout = itsTcpTimeout;
            }
            catch (SocketException) { return false; }
            catch (System.IO.IOException) { return false; } //sub-class: IOException
            return true;
        }

        /// <summary>
        /// Reads data from the TCP/IP socket.  The method waits until data is available.
        /// </summary>
        /// <returns>Data received</returns>
        private byte[] ReadFromSocket()
        {
            //Reading until data becomes available
            if (currentPort == null || currentPort.IsOpen == false) return new byte[0];
            byte[] buffer;
            try
            {
                buffer = currentPort.Read();
            }
            catch (SocketException ) { throw new EuroGatewayException(Strings.T("Unable to read from TCP network socket")); }
            catch (System.IO.IOException ) { throw new EuroGatewayException(Strings.T("Unable to read from TCP network socket")); } //sub-class: IOException
            if (buffer.Length > 0) Log.LinkIn(buffer);
            return buffer;
        }

        private static void CheckTcpAnswerFrame(byte[] buffer)
        {
            // Frame layout: a 2-byte function code, a 2-byte device count, and then the XML text.
            // Anything shorter than 4 bytes cannot hold the header. BitConverter uses the machine
            // byte order, which is little-endian on Windows.
            if (buffer.Length < 4)
                throw new EuroGatewayException(Strings.T("Invalid TCP frame length: {0} bytes", buffer.Length));
            if (BitConverter.ToInt16(buffer, 0) != (short)FunctionCode.DEVICE_LIST)
                throw new EuroGatewayException(Strings.T("Function code must be: {0}, but was: {1}", FunctionCode.DEVICE_LIST, BitConverter.ToInt16(buffer, 0)));
        }

        /// <summary>
        /// Reads data from the currently open TCP/IP socket and converts the received XML content into the corresponding object.
        /// </summary>
        /// <returns>The description of EGW and the devices connected to it.  May be null if no data is available at the moment of the call</returns>
        private EuroGatewayDescriptor ReadDescriptorFromSocket()
        {
            //Reading as long as further data is available on the port.
            var buffer = new List<byte>();
            // The first read blocks until data arrives or the read timeout runs out. The loop
            // continues while more bytes are already waiting, so a reply split across TCP segments
            // is put back together.
            do
            {
                buffer.AddRange(ReadFromSocket());
            }
            while (currentPort.IsDataAvailable());
            // No bytes at all means the gateway did not answer. The caller turns this null into an
            // error that names the gateway.
            if (buffer.Count == 0) return null;
            var msgFrame = buffer.ToArray();
            CheckTcpAnswerFrame(msgFrame);
            var numberOfDevices = BitConverter.ToUInt16(msgFrame, 2);
            var xml = Encoding.UTF8.GetString(msgFrame, 4, msgFrame.Length - 4);
            EuroGatewayDescriptor descriptor;
            try
            {
                descriptor = itsDescriptorFactory.DeserializeEuroGateway(xml);
            }
            catch (DescriptorException ex)
            {
                throw new EuroGatewayException(ex.Message);
            }
            // The header count must match the number of parsed devices. A mismatch, for example 3
            // in the header but 2 in the XML, rejects the whole list from this gateway.
            if (numberOfDevices != descriptor.Devices.Length)
                throw new EuroGatewayException(Strings.T("The received list does not contains as many devices as expected by the header. Expected {0}, but was {1}",
                                                         numberOfDevices, descriptor.Devices.Length));
            return descriptor;
        }

        /// <summary>
        /// Goes through the EGW description to look for s16 devices.
        /// </summary>
        /// <param name="descriptor">Description of EGW and the s16 devices</param>
        /// <param name="egwName">Name of the EGW</param>
        /// <returns>S16 devices</returns>
        private List<Device> ProcessDescriptor(EuroGatewayDescriptor descriptor, string egwName)
        {
            var deviceList = new List<Device>();
            foreach (var desc in descriptor.Devices)
            {
                // A zero gateway ID or zero timeout fails the whole gateway, because this
                // exception is not caught inside the loop. A bad device ID, in contrast, skips
                // only that one entry.
                if (desc.GatewayId == 0) throw new EuroGatewayException(Strings.T("EuroGateway ({0}) device list is invalid, because the gateway ID is missing or 0", egwName));
                if (desc.Timeout == 0) throw new EuroGatewayException(Strings.T("EuroGateway ({0}) device list is invalid, because the timeout is missing or 0", egwName));
                try
                {
                    if (desc.DeviceId == null) throw new DescriptorException(Strings.T("Device ID is missing from the device list. EuroGateway: {0}, Gateway ID: {1}", egwName, desc.GatewayId));
                    var deviceId = new DeviceId(desc.DeviceId);
                    deviceList.Add(new EuroGatewayDevice(deviceId.DeviceName, desc.GatewayId, currentPort, egwName, desc.Timeout));
                }
                catch (DescriptorException ex)
                {
                    Log.General(Strings.T("Device list given by {0} EuroGateway contains an invalid device ID (gateway ID = {1})", egwName, desc.GatewayId));
                    Log.General(ex.Message);
                }
            }
            return deviceList;
        }

        /// <summary>
        /// Turns the UDP answer message into an EuroGateway
        /// </summary>
        /// <param name="responseLine">UDP message</param>
        /// <returns>The discovered device</returns>
        private EuroGateway GetGatewayFromResponse(string responseLine)
        {
            var responseParameters = responseLine.Split(',');
            //DCSID02,02,Name
            if (responseParameters.Length < 18) throw new EuroGatewayException(Strings.T("The received udp answer is too short, it contains only {0} parameters", responseParameters.Length));
            if (responseParameters[0] != DISCOVER_MESSAGE_RESPONSE) throw new EuroGatewayException(Strings.T("Udp answer message must be: {0}, but was: {1}", DISCOVER_MESSAGE_RESPONSE, responseParameters[0]));
            string name = responseParameters[2];
            if (name == "") throw new EuroGatewayException(Strings.T("Udp answer does not contain name parameter"));
            // The subnet mask is only checked to be a valid address and is not used after that.
            if (IPAddress.TryParse(responseParameters[17], out IPAddress subnetMask) == false) throw new EuroGatewayException(Strings.T("Invalid subnet mask: {0}", responseParameters[17]));
            if (IPAddress.TryParse(responseParameters[16], out IPAddress ipAddress) == false) throw new EuroGatewayException(Strings.T("Invalid IP address: {0}", responseParameters[16]));

            // An address already found through another interface raises an exception. The callback
            // catches it and only logs it, so each gateway appears just once.
            var existingDevice = discoveredEuroGateways.Exists(x => x.IpAddress.Equals(ipAddress));
            if (existingDevice) throw new EuroGatewayException(Strings.T("EuroGateway with {0} address has been already found via another network interface", ipAddress));

            Log.General(Strings.T("EuroGateway discovered: {0}({1})", name, ipAddress));
            return new EuroGateway(name, ipAddress);
        }

        /// <summary>
        /// Receives and processes UDP messages from the EGW.
        /// </summary>
        /// <param name="res">Asynchronous result</param>
        private void UdpReceived(IAsyncResult res)
        {
            // EndReceive replaces this end point with the sender's address. The starting value
            // does not matter.
            var remoteIp = new IPEndPoint(IPAddress.Any, UDP_PORT);
            var udpClient = (UdpClient)res.AsyncState;
            try
            {
                var received = udpClient.EndReceive(res, ref remoteIp);
                // The next receive is started before this message is handled, so that replies from
                // several gateways are all collected within the timeout.
                udpClient.BeginReceive(new AsyncCallback(UdpReceived), udpClient);
                Log.LinkIn(received);
                string message = Encoding.UTF8.GetString(received);
                // it should not get the discover message, because it was sent here
                if (message != DISCOVER_MESSAGE) lock (discoveredEuroGateways) discoveredEuroGateways.Add(GetGatewayFromResponse(message));
            }
            catch (ObjectDisposedException) { }
            catch (SocketException) { }
            catch (NullReferenceException) { }
            catch (EuroGatewayException ex)
            {
                Log.General(ex.Message);
            }
        }
    }
}
