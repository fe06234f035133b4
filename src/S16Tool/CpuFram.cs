/*
 * A 512-byte TWI memory, which Memory.CreateById returns for its ID.
 */
namespace S16Tool
{
    internal sealed class CpuFram : TwiDevice
    {
        public const ushort ID = 0xFEAC;
        private const int SIZE = 512;

        public CpuFram()
            :base(SIZE, ID, "CPU FRAM")
        {
        }
    }
}
