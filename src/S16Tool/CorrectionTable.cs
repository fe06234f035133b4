/*
 * Splits a raw byte block into per-channel correction records and decodes one range record into
 * typed fields. CorrectionTable needs exactly 1056 bytes and cuts them into eight consecutive
 * slices of ChannelCorrection.SIZE, handing each to ChannelCorrection; RangeCorrection reads a
 * 32-byte record with BitConverter in machine byte order.
 */
using System;

namespace S16Tool
{
	public class CorrectionTable
	{
		private const int CHANNEL_NUMBER = 8;
		private readonly ChannelCorrection[] channels = new ChannelCorrection[CHANNEL_NUMBER];

		public CorrectionTable(byte[] data)
		{
			if (data.Length != 1056)
			{
				throw new CorrectionException(
					string.Format(Strings.T("Invalid length of correction table. Expected: {0} bytes, but was: {1} bytes"),
						1056, data.Length));
			}

			for (var i = 0; i < CHANNEL_NUMBER; i++)
			{
				var tmp = new byte[ChannelCorrection.SIZE];
				// Each channel gets its own copy of its slice, starting at i *
				// ChannelCorrection.SIZE.
				Array.Copy(data, i * ChannelCorrection.SIZE, tmp, 0, ChannelCorrection.SIZE);
				channels[i] = new ChannelCorrection(tmp);
			}
		}

		public ChannelCorrection[] Channels => channels;
	}

	// for separete correction factors of ranges
	public class RangeCorrection
	{
		private const int SIZE = 32;
		private readonly float ampCorr;
		private readonly float phAngCorr;
		private readonly float nomAnaValue;
		private readonly short nomLsb;
		private readonly short offsetAd;
		private readonly byte mtLossCorr;

		public RangeCorrection(byte[] rawData)
		{
			if (rawData.Length != SIZE)
			{
				throw new CorrectionException(
					string.Format(Strings.T("Invalid length of range array. Expected: {0} bytes, but was: {1} bytes"), SIZE,
						rawData.Length));
			}

			// Layout: floats at offsets 0, 4 and 8, shorts at 12 and 14, one byte at 16; bytes 17
			// to 31 are not read.
			ampCorr = BitConverter.ToSingle(rawData, 0);
			phAngCorr = BitConverter.ToSingle(rawData, 4);
			nomAnaValue = BitConverter.ToSingle(rawData, 8);
			nomLsb = BitConverter.ToInt16(rawData, 12);
			offsetAd = BitConverter.ToInt16(rawData, 14);
			mtLossCorr = rawData[16];
		}

		public float AmpCorr => ampCorr;
		public float PhAngCorr => phAngCorr;
		public float NomAnaValue => nomAnaValue;
		public short NomLSB => nomLsb;
		public short OffsetAD => offsetAd;
		public byte MtLossCorr => mtLossCorr;
	}
}
