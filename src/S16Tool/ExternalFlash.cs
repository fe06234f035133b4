/*
 * External flash descriptor: 16 MiB made of 256 pages of 64 KiB, with erasing time 0xdac (3500)
 * and clearing needed.
 */
namespace S16Tool
{
    internal sealed class ExternalFlash : Memory
    {
        private const int PAGE_SIZE = 0x10000;
        private const int SIZE = 0x1000000;

        private const int ERASING_TIME = 0xdac;

        public const ushort ID = 0x0002;

        public ExternalFlash()
            :base(ERASING_TIME, PAGE_SIZE, SIZE, ID, "External flash", true)
        {
        }
    }
}
