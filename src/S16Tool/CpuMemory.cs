/*
 * CPU memory descriptor with int.MaxValue as its size, 256-byte pages from
 * S16MemoryMap.PAGE_BOUNDARY, erasing time 0x7d0 (2000) and no clearing needed.
 */
namespace S16Tool
{
    internal sealed class CpuMemory : Memory
    {
        public const ushort ID = 0xFF00;

        private const int SIZE = 0x7fffffff;
        private const int ERASING_TIME = 0x7d0;

        public CpuMemory()
            :base(ERASING_TIME, S16MemoryMap.PAGE_BOUNDARY, SIZE, ID, "CPU memory", false)
        {
        }
    }
}
