/*
 * An 8192-byte 24C64 EEPROM memory with its own ID, which Memory.CreateById returns for that ID.
 */
namespace S16Tool
{
    internal sealed class AsifEeprom : Eeprom24C64
    {
        public const ushort ID = 0xFEA6;

        public AsifEeprom()
            :base(ID, "ASIF 24C64")
        {
        }
    }
}
