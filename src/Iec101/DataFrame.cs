/*
 * Receive-side checking shared by the two variable-length frame types, with each subclass
 * supplying its header length and length rule. BuildRx clears frameError only after every check
 * passes in turn: minimum size, direction bit 0x40 clear, length, 0x16 end byte, user-data
 * function code, matching link address and checksum. Only then are the user data bytes copied.
 */
using System.Collections.Generic;

namespace Iec101
{
	internal abstract class DataFrame: Iec101Frame
	{
		protected DataFrame(byte _linkAddress, PrimaryFunctionCode _functionCode, List<byte> userDataToSend, bool FCV, bool FCB) :
		base( _linkAddress, _functionCode, userDataToSend, FCV, FCB)
		{
		}

		protected DataFrame(byte _linkAddress, byte[] receivedData) :
		base(_linkAddress, receivedData)
		{
		}

		protected sealed override void BuildRx()
		{
			if (binaryMessage.Count < HeaderLength)
				return;

			// The control field and the link address are the last two bytes of the header.
			byte controlField = binaryMessage[HeaderLength - 2];
			if ((controlField & 0x40) == 0x40)
				return;

			if (!CheckLength())
				return;

			if (binaryMessage[binaryMessage.Count - 1] != 0x16)
				return;

			accessDemand = (byte)(controlField >> 5);
			functionCode = (byte)(controlField & 0x0F);

			if (functionCode != (byte)SecondaryFunctionCode.USER_DATA)
				return;

			if (binaryMessage[HeaderLength - 1] != linkAddress)
				return;

			if (CalculateChecksum(HeaderLength - 2, 2) != binaryMessage[binaryMessage.Count - 2])
				return;

			// User data lies between the header and the two trailing bytes, which are the checksum
			// and 0x16.
			for (int i = HeaderLength; i < binaryMessage.Count - 2; i++)
				userData.Add(binaryMessage[i]);

			frameError = false;
		}

		protected abstract bool CheckLength();

		protected abstract int HeaderLength { get; }
	}
}
