/*
 * Converts the parameter lines to and from the binary parameter file. Serialize writes a 4-byte
 * total length, the device properties, one value per line and a 2-byte XOR checksum. Deserialize
 * and CheckValues check the file length and the device header, then read 4-byte values from byte
 * 128 onward in the same line order, either storing them or comparing them.
 */
using System;
using System.Collections.Generic;

namespace S16Tool
{
    public class Parameters
    {
        private const int PARAMETERS_HEADER_LENGTH = 128;
        private const int PARAMETERS_CHK_LENGTH = 2;

        public static byte[] Serialize(DeviceInfo deviceInfo, List<Line> allParameters)
        {
            // Sorting fixes the value order that Deserialize and CheckValues rely on. It also
            // reorders the caller's list.
            allParameters.Sort(new CompareLinesByTypeAndIndex());

            List<byte> parameterData = new List<byte>(deviceInfo.SerializeProperties());
            foreach (Line l in allParameters)
            {
                parameterData.AddRange(l.SerializeValue());
            }

            // The length counts the 4 length bytes and the 2 checksum bytes: 124 property bytes
            // plus 10 values make 164, stored as 170. For the result to be read back, the prefix
            // and the properties together must fill the 128-byte header, and each value must be 4
            // bytes. The checksum then also covers the length prefix.
            parameterData.InsertRange(0, BitConverter.GetBytes(parameterData.Count + 6));
            parameterData.AddRange(CalculateChecksum(parameterData.ToArray()));

            return parameterData.ToArray();
        }

        public static bool Deserialize(byte[] paramBytes, DeviceInfo deviceInfo, List<Line> allParameters)
        {
            if (!CheckFile(paramBytes, allParameters))
            {
                return false;
            }

            if (!deviceInfo.CheckHeader(paramBytes))
            {
                return false;
            }

            allParameters.Sort(new CompareLinesByTypeAndIndex());
            int i = PARAMETERS_HEADER_LENGTH;

            foreach (Line l in allParameters)
            {
                byte[] value = new byte[4];
                // Each line takes the next 4 bytes, in the order set by the sort.
                Array.Copy(paramBytes, i, value, 0, 4);
                i += 4;
                l.DeserializeValue(value);
            }

            return true;
        }

        public static bool CheckValues(byte[] paramBytes, DeviceInfo deviceInfo, List<Line> allParameters)
        {
            if (!CheckFile(paramBytes, allParameters))
            {
                return false;
            }

            if (!deviceInfo.CheckHeader(paramBytes))
            {
                return false;
            }

            allParameters.Sort(new CompareLinesByTypeAndIndex());
            int i = PARAMETERS_HEADER_LENGTH;

            foreach (Line l in allParameters)
            {
                byte[] value = new byte[4];
                Array.Copy(paramBytes, i, value, 0, 4);
                i += 4;
                if (!l.IsTheSameValue(value))
                {
                    return false;
                }
            }

            return true;
        }

        private static byte[] CalculateChecksum(byte[] data)
        {
            ushort sum = 0;
            // XORs big-endian 16-bit words and returns the high byte first, so 12 34 00 01 gives
            // 0x1235, returned as 12 35. The data length must be even, because each step reads two
            // bytes.
            for (int i = 0; i < data.Length; i = i + 2)
            {
                ushort sect = Convert.ToUInt16(data[i] * 256 + data[i + 1]);
                sum ^= sect;
            }

            return new byte[] { (byte)(sum / 256), (byte)(sum % 256) };
        }

        private static bool CheckFile(byte[] paramBytes, List<Line> allParameters)
        {

            int linesCount = allParameters.Count;
            // Example: 10 lines need 128 + 40 + 2 = 170 bytes.
            int parameterFileLength = PARAMETERS_HEADER_LENGTH + linesCount * 4 + PARAMETERS_CHK_LENGTH;
            if (paramBytes.Length != parameterFileLength)
            {
                Log.General(Strings.T("Invalid length of binary parameter file.")
                                + " "
                                + Strings.T("Expected {0} bytes, but was {1} bytes.",
                                            parameterFileLength,
                                            paramBytes.Length));
                return false;
            }

            return true;
        }
    }
}
