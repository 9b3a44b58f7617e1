// Stand-in for Xamarin.Auth.AuthenticatorCompletedEventArgs.
using System;

namespace Xamarin.Auth
{
    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }
}
