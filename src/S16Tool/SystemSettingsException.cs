/*
 * Exception carrying only a message, so callers can catch it apart from other exception types.
 */
using System;

namespace S16Tool
{
    sealed class SystemSettingsException : Exception
    {

        // Methods -------------------------------------------------
        public SystemSettingsException(String message) : 
            base(message)
        {
        }

    }
}
