/*
 * Variable-length frame with a 16-bit length, used for user data over 253 bytes. The header is
 * 0x69, then the length twice, each copy written low byte first, then 0x69 again. The length
 * counts the user data plus 2, for the control and address bytes.
 */
using System.Collections.Generic;

namespace Iec101
{
	internal class ExtendedFrame : DataFrame
	{
		const int HEADER_LENGTH = 8;

		public ExtendedFrame(byte linkAddress, PrimaryFunctionCode functionCode, List<byte> dataToTransmit, bool FCV, bool FCB)
			: base(linkAddress, functionCode, dataToTransmit, FCV, FCB)
		{
		}

		public ExtendedFrame(byte linkAddress, byte[] receivedData)
			: base(linkAddress, receivedData)
		{
		}

		protected override void BuildHeader()
		{
			header.Add(0x69);
			header.Add((byte)((2 + userData.Count) % 256));
			header.Add((byte)((2 + userData.Count) / 256));
			header.Add((byte)((2 + userData.Count) % 256));
			header.Add((byte)((2 + userData.Count) / 256));
			header.Add(0x69);
		}

		protected override int HeaderLength
		{
			get { return HEADER_LENGTH; }
		}

		protected override bool CheckLength()
		{
			// Example: 300 user bytes give a length of 302 and a frame of 8 + 300 + 2 = 310 bytes,
			// which equals the length plus 8.
			return (256 * binaryMessage[2] + binaryMessage[3] + HEADER_LENGTH == binaryMessage.Count);
		}
	}
}
