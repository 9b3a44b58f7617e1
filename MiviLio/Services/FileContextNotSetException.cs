/*
 * Defines a serializable exception with no custom message or data, relying on the base exception's
 * defaults.
 */
using System;

namespace MiviLio.Services
{
    [Serializable()]
    public class FileContextNotSetException : System.Exception
    {
        public FileContextNotSetException() : base() { }
        /// <summary>
        /// Lets runtime serialization rebuild the exception from stored data.
        /// </summary>
        protected FileContextNotSetException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
