/*
 * Splits the on-line data stream into typed blocks and turns each block into display strings.
 * SeparateTypes cuts the byte list at each 0xCD 0xAB marker pair. GetTypeAndFillValueList reads a
 * block's type and length header and formats the payload according to its type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace S16Tool
{
    internal static class Online
    {
        public const int INVALIDATION_INTERVAL_MILLISECONDS = 1500;

        public static List<List<byte>> SeparateTypes(List<byte> onlineData)
        {
            int oldN = 0;
            int n = 0;
            int i = -1;

            List<List<byte>> separatedTypeValues = new List<List<byte>>();
            // An empty input list returns no blocks.
            while (oldN < onlineData.Count)
            {
                n = onlineData.Count - 1;
                for (int j = oldN; j < (onlineData.Count - 1); j++)
                {
                    // Trace: [1, 2, 0xCD, 0xAB, 3, 4] gives the block [1, 2]. The scan then
                    // resumes at index 4, and the rest, [3, 4], becomes the last block; the marker
                    // bytes are never included.
                    if ((onlineData[j] == 0xCD) & (onlineData[j + 1] == 0xAB))
                    {
                        n = j - 1;
                        i++;
                        break;
                    }

                    if (j == (onlineData.Count - 2))
                    {
                        n = j + 1;
                    }
                }

                separatedTypeValues.Add(onlineData.GetRange(oldN, n - oldN + 1));
                oldN = n + 3;
            }

            return separatedTypeValues;
        }

        public static bool GetTypeAndFillValueList(byte[] typeData, out int type, out string[] valueList)
        {
            type = 0;
            valueList = new string[0];

            if (typeData.Length < 4)
            {
                Log.General(Strings.T("Online type data must be at least 4 bytes long, but was {0} bytes", typeData.Length));
                return false;
            }

            // Header: bytes 0-1 hold the type and bytes 2-3 the payload length, each
            // little-endian, so 0x2C 0x01 is 300. The payload must fill the rest of the block
            // exactly.
            int dataLength = typeData[2] + typeData[3] * 256;
            if (dataLength + 4 != typeData.Length)
            {
                Log.General(Strings.T("Invalid online type data length. Expected {0} bytes, but was {1} bytes", dataLength + 4, typeData.Length));
                return false;
            }

            type = typeData[0] + typeData[1] * 256;
            // These types hold 4-byte values, so the count is the byte length divided by 4,
            // dropping any remainder. Other types give one value per byte. Types not listed in the
            // switch leave null entries.
            if ((type == 8) || (type == 305) || (type == 3004))
            {
                dataLength /= 4;
            }

            valueList = new string[dataLength];
            for (int i = 0; i < dataLength; ++i)
            {
                switch (type)
                {
                    case 1:
                    case 213:
                    case 3002:
                    case 3003:
                    case 3005:
                        valueList[i] = typeData[4 + i].ToString();
                        break;
                    case 305:
                        {
                            // Value i starts at byte 4 + 4i, right after the header. For example,
                            // a type 8 block with length 8 yields two values read at offsets 4 and
                            // 8, in the machine's byte order.
                            float value = BitConverter.ToSingle(typeData, (i + 1) * 4);
                            valueList[i] = Convert.ToString(value, CultureInfo.InvariantCulture);
                            break;
                        }
                    case 8:
                        {
                            uint value = BitConverter.ToUInt32(typeData, (i + 1) * 4);
                            valueList[i] = value.ToString();
                            break;
                        }
                    case 3004:
                        {
                            int value = BitConverter.ToInt32(typeData, (i + 1) * 4);
                            valueList[i] = value.ToString();
                            break;
                        }
                }
            }

            return true;
        }
    }
}
