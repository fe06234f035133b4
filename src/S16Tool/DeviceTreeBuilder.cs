/*
 * Declares loading config and settings descriptors from file paths and building a ConfigTree from
 * a config.
 */
using System.Xml.Serialization;

namespace S16Tool
{
    public interface DeviceTreeBuilder
    {
        ConfigDescriptor DeserializeConfig(string path);
        SettingsDescriptor DeserializeSettings(string path);
        ConfigTree BuildConfigTree(ConfigDescriptor config);
    }
}
