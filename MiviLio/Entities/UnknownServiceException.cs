using System;

namespace MiviLio.Entities
{
    /// <summary>
    /// An exception the server reported that the app has no type for.
    /// </summary>
    public class UnknownServiceException : Exception
    {
        public UnknownServiceException(string message) : base(message) { }
    }
}
