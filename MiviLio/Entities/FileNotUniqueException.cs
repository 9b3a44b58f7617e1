using System;

namespace MiviLio.Entities
{
    /// <summary>
    /// The server already holds content with the same hash.
    /// </summary>
    public class FileNotUniqueException : Exception
    {
        public FileNotUniqueException() : base() { }
        public FileNotUniqueException(string message) : base(message) { }
    }
}
