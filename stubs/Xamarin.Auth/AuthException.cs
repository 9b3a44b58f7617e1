// Stand-in for Xamarin.Auth.AuthException.
using System;

namespace Xamarin.Auth
{
    public class AuthException : Exception
    {
        public AuthException(string message)
            : base(message)
        {
        }
    }
}
