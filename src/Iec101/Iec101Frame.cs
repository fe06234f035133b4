using System;
using System.Collections.Generic;
using System.IO.Ports;
using S16Tool;

namespace Iec101
{
	/// <summary>
	///     Abstract base class for the Iec101 Frames
	/// </summary>
	internal abstract class Iec101Frame
	{
		/// <summary>
		///     Bytes of the header
		/// </summary>
		protected List<byte> header = new List<byte>(6);
		protected byte accessDemand;
		protected bool frameError;
		protected byte functionCode;
		protected byte linkAddress;
		protected List<byte> binaryMessage;
		protected List<byte> userData;
		private byte controlField;

		/// <summary>
		///     Creates a frame that should be transmitted
		/// </summary>
		/// <param name="_linkAddress">Address of frame</param>
		/// <param name="_functionCode">Function to demand</param>
		/// <param name="userDataToSend">Byte array of user data to send</param>
		/// <param name="FCV">Should check the FCB?</param>
		/// <param name="FCB">Toggle bit</param>
		protected Iec101Frame(byte _linkAddress, PrimaryFunctionCode _functionCode, List<byte> userDataToSend, bool FCV,
			bool FCB)
		{
			userData = userDataToSend;

			// The 0x40 bit marks a frame from the primary station; the function code sits in the
			// low bits.
			controlField = 0b0100_0000;
			controlField += (byte)_functionCode;
			if (FCV)
			{
				// FCB is only set together with FCV. Example: FCV and FCB with function code 11
				// give 0x40 + 0x10 + 0x20 + 11 = 0x7B.
				controlField += 0b0001_0000;
				if (FCB)
				{
					controlField += 0b0010_0000;
				}
			}

			linkAddress = _linkAddress;

			BuildHeader();
			BuildMessage();
		}

		/// <summary>
		///     Parses a received frame
		/// </summary>
		/// <param name="_linkAddress">Frame address</param>
		/// <param name="receivedData">Received byte sequence</param>
		protected Iec101Frame(byte _linkAddress, byte[] receivedData)
		{
			linkAddress = _linkAddress;
			accessDemand = 0;
			// 99 and frameError true stay unless the subclass parse sets real values, so an
			// unparsed frame is never taken as valid.
			functionCode = 99;
			frameError = true;
			userData = new List<byte>();

			binaryMessage = new List<byte>(receivedData);

			BuildRx();
		}

		/// <summary>
		///     Builds the frame from its elements
		/// </summary>
		protected abstract void BuildHeader();

		protected abstract void BuildRx();

		/// <summary>
		///     Gets the accessDemand byte
		/// </summary>
		public byte AccessDemand => accessDemand;

		/// <summary>
		///     Gets the frameError flag (true if frame is invalid)
		/// </summary>
		public bool FrameError => frameError;

		/// <summary>
		///     Content of the User Data
		/// </summary>
		public List<byte> UserData => userData;

		/// <summary>
		///     Function code of the read frame
		/// </summary>
		public byte FunctionCode => functionCode;

		public byte[] GetBytes() => binaryMessage.ToArray();

		/// <summary>
		///     Calculates the checksum byte for the frame
		/// </summary>
		/// <param name="start">Start byte</param>
		/// <param name="stopBeforeEnd">Number of bytes to not take into account at the end</param>
		protected byte CalculateChecksum(int start, int stopBeforeEnd)
		{
			byte output = 0;

			for (var i = start; i < binaryMessage.Count - stopBeforeEnd; i++)
			{
				output += binaryMessage[i];
			}

			return output;
		}

		/// <summary>
		///     Builds the final binary frame from all the elements.
		/// </summary>
		private void BuildMessage()
		{
			binaryMessage = new List<byte>();
			binaryMessage.AddRange(header.ToArray());
			binaryMessage.Add(controlField);
			binaryMessage.Add(linkAddress);
			binaryMessage.AddRange(userData.ToArray());
			// The checksum covers control, address and user data, starting after the header; 0x16
			// then ends the frame.
			binaryMessage.Add(CalculateChecksum(header.Count, 0));
			binaryMessage.Add(0x16);
		}
	}
}
