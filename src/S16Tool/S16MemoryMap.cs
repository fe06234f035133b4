namespace S16Tool
{
    /// <summary>
    /// Fixed address layout of the device.
    /// </summary>
    internal abstract class S16MemoryMap
    {
        // all lengths are in bytes
        public const int FILESYSTEM_STARTADDRESS = 0x1B0000; // start address of complete filesystem memory area
        public const int FIRMWARE_START_ADDRESS = 0;
        public const int FIRMWARE_SPACE = 0x100000;         // length of complete software memory area for firmware
        public const int FILESYSTEM_SPACE = 0x40000;         // length of complete software memory area for filesystem
        public const int PAGE_BOUNDARY = 0x100;
    }
}
