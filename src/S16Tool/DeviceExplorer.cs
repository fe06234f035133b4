/*
 * Searches for devices and returns each one found as a list.
 */
using System.Collections.Generic;

namespace S16Tool
{
    public interface DeviceExplorer
    {
        List<Device> Discover();
    }
}
