/*
 * Variable-length frame with a one-byte length, framed by 0x68, length, length and 0x68. The
 * length holds the user data plus 2, for the control and address bytes.
 */
using System.Collections.Generic;

namespace Iec101
{
	internal class NormalFrame : DataFrame
	{
		const int HEADER_LENGTH = 6;

		public NormalFrame(byte linkAddress, PrimaryFunctionCode functionCode, List<byte> dataToTransmit, bool FCV, bool FCB)
			: base(linkAddress, functionCode, dataToTransmit, FCV, FCB)
		{
		}

		public NormalFrame(byte linkAddress, byte[] receivedData)
			: base(linkAddress, receivedData)
		{
		}

		protected override void BuildHeader()
		{
			header.Add(0x68);
			header.Add((byte)(2 + userData.Count));
			header.Add((byte)(2 + userData.Count));
			header.Add(0x68);
		}

		protected override int HeaderLength
		{
			get { return HEADER_LENGTH; }
		}

		protected override bool CheckLength()
		{
			// Example: 10 user bytes give a length of 12 and a frame of 6 + 10 + 2 = 18 bytes,
			// which equals the length plus 6.
			return (binaryMessage[1] + HEADER_LENGTH == binaryMessage.Count);
		}
	}
}
