/*
 * Exception that carries a message about descriptor text that failed a check or could not be
 * parsed.
 */
namespace S16Tool {
    using System;

    public class DescriptorException : Exception {
        public DescriptorException(string message) : base(message) { }
    }
}
