/*
 * Polls a device as master over a serial port with IEC 101 style link frames: each pass of Run
 * builds one frame from the current state, writes it, then reads until a whole reply frame parses.
 * States step Disconnected, ConnectWait, ResetWait, ConnectedWaitData, sending a link status
 * request, a link reset, then class 2 polls or queued user data. FCV and FCB are shared by all
 * states and set the frame count bits, FCB flipping after each frame sent with FCV set. A read
 * failure returns to Disconnected so the next pass restarts the handshake; errors caught in Run
 * end the loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using S16Tool;

namespace Iec101
{
	public class Iec101Link : LinkLayer
	{
		/// <summary>
		/// Volatile so a Stop from another thread is seen by the Run loop.
		/// </summary>
		private volatile bool shouldStop;
		/// <summary>
		/// Pause in milliseconds between loop passes.
		/// </summary>
		private const int LINK_TRANSMIT_DELAY = 5;
		private readonly SerialComm itsPort;
		private readonly List<byte> receiverBuffer;
		/// <summary>
		/// User data of the frame being built; cleared at the start of each SendData and filled
		/// only when ConnectedWaitData sends queued data, so non-empty after a send means user data
		/// was in flight.
		/// </summary>
		private readonly List<byte> txData;
		private readonly ThreadSafeQueue<LinkData> transmitData;
		private LinkState itsState;
		private PrimaryFunctionCode functionCodeToSend = PrimaryFunctionCode.INVALID;
		/// <summary>
		/// FCB is the frame count bit, flipped after each frame sent while FCV is set; FCV says
		/// whether that bit is valid in the frame.
		/// </summary>
		private bool FCB;
		private bool FCV;

		public event Action<LinkStatus> LinkStateChanged;
		public event Action<List<byte>> DataReceived;
		public event Action<string> LinkError;
		public event Action Timeout;
		public event Action LinkStopped;

		public Iec101Link(CommunicationPort _iecPort)
		{
			itsPort = (SerialComm)_iecPort;
			receiverBuffer = new List<byte>();
			txData = new List<byte>();
			transmitData = new ThreadSafeQueue<LinkData>();
			// Set last so the Disconnected state starts with all buffers in place.
			SetState(new Disconnected(this));
		}

		public void Run()
		{
			try
			{
				// Reopens the port with even parity and empties input before the first frame.
				SetSerialPort();

				while (!shouldStop)
				{
					// One request and one reply per pass; BuildFrameData has already switched to
					// the state that judges the reply to the frame it returns.
					SendData();
					Receive();
					Thread.Sleep(LINK_TRANSMIT_DELAY);
				}

				itsPort.Close();
				SetState(new Disconnected(this));
			}
			catch (UnauthorizedAccessException e)
			{
				// Each handler logs the detail, reports a generic message and switches to
				// Disconnected through OnRaiseLinkError; the loop does not resume.
				Log.General(e.Message);
				OnRaiseLinkError(Strings.T("A communication error occured"));
			}
			catch (IOException e)
			{
				Log.General(e.Message);
				OnRaiseLinkError(Strings.T("A communication error occured"));
			}
			catch (InvalidOperationException e)
			{
				Log.General(e.Message);
				OnRaiseLinkError(Strings.T("A communication error occured"));
			}

			// Raised after a normal stop and after each caught error.
			OnLinkStopped();
		}

		public void Stop()
		{
			shouldStop = true;
		}

		public void SendDataAsync(LinkData data)
		{
			transmitData.Enqueue(data);
		}

		#region State implementations

		private void SetState(LinkState newState)
		{
			itsState = newState;
			itsState.OnLinkStateChanged();
		}

		private abstract class LinkState
		{
			protected readonly Iec101Link theLink;

			public abstract PrimaryFunctionCode BuildFrameData();
			public abstract void ProcessIncomingData(Iec101Frame received);
			public abstract void OnLinkStateChanged();

			protected LinkState(Iec101Link link)
			{
				theLink = link;
			}
		}

		private sealed class ConnectedWaitData : LinkState
		{
			public ConnectedWaitData(Iec101Link link) : base(link)
			{
			}

			public override PrimaryFunctionCode BuildFrameData()
			{
				// With nothing queued the master polls for class 2 data, so frames keep flowing
				// while idle.
				if (theLink.transmitData.Count == 0)
				{
					return PrimaryFunctionCode.REQUEST_USER_DATA_CLASS2;
				}

				var firstElem = theLink.transmitData.Dequeue();
				theLink.txData.AddRange(firstElem.Data);
				// The queued item's extra timeout is handed to the port for this exchange.
				theLink.itsPort.ExtraTimeout = firstElem.ExtraTimeout;
				return PrimaryFunctionCode.SEND_USER_DATA;
			}

			public override void ProcessIncomingData(Iec101Frame received)
			{
				// Replies with other codes are dropped and the link stays in this state.
				if (received.FunctionCode == (byte)SecondaryFunctionCode.USER_DATA)
				{
					theLink.OnRaiseDataEvent(received.UserData);
				}
			}

			public override void OnLinkStateChanged() => theLink.OnRaiseLinkStateChanged(LinkStatus.Connected);
		}

		private sealed class ConnectWait : LinkState
		{
			public ConnectWait(Iec101Link link) : base(link)
			{
			}

			public override PrimaryFunctionCode BuildFrameData()
			{
				// The reset goes out without a valid FCB; ResetWait is entered now so it is the
				// state that judges the reset's reply.
				theLink.FCV = false;
				theLink.SetState(new ResetWait(theLink));
				return PrimaryFunctionCode.RESET_OF_REMOTE_LINK;
			}

			public override void ProcessIncomingData(Iec101Frame received)
			{
				if (received.FunctionCode == (byte)SecondaryFunctionCode.NACK)
				{
					theLink.SetState(new Disconnected(theLink));
				}

				// Any reply other than link status, a NACK included, returns to Disconnected,
				// whose next pass requests link status again.
				if (received.FunctionCode != (byte)SecondaryFunctionCode.STATUS_OF_LINK_OR_ACCESS_DEMAND)
				{
					theLink.SetState(new Disconnected(theLink));
				}
			}

			public override void OnLinkStateChanged() => theLink.OnRaiseLinkStateChanged(LinkStatus.Connecting);
		}

		private sealed class Disconnected : LinkState
		{
			public Disconnected(Iec101Link link) : base(link)
			{
			}

			public override PrimaryFunctionCode BuildFrameData()
			{
				// Each reconnect starts from empty input buffers, FCV off and FCB set; ConnectWait
				// judges the reply to the status request returned here.
				theLink.ClearBuffers();
				theLink.FCV = false;
				theLink.FCB = true;
				theLink.SetState(new ConnectWait(theLink));
				return PrimaryFunctionCode.REQUEST_STATUS_OF_LINK;
			}

			/// <summary>
			/// The exception reaches Run's InvalidOperationException handler, which ends the loop.
			/// </summary>
			public override void ProcessIncomingData(Iec101Frame received) => throw new InvalidOperationException("Disconnected state is not allowed to receive data");

			public override void OnLinkStateChanged() => theLink.OnRaiseLinkStateChanged(LinkStatus.Disconnected);
		}

		private sealed class ResetWait : LinkState
		{
			public ResetWait(Iec101Link link) : base(link)
			{
			}

			public override PrimaryFunctionCode BuildFrameData()
			{
				// From here frames carry a valid FCB; as Disconnected set FCB true, this poll goes
				// out with it set and SendData then flips it to false.
				theLink.FCV = true;
				theLink.SetState(new ConnectedWaitData(theLink));
				return PrimaryFunctionCode.REQUEST_USER_DATA_CLASS2;
			}

			public override void ProcessIncomingData(Iec101Frame received)
			{
				if (received.FunctionCode == (byte)SecondaryFunctionCode.NACK)
				{
					theLink.SetState(new Disconnected(theLink));
				}

				if (received.FunctionCode != (byte)SecondaryFunctionCode.ACK)
				{
					theLink.SetState(new Disconnected(theLink));
				}
			}

			/// <summary>
			/// No status is raised here; Connecting stays shown until ConnectedWaitData reports
			/// Connected.
			/// </summary>
			public override void OnLinkStateChanged()
			{
			}
		}

		#endregion

		private void OnRaiseLinkStateChanged(LinkStatus state) => LinkStateChanged?.Invoke(state);

		private void OnRaiseDataEvent(List<byte> linkData) => DataReceived?.Invoke(linkData);

		/// <summary>
		/// Switches to Disconnected first, so handlers of LinkError receive it after the
		/// Disconnected status event.
		/// </summary>
		private void OnRaiseLinkError(string message)
		{
			SetState(new Disconnected(this));
			LinkError?.Invoke(message);
		}

		private void OnTimeout()
		{
			Timeout?.Invoke();
		}

		private void OnLinkStopped() => LinkStopped?.Invoke();

		private void ClearBuffers()
		{
			// Drops both the port's pending input and the locally gathered bytes.
			itsPort.DiscardInBuffer();
			receiverBuffer.Clear();
		}

		#region Serial port mangement

		private void SetSerialPort()
		{
			if (itsPort.IsOpen)
			{
				itsPort.Close();
			}

			// Any open port is closed first, so the port is always opened here with even parity.
			itsPort.Parity = Parity.Even;
			itsPort.Open();

			if (!itsPort.IsOpen)
			{
				throw new InvalidOperationException(Strings.T("Serial port cannot be open"));
			}

			ClearBuffers();
		}

		#endregion

		#region Frame reader and writer functions

		private void SendData()
		{
			txData.Clear();

			functionCodeToSend = itsState.BuildFrameData();

			var frame = FrameBuilder.Transmit((byte)itsPort.Address, functionCodeToSend, txData, FCV, FCB);
			// Stale input is dropped just before the write so the following Receive only gathers
			// the answer to this frame.
			itsPort.DiscardInBuffer();
			itsPort.Write(frame.GetBytes());

			Log.LinkOut(frame.GetBytes());

			// XOR with FCV: FCB true and FCV true gives false; with FCV false FCB is unchanged.
			FCB ^= FCV;
		}

		private void Receive()
		{
			byte[] bytesOnLine;
			// Reads and appends until the buffer parses as a complete frame.
			do
			{
				try
				{
					// A read failure counts as no answer: queued data is dropped, Timeout fires
					// only if this frame carried user data, and the link restarts from
					// Disconnected.
					bytesOnLine = itsPort.Read();
				}
				catch (IOException)
				{
					transmitData.Clear();
					if (txData.Count > 0)
					{
						OnTimeout();
					}

					SetState(new Disconnected(this));
					return;
				}
			}
			while (!ProcessReceivedData(bytesOnLine));
		}

		private bool ProcessReceivedData(byte[] data)
		{
			// An empty read does not end the wait; the loop reads again.
			if (data.Length == 0)
			{
				return false;
			}

			receiverBuffer.AddRange(data);

			// The whole buffer is parsed again after each chunk; a frame error is taken as an
			// incomplete frame and more bytes are awaited.
			var rcvd = FrameBuilder.Receive((byte)itsPort.Address, receiverBuffer.ToArray());

			if (rcvd.FrameError)
			{
				return false;
			}

			itsState.ProcessIncomingData(rcvd);
			Log.LinkIn(rcvd.GetBytes());
			// Clearing after a good frame keeps the next reply from being appended to this one.
			ClearBuffers();

			return true;
		}
		#endregion
	}
}
