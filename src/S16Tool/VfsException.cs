using System;

namespace S16Tool
{
    /// <summary>
    /// A VFS command or path that cannot be sent; the message is shown to the user.
    /// </summary>
    public class VfsException : Exception
    {
        public VfsException(string message)
            : base(message)
        {
        }
    }
}
