/*
 * Exception that only passes its message to the base Exception.
 */
using System;

namespace S16Tool
{
    public class EventsException : Exception
    {
        public EventsException(string message)
            : base(message)
        {
        }
    }
}
