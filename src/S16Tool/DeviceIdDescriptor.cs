/*
 * Exposes the identification fields read from a device as read-only strings, covering system,
 * station, bay, device, configuration, firmware, CPLD, serial and flash details.
 */
namespace S16Tool
{
    public interface DeviceIdDescriptor
    {
        string SystemName { get; }
        string SystemVersion { get; }
        string StationName { get; }
        string BayName { get; }
        string DeviceName { get; }
        string ConfigName { get; }
        string ConfigVersion { get; }
        string ConfigDate { get; }
        string FirmwareVersion { get; }
        string CPLDVersion { get; }
        string SerialNumber { get; }
        string FlashName { get; }
    }
}
