// Stand-in for Xamarin.Auth.OAuth2Authenticator (authorization code flow): builds the authorize URL
// with a fresh state, takes the redirect in OnPageLoading, redeems the code at the token endpoint
// and raises Completed or Error on the main thread.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Auth
{
    public class OAuth2Authenticator
    {
        private readonly string clientId;
        private readonly string clientSecret;
        private readonly string scope;
        private readonly Uri authorizeUrl;
        private readonly Uri redirectUrl;
        private readonly Uri accessTokenUrl;
        private readonly GetUsernameAsyncFunc getUsernameAsync;
        private string requestState;

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null, bool isUsingNativeUI = false)
        {
            // Checks no arguments, whereas Xamarin.Auth throws when clientId is empty or
            // authorizeUrl is null.
            this.clientId = clientId;
            this.clientSecret = clientSecret;
            this.scope = scope;
            this.authorizeUrl = authorizeUrl;
            this.redirectUrl = redirectUrl;
            this.accessTokenUrl = accessTokenUrl;
            this.getUsernameAsync = getUsernameAsync;
            IsUsingNativeUI = isUsingNativeUI;
        }

        public bool IsUsingNativeUI { get; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        /// <summary>The authorize URL with a new state; the redirect must bring that state back.</summary>
        public Task<Uri> GetInitialUrlAsync()
        {
            requestState = Guid.NewGuid().ToString("N");
            var url = authorizeUrl.AbsoluteUri + (authorizeUrl.Query.Length > 0 ? "&" : "?")
                + "client_id=" + Uri.EscapeDataString(clientId)
                + "&redirect_uri=" + Uri.EscapeDataString(redirectUrl.OriginalString)
                + "&response_type=code"
                + "&scope=" + Uri.EscapeDataString(scope ?? string.Empty)
                + "&state=" + requestState;
            return Task.FromResult(new Uri(url));
        }

        /// <summary>A page (the redirect) loads: a redirect to redirectUrl ends the sign-in.</summary>
        public void OnPageLoading(Uri url)
        {
            if (!string.Equals(url.Scheme, redirectUrl.Scheme, StringComparison.OrdinalIgnoreCase)
                || !string.Equals(url.AbsolutePath, redirectUrl.AbsolutePath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            var query = ParseQuery(url.Query);
            query.TryGetValue("state", out var state);
            if (query.TryGetValue("error", out var error))
            {
                RaiseError(new AuthenticatorErrorEventArgs("OAuth error = " + error));
            }
            else if (requestState == null || state != requestState)
            {
                RaiseError(new AuthenticatorErrorEventArgs("Invalid state from server. Possible forgery!"));
            }
            else if (!query.TryGetValue("code", out var code))
            {
                RaiseError(new AuthenticatorErrorEventArgs("Expected code in response, but did not receive one."));
            }
            else
            {
                requestState = null;
                RedeemCodeAsync(code);
            }
        }

        private async void RedeemCodeAsync(string code)
        {
            try
            {
                // The token endpoint (Google's, a stand-in here) trades the code for a token.
                var token = GoogleSignIn.RedeemCode(accessTokenUrl, code, clientId, clientSecret, out var email);
                if (token == null)
                {
                    throw new AuthException("The token endpoint refused the code (invalid_grant).");
                }
                // Holds only access_token, whereas Xamarin.Auth puts every field of the token
                // endpoint's JSON answer into the account's properties.
                var properties = new Dictionary<string, string> { { "access_token", token } };
                // Without getUsernameAsync, this stub names the account by the signed-in email,
                // whereas Xamarin.Auth gives an empty user name.
                var username = getUsernameAsync == null ? email : await getUsernameAsync(properties);
                var account = new Account(username, properties);
                Post(() => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account)));
            }
            catch (Exception exception)
            {
                RaiseError(new AuthenticatorErrorEventArgs(exception));
            }
        }

        private void RaiseError(AuthenticatorErrorEventArgs args) => Post(() => Error?.Invoke(this, args));

        private static void Post(Action action)
        {
            if (Phone.Main == null) action();
            else Phone.Main.Post(action);
        }

        internal static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                var key = Uri.UnescapeDataString(equals < 0 ? part : part.Substring(0, equals));
                result[key] = equals < 0 ? string.Empty : Uri.UnescapeDataString(part.Substring(equals + 1).Replace('+', ' '));
            }
            return result;
        }
    }
}
