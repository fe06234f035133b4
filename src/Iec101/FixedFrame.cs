/*
 * Fixed-size frame that carries no user data and starts with 0x10, followed by the control byte
 * and the link address.
 */
using System.Collections.Generic;

namespace Iec101
{
	internal class FixedFrame : Iec101Frame
	{
		const int HEADER_LENGTH = 3;

		public FixedFrame(byte linkAddress, PrimaryFunctionCode functionCode, List<byte> dataToTransmit, bool FCV, bool FCB)
			: base(linkAddress, functionCode, dataToTransmit, FCV, FCB)
		{
		}

		public FixedFrame(byte linkAddress, byte[] receivedData)
			: base(linkAddress, receivedData)
		{
		}

		protected override void BuildHeader()
		{
			header.Add(0x10);
		}

		/// <summary>
		/// Unlike DataFrame, receiving checks no length field and no end byte. It checks only the
		/// direction bit, the link address and the checksum held in the second-to-last byte.
		/// </summary>
		protected override void BuildRx()
		{
			if (binaryMessage.Count < HEADER_LENGTH)
			{
				return;
			}

			byte headerField = binaryMessage[1];

			if ((headerField & 0x40) == 0x40)
			{
				return;
			}

			functionCode   = (byte)(headerField & 0x0F);
			accessDemand   = (byte)(headerField >> 5);

			if (binaryMessage[2] != linkAddress)
			{
				return;
			}

			if (CalculateChecksum(1, 2) != binaryMessage[binaryMessage.Count - 2])
			{
				return;
			}

			frameError = false;
		}
	}
}
