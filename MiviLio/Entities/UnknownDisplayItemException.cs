using System;

namespace MiviLio.Entities
{
    /// <summary>
    /// A list item of a type no cell template shows.
    /// </summary>
    public class UnknownDisplayItemException : Exception
    {
        public UnknownDisplayItemException(string message) : base(message) { }
    }
}
