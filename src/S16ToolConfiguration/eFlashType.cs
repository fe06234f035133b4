namespace S16ToolConfiguration
{
    /// <summary>
    /// The memories of the direct memory access field, in the order of its list; the values are
    /// list indexes, not device memory ids.
    /// </summary>
    public enum eFlashType
    {
        INTERNAL_FLASH = 0,
        EXTERNAL_FLASH = 1,
        CPU_MEMORY = 2,
        CPU_FRAM = 3,
        PS_AD_EEPROM = 4,
        HMI_EEPROM = 5,
        ASIF_EEPROM = 6
    }
}
