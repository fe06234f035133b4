// Stand-in for the EuroGateway and S16 relay hardware (DEVICE.md section 5), not part of the tool.
// One device memory (DEVICE.md 4.9), stored sparsely in 4 KB blocks.
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
    internal sealed class SparseMemory
    {
        private const int Block = 0x1000;
        private readonly Dictionary<long, byte[]> blocks = new Dictionary<long, byte[]>();

        public readonly ushort Id;
        public readonly long Size;
        public readonly int Page;
        public readonly bool IsFlash;
        private readonly byte fill;

        public SparseMemory(ushort id, long size, int page, bool isFlash)
        {
            Id = id;
            Size = size;
            Page = page;
            IsFlash = isFlash;
            fill = isFlash ? (byte)0xFF : (byte)0x00;
        }

        public bool Inside(long address, long count)
        {
            return address >= 0 && count >= 0 && address + count <= Size;
        }

        public byte[] Read(long address, int count)
        {
            var result = new byte[count];
            for (int i = 0; i < count; i++)
            {
                byte[] b;
                long a = address + i;
                result[i] = blocks.TryGetValue(a / Block, out b) ? b[a % Block] : fill;
            }
            return result;
        }

        public void Write(long address, byte[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                long a = address + i;
                byte[] b;
                if (!blocks.TryGetValue(a / Block, out b))
                {
                    b = new byte[Block];
                    for (int k = 0; k < Block; k++)
                        b[k] = fill;
                    blocks[a / Block] = b;
                }
                b[a % Block] = data[offset + i];
            }
        }

        public void Write(long address, byte[] data)
        {
            Write(address, data, 0, data.Length);
        }

        /// <summary>Sets count bytes from address back to the erased value.</summary>
        public void Erase(long address, long count)
        {
            long end = address + count;
            for (long a = address; a < end; a++)
            {
                byte[] b;
                if (a % Block == 0 && a + Block <= end)
                {
                    blocks.Remove(a / Block);
                    a += Block - 1;
                }
                else if (blocks.TryGetValue(a / Block, out b))
                    b[a % Block] = fill;
            }
        }
    }
}
