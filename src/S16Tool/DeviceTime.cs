/*
 * Holds a DateTime and converts it to and from a 10-byte device layout: two millisecond bytes with
 * the low byte first, then second, minute, hour, day, day of week, month, year minus 2000, and a
 * final zero byte.
 */
using System;

namespace S16Tool
{
	public class DeviceTime
	{
		private DateTime time;

		public DeviceTime(DateTime ITime)
		{
			time = ITime;
		}

		public DeviceTime(byte[] TimeBytes)
		{
			time = new DateTime(TimeBytes[8] + 2000, TimeBytes[7], TimeBytes[5], TimeBytes[4], TimeBytes[3], TimeBytes[2], TimeBytes[1] * 256 + TimeBytes[0]);
		}

		public byte[] bTime
		{
			get
			{
				return new byte[]
				{
					(byte)(time.Millisecond ^ 256),
					(byte)(time.Millisecond / 256),
					(byte)time.Second,
					(byte)time.Minute,
					(byte)time.Hour,
					(byte)time.Day,
					(byte)time.DayOfWeek,
					(byte)time.Month,
					(byte)(time.Year - 2000),
					0
				};
			}
		}

		public DateTime dtTime
		{
			get { return time; }
		}
	}
}
