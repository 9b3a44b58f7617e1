using System;

namespace MiviLio.Entities
{
    /// <summary>
    /// The server failed on the call (500).
    /// </summary>
    public class ServerException : Exception
    {
        public ServerException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}
