/*
 * Decodes one fixed 16-byte event record into its raw value bytes, channel index, quality and
 * timestamp.
 */
using System;

namespace S16Tool
{
    public class S16Event
    {
        // Fields  -------------------------------------------------------------------
        public const Int32 LENGTH = 16;
        public readonly byte[] value = new byte[4];
        public readonly UInt16 channelIndex = 0;
        public readonly Int16 quality = 0;
        public readonly DateTime timeStamp;

        // Methods --------------------------------------------------------------
        public S16Event(byte[] data)
        {
            // Input of any other length throws before any decoding.
            if (data.Length != LENGTH)
            {
                throw new ArgumentOutOfRangeException(Strings.T("The event data length is invalid. Expected: {0} bytes, but was: {1} bytes", LENGTH, data.Length));
            }
            Array.Copy(data, 0, value, 0, 4);
            // BitConverter reads these fields in the machine's own byte order.
            channelIndex = BitConverter.ToUInt16(data, 4);
            quality = BitConverter.ToInt16(data, 6);
            // Bytes 8 to 13 give the year after 2000, month, day, hour, minute and second, and
            // bytes 14 and 15 give the milliseconds. Out-of-range values make the DateTime
            // constructor throw.
            timeStamp = new DateTime(2000 + data[8], data[9], data[10], data[11], data[12], data[13], BitConverter.ToInt16(data, 14));
        }

    }
}
