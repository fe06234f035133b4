/*
 * Runs a framed request/response exchange with a gateway over a communication port, driven by a
 * polling loop in Run and a small state machine of Disconnected, Connecting and Connected states.
 * Each frame starts with a two-byte function code; Connecting sends a device request carrying the
 * device id and waits for acceptance, then Connected wraps queued payloads as code, 16-bit length
 * and data, and unwraps replies. Callers queue data with SendDataAsync and end the loop with Stop,
 * and results go out through events. Received bytes gather in receivedData until a state reports a
 * whole message, and IO or socket errors drop to Disconnected, which closes the port and empties
 * the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Iec101;
using S16Tool;

namespace EuroGateway
{
	public class EuroGatewayLink : LinkLayer
	{
		private readonly CommunicationPort itsPort;
		private readonly uint deviceId;
		/// <summary>
		/// Payloads waiting to be sent; filled by SendDataAsync and taken one per loop pass by
		/// Connected.Send.
		/// </summary>
		private readonly ThreadSafeQueue<List<byte>> transmit;
		/// <summary>
		/// Bytes read so far for the current reply; kept across loop passes when a reply arrives in
		/// pieces, and while non-empty the next pass reads instead of sending.
		/// </summary>
		private readonly List<byte> receivedData;

		private LinkState currentState;
		private bool requestToStop;

		public event Action<LinkStatus> LinkStateChanged;
		public event Action<List<byte>> DataReceived;
		public event Action<string> LinkError;
		public event Action Timeout;
		public event Action LinkStopped;

		public EuroGatewayLink(CommunicationPort port, uint deviceId)
		{
			// Runs before the fields are assigned, so the Disconnected constructor sees a null
			// port and skips closing; no handler can be attached yet to see its status event.
			SetState(new Disconnected(this));
			itsPort = port;
			this.deviceId = deviceId;
			transmit = new ThreadSafeQueue<List<byte>>();
			receivedData = new List<byte>();
		}

		public void Run()
		{
			// Reset here so the link can be run again after an earlier Stop.
			requestToStop = false;

			try
			{
				if (!itsPort.IsOpen)
				{
					itsPort.Open();
					itsPort.Read(); // discard
				}

				SetState(new Connecting(this));

				while (!requestToStop)
				{
					// Read only follows a send or a partial reply, so an idle Connected link with
					// an empty queue does not read the port.
					if (Send())
					{
						Read();
					}

					Thread.Sleep(1);
				}

				SetState(new Disconnected(this));
			}
			catch (IOException e)
			{
				var message = e.Message;
				// An inner exception swaps the raw message for a fixed translated text about the
				// gateway not responding.
				if (e.InnerException != null)
				{
					message =
						Strings.T("Connection attempt failed because the connected gateway did not properly respond after a period of time");
				}

				Error(message);
			}
			catch (SocketException e)
			{
				Error(e.Message);
			}

			// Reached after a normal stop and after each caught error; other exception types leave
			// Run without raising LinkStopped.
			OnLinkStopped();
		}

		/// <summary>
		/// Only the raw bytes are queued; the function code and length header are added later by
		/// Connected.Send.
		/// </summary>
		public void SendDataAsync(LinkData data) => transmit.Enqueue(data.Data);

		/// <summary>
		/// Only sets a flag; Run finishes its current pass, then switches to Disconnected and
		/// raises LinkStopped.
		/// </summary>
		public void Stop() => requestToStop = true;

		private void SetState(LinkState newState)
		{
			// The state is assigned before its notification runs, so a handler that calls back
			// into the link already sees the new state.
			currentState = newState;
			currentState.OnLinkStateChanged();
		}

		private void OnRaiseStateChanged(LinkStatus newState) => LinkStateChanged?.Invoke(newState);

		private void OnRaiseError(string message) => LinkError?.Invoke(message);

		private void OnRaiseDataReceived(List<byte> data) => DataReceived?.Invoke(data);

		private void OnTimeout() => Timeout?.Invoke();

		private void OnLinkStopped() => LinkStopped?.Invoke();

		private bool Send()
		{
			// Leftover bytes mean the last reply is incomplete, so nothing new is sent and the
			// loop goes straight to Read.
			if (receivedData.Count != 0)
			{
				return true; // just read data
			}

			return currentState.Send();
		}

		private void WriteData(byte[] data)
		{
			itsPort.Write(data);
			Log.LinkOut(data);
		}

		private void Read()
		{
			receivedData.AddRange(itsPort.Read());

			// A buffer shorter than 2 bytes has no function code and is an error, even if more
			// bytes might still follow.
			if (receivedData.Count < 2)
			{
				throw new IOException(Strings.T("Received TCP segment cannot be less than 2 bytes"));
			}

			var received = receivedData.ToArray();

			Log.LinkIn(received);

			// The first two bytes, in machine byte order, give the function code; when the state
			// returns false the buffer is kept and the next pass appends to it.
			if (!currentState.Receive((FunctionCode)BitConverter.ToInt16(received, 0), received))
			{
				return;
			}

			receivedData.Clear();
		}

		private void Error(string errorMessage)
		{
			// Disconnected closes the port and clears the queue before LinkError is raised.
			SetState(new Disconnected(this));
			OnRaiseError(errorMessage);
		}

		#region States

		/// <summary>
		/// One object per phase of the link, switched through SetState; Send and Receive are called
		/// from the Run loop on the current state.
		/// </summary>
		private abstract class LinkState
		{
			protected readonly EuroGatewayLink link;

			// Send data to device
			public abstract bool Send();

			// Receive data from device. Return false if data is incomplete (only partly received)
			public abstract bool Receive(FunctionCode respCode, byte[] received);

			// States State changed
			public abstract void OnLinkStateChanged();

			protected LinkState(EuroGatewayLink link)
			{
				this.link = link;
			}
		}

		private class Connected : LinkState
		{
			public Connected(EuroGatewayLink link) : base(link)
			{
			}

			public override bool Send()
			{
				// Returning false with nothing queued makes Run skip Read for this pass.
				if (link.transmit.Count == 0)
				{
					return false;
				}

				var data = link.transmit.Dequeue();

				// Frame is code, 16-bit payload length, then payload; a 10-byte payload gives 2 +
				// 2 + 10 = 14 bytes.
				var outputData = new List<byte>(BitConverter.GetBytes((short)FunctionCode.ASDU));
				outputData.AddRange(BitConverter.GetBytes((short)data.Count));
				outputData.AddRange(data);

				link.WriteData(outputData.ToArray());

				return true;
			}

			public override bool Receive(FunctionCode respCode, byte[] received)
			{
				if (respCode == FunctionCode.ERROR)
				{
					throw new IOException(Strings.T("Unknown error occured behind the EuroGateway"));
				}

				if (respCode != FunctionCode.DATA_RESPONSE)
				{
					throw new IOException(Strings.T("Wrong function code received: ") + respCode);
				}

				// At least the code, the length and one payload byte are needed.
				if (received.Length < 5)
				{
					throw new IOException(Strings.T("The received data does not contain ASDU"));
				}

				Int16 lengthInMessage = BitConverter.ToInt16(received, 2);

				// Remove first 4 bytes - Function code(2) + Length(2)
				var outputData = new byte[received.Length - 4];

				// Bytes 2 and 3 hold the payload length. Example: length 20 with 12 payload bytes
				// so far returns false and keeps the buffer; 25 bytes for a length of 20 throws.
				if (lengthInMessage > outputData.Length)
				{
					return false;
				}

				if (lengthInMessage != outputData.Length)
				{
					throw new IOException(Strings.T(
						"Incoming data length is invalid. Expected: {0} bytes, read: {1} bytes", lengthInMessage,
						outputData.Length));
				}

				Array.Copy(received, 4, outputData, 0, outputData.Length);

				link.OnRaiseDataReceived(new List<byte>(outputData));

				return true;
			}

			public override void OnLinkStateChanged()
			{
				link.OnRaiseStateChanged(LinkStatus.Connected);
			}
		}

		private class Connecting : LinkState
		{
			public Connecting(EuroGatewayLink link) : base(link)
			{
			}

			public override bool Send()
			{
				// Request is the 2-byte code followed by the 4-byte device id, 6 bytes in all.
				var request = new List<byte>(BitConverter.GetBytes((short)FunctionCode.DEVICE_REQUEST));
				request.AddRange(BitConverter.GetBytes(link.deviceId));
				link.WriteData(request.ToArray());
				return true;
			}

			public override bool Receive(FunctionCode respCode, byte[] received)
			{
				if (respCode == FunctionCode.UNABLE_TO_CONNECT)
				{
					throw new IOException(Strings.T("Unable to connect the selected device"));
				}

				if (respCode != FunctionCode.DEVICE_ACCEPTED)
				{
					throw new IOException(Strings.T("Wrong function code received: ") + respCode);
				}

				// Acceptance moves straight to Connected, whose next Send takes the first queued
				// payload.
				link.SetState(new Connected(link));
				return true;
			}

			public override void OnLinkStateChanged()
			{
				link.OnRaiseStateChanged(LinkStatus.Connecting);
			}
		}

		private class Disconnected : LinkState
		{
			public Disconnected(EuroGatewayLink link) : base(link)
			{
				// Guards the call from the link constructor, where the port and queue are not yet
				// assigned.
				if (link.itsPort == null || link.transmit == null)
				{
					return;
				}

				// Outside construction, entering this state closes the port and drops all unsent
				// payloads.
				link.itsPort.Close();
				link.transmit.Clear();
			}

			public override bool Send()
			{
				Log.General(Strings.T("Cannot send data in disconnected state"));
				return false;
			}

			// Should not be called
			public override bool Receive(FunctionCode respCode, byte[] received)
			{
				if (respCode != FunctionCode.DEVICE_LIST)
				{
					throw new IOException(Strings.T("Invalid data arrived in disconnected state"));
				}

				return true;
			}

			public override void OnLinkStateChanged()
			{
				link.OnRaiseStateChanged(LinkStatus.Disconnected);
			}
		}

		#endregion
	}
}
