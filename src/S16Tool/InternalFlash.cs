/*
 * Internal flash descriptor: 4 MiB made of 64 pages of 64 KiB, with erasing time 0xdac (3500) and
 * clearing needed. Memory.FileSystemMemory also returns this type.
 */
namespace S16Tool
{
    internal sealed class InternalFlash : Memory
    {
        private const int PAGE_SIZE = 0x10000;
        private const int SIZE = 0x400000;

        private const int ERASING_TIME = 0xdac;

        public const ushort ID = 0x0004;

        public InternalFlash()
            :base(ERASING_TIME, PAGE_SIZE, SIZE, ID, "Internal flash", true)
        {
        }
    }
}
