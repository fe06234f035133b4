/*
 * Exceptions for faults in the device descriptor file. Every message gets a fixed prefix, and the
 * missing-attribute case builds its message from the attribute name.
 */
namespace S16Tool
{
    using System;

    public class DeviceTreeException : Exception {
        public DeviceTreeException(string message) : base("Error in device descriptor file: " + message) { }
    }

    public class MissingAttributeException : DeviceTreeException {
        public MissingAttributeException(string attributeName)
            : base(string.Format("{0} attribute is missing", attributeName)) { }
    }
}
