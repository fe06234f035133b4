/*
 * Describes one device reached through a EuroGateway over a TCP port: it reports a display name,
 * id and address, declines UI detail and serial-number work, and builds a EuroGatewayLink on
 * request. CreateLinkLayer sets the port's read timeout from the stored, tripled timeout before
 * passing the port and id to the link, and Dispose closes that same port.
 */
using System;
using System.Net;
using S16Tool;
using S16Tool.Lines;

namespace EuroGateway
{
	public class EuroGatewayDevice : Device, IDisposable
	{
		private const int TIMEOUT_MULTIPLIER = 3;
		private readonly string itsName;
		private readonly uint itsId;
		private readonly TcpPort itsPort;
		private readonly string itsEgwName;
		private readonly uint itsTimeout;

		public EuroGatewayDevice(string name, uint id, TcpPort port, string egwName, uint timeout)
		{
			itsName = name;
			itsId = id;
			itsPort = port;
			itsEgwName = egwName;
			// Stored already multiplied, so a timeout of 1000 becomes 3000; CreateLinkLayer writes
			// this value to the port and logs it as milliseconds.
			itsTimeout = timeout * TIMEOUT_MULTIPLIER;
		}

		public string PortName => itsEgwName;

		public string GetName(bool portRequired)
		{
			// Example: name "X", id 7 gives "X (7)", and with portRequired the gateway name is
			// appended with no space, giving "X (7)(gw)".
			var deviceInfo = $"{itsName} ({itsId})";
			if (portRequired)
			{
				deviceInfo += $"({itsEgwName})";
			}

			return deviceInfo;
		}

		public uint IdNumber => itsId;

		public IPAddress Address => itsPort.Address;

		public bool GetDetailsFromUI(FunctionPage page) => false;
		public bool SendDetailsToHardware(out string error)
		{
			error = "";
			return false;
		}

		public void CreateSpecificUI(FunctionPage page, Action specificMethod)
		{
			// Strips both specific function entries from the page instead of building any
			// device-specific UI.
			page.RemoveFunctionByName("specific");
			page.RemoveFunctionByName("specific2");
		}

		public CommunicationPort ItsCommunicationPort => itsPort;

		public LinkLayer CreateLinkLayer()
		{
			itsPort.ReadTimeout = (int)itsTimeout;
			Log.General(
				$"EuroGateway link created (gateway name: {itsEgwName}, device gateway ID: {itsId}, timeout: {itsTimeout} ms)");
			return new EuroGatewayLink(itsPort, itsId);
		}

		public bool CheckAndUpdateSerialNumber(DeviceId deviceId) => false;

		public void Dispose()
		{
			itsPort.Close();
		}
	}
}
