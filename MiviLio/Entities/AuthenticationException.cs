using System;

namespace MiviLio.Entities
{
    /// <summary>
    /// Signing in at the server failed.
    /// </summary>
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message) { }
        public AuthenticationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
