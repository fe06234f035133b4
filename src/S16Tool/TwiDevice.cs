/*
 * Base for memories on the TWI bus: 128-byte pages, erasing time 2000 and no clearing needed.
 * Subclasses supply the size, ID and name.
 */
namespace S16Tool
{
    internal abstract class TwiDevice : Memory
    {
        private const int ERASING_TIME = 2000;
        private const int TWI_PAGE_SIZE = 128;

        protected TwiDevice(int size, ushort id, string name)
            :base(ERASING_TIME, TWI_PAGE_SIZE, size, id, name, false)
        {
        }
    }
}
