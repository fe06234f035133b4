/*
 * Chooses the frame class for each direction. Transmit picks a fixed frame for an empty ASDU, a
 * normal frame for up to 253 bytes and an extended frame for up to 2059 bytes, and throws for
 * anything longer.
 */
using System;
using System.Collections.Generic;
using S16Tool;

namespace Iec101
{
	internal static class FrameBuilder
	{
		const int MAX_IEC101_HEADER_LENGTH  = 10;
		/// <summary>
		/// 2049 + 10 = 2059 bytes, so the whole message limit comes to 10 + 2059 = 2069 bytes.
		/// </summary>
		const int MAX_IEC101_ASDU_LENGTH    = 2049 + 10;
		public  const int MAX_IEC101_MESSAGE_LENGTH = MAX_IEC101_HEADER_LENGTH + MAX_IEC101_ASDU_LENGTH;
		
		public static Iec101Frame Transmit(byte _linkAddress, PrimaryFunctionCode _functionCode, List<byte> asdu, bool FCV,bool FCB)
		{
			if (asdu.Count == 0)
				return new FixedFrame(_linkAddress, _functionCode, asdu, FCV, FCB);

			// 253 is the most a one-byte length can carry, since the length field holds the user
			// data plus 2: 253 + 2 = 255.
			if (asdu.Count <= 253)
				return new NormalFrame(_linkAddress, _functionCode, asdu, FCV, FCB);

			if (asdu.Count > MAX_IEC101_ASDU_LENGTH)
				throw new ArgumentOutOfRangeException("The maximal ASDU length is " + MAX_IEC101_ASDU_LENGTH + " bytes");

			return new ExtendedFrame(_linkAddress, _functionCode, asdu, FCV, FCB);
		}

		/// <summary>
		/// Dispatches on the first byte, the start character. It throws for empty input, for input
		/// over 2069 bytes, or for a start byte that matches no frame type.
		/// </summary>
		public static Iec101Frame Receive(byte _linkAddress, byte[] receivedData)
		{
			if (receivedData.Length == 0)
			{
				throw new InvalidOperationException(Strings.T("Received IEC101 frame is empty"));
			}

			if (receivedData.Length > MAX_IEC101_MESSAGE_LENGTH)
			{
				throw new InvalidOperationException(Strings.T("Received data is longer than the upper limit. Max lenght: {0} bytes, actual: {1} bytes", MAX_IEC101_MESSAGE_LENGTH, receivedData.Length));
			}

			switch ((FrameType)receivedData[0])
			{
				case FrameType.SINGLE_CHAR:
					return new SingleCharFrame(_linkAddress, receivedData);
				case FrameType.FIXED_FRAME:
					return new FixedFrame(_linkAddress, receivedData);
				case FrameType.NORMAL_FRAME:
					return new NormalFrame(_linkAddress, receivedData);
				case FrameType.EXTENDED_FRAME:
					return new ExtendedFrame(_linkAddress, receivedData);
			}
			throw new InvalidOperationException(Strings.T("Invalid frame type arrived: 0x{0}", receivedData[0].ToString("X2")));
		}
	}
}
