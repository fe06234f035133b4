/*
 * Base for the 24C64 EEPROM memories, fixing their size at 8192 bytes, which is 64 TWI pages of
 * 128 bytes.
 */
namespace S16Tool
{
    internal abstract class Eeprom24C64 : TwiDevice
    {
        private const int SIZE = 8192;
        protected Eeprom24C64(ushort id, string name)
            :base(SIZE, id, name)
        {
        }
    }
}
