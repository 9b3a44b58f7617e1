// Stand-in for Google's sign-in (the browser page at the authorize URL and the token endpoint).
// It answers for the device's account (Android.StandIn.Phone.Account) by sending the redirect URI,
// with a code or error=access_denied, to the activity whose intent filter takes it.
using System;
using System.Collections.Generic;
using System.Text;
using Android.StandIn;

namespace Xamarin.Auth
{
    internal static class GoogleSignIn
    {
        private const string AuthorizeUrl = "https://accounts.google.com/o/oauth2/auth";
        private static readonly HashSet<string> IssuedCodes = new HashSet<string>();

        /// <summary>The sign-in page as a site of the device's browser.</summary>
        public static bool Open(string url)
        {
            if (!url.StartsWith(AuthorizeUrl, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var query = OAuth2Authenticator.ParseQuery(new Uri(url).Query);
            if (!query.TryGetValue("redirect_uri", out var redirectUri) || !query.TryGetValue("client_id", out _))
            {
                return true; // Google shows an error page; nothing comes back to the app.
            }
            query.TryGetValue("state", out var state);
            string answer;
            var email = Phone.Account;
            if (string.IsNullOrEmpty(email))
            {
                answer = "error=access_denied";
            }
            else
            {
                var code = Base64Url(email);
                lock (IssuedCodes) IssuedCodes.Add(code);
                answer = "code=" + code;
            }
            var redirect = redirectUri + (redirectUri.Contains("?") ? "&" : "?") + answer + "&state=" + Uri.EscapeDataString(state ?? string.Empty);
            Phone.Main.Post(() => Android.App.Application.Context.StartActivity(
                new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(redirect))
                    .AddFlags(Android.Content.ActivityFlags.NewTask)));
            return true;
        }

        /// <summary>
        /// The token endpoint: a code it issued, once, gives the access token "gat." + code, which names
        /// the account (the Backend decodes it the same way); otherwise null.
        /// </summary>
        public static string RedeemCode(Uri accessTokenUrl, string code, string clientId, string clientSecret, out string email)
        {
            email = null;
            if (!accessTokenUrl.Host.EndsWith("googleapis.com", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(clientId))
            {
                return null;
            }
            lock (IssuedCodes)
            {
                if (!IssuedCodes.Remove(code)) return null;
            }
            var base64 = code.Replace('-', '+').Replace('_', '/');
            email = Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
            return "gat." + code;
        }

        private static string Base64Url(string text) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
