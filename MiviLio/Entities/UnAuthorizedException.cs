using System;

namespace MiviLio.Entities
{
    /// <summary>
    /// The server refused the call (401).
    /// </summary>
    public class UnAuthorizedException : Exception
    {
        public UnAuthorizedException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}
