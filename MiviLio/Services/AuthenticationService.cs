/*
 * Signs a user in through an OAuth2 flow, trades the resulting access token with the app's
 * authentication web service for a session token and profile, and keeps both in the platform
 * account store. Login stores the callbacks and application password, then hands the authenticator
 * to a native presenter; the authenticator's Completed or Error event later resolves to one of
 * those callbacks. On success the service's answer is written into the stored account, which
 * GetToken, GetUser and IsInRole read back, caching the token and roles in fields. SignOut clears
 * those caches, tells the server when connected, and deletes every stored account.
 */
using MiviLio.Entities;
using MiviLio.Resx;
using PeldaRen.Entities.Shared.Endpoint;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Essentials;
using Xamarin.Forms;
using User = PeldaRen.Entities.Shared.Endpoint.User;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Services.AuthenticationService))]

namespace MiviLio.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly AccountStore store;
        private readonly OAuth2Authenticator Authenticator;
        /// <summary>
        /// Replaced on each Login call, so only the latest pair of callbacks hears the outcome of a
        /// sign-in.
        /// </summary>
        private Action<User> SignInSuccess;
        private Action<string, Exception> SignInFailure;
        /// <summary>
        /// Held from Login until the Completed event needs it for the token exchange.
        /// </summary>
        private string _applicationPassword;
        /// <summary>
        /// Null means not loaded yet; IsInRole fills it from the stored account and SignOut resets
        /// it.
        /// </summary>
        private string[] _roles;
        /// <summary>
        /// A null or empty value makes GetToken read the token again from the stored account.
        /// </summary>
        private string Token;
        
        private Account GetAccount()
        {
            // Only the first account stored under the application name is ever used.
            var accounts = store.FindAccountsForService(AppResources.ApplicationName);
            if (accounts == null)
            {
                return null;
            }

            return accounts.FirstOrDefault();
        }

        public string GetToken()
        {
            if (string.IsNullOrEmpty(Token))
            {
                var account = GetAccount();
                if (account == null)
                {
                    return null;
                }
                // Reads the "Token" entry that GetUserDataFromAuthenticationResult writes, and
                // caches it for later calls.
                Token = account?.Properties?["Token"];
            }

            return Token;
        }

        /// <summary>
        /// A token of only whitespace counts as signed out.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrWhiteSpace(GetToken());

        public async Task SignOut()
        {
            // Cleared first so the next IsInRole reloads roles instead of using the old user's.
            _roles = null;

            if (WebServiceBase.IsConnected)
            {
                // Offline, the server is not told, but local state below is still cleared.
                await DependencyService.Get<IService>().SignOff(true);
            }

            Token = null;

            // Every account for the application name is deleted, not just the one GetAccount
            // returns.
            var accounts = store.FindAccountsForService(AppResources.ApplicationName);
            foreach (var account in accounts)
            {
                store.Delete(account, AppResources.ApplicationName);
            }
        }

        public async Task<AuthenticationResult> GetAuthenticationResult(string oAuthToken, string applicationPassword)
        {
            var authenticationRequest = ConstructRequest(oAuthToken, applicationPassword);

            return await GetAuthenticationResult(authenticationRequest);
        }

        private async Task<AuthenticationResult> GetAuthenticationResult(AuthenticationRequest authenticationRequest)
        {
            var httpClientService = DependencyService.Get<IHttpClientService>();
            using (var client = httpClientService.GetClient())
            {
                var httpContent = new StringContent(JsonConvert.SerializeObject(authenticationRequest), Encoding.UTF8, "application/json");
                using (var response = await client.PostAsync(Utilities.Constants.WebService.Authenticate, httpContent))
                {
                    AuthenticationResult result = null;
                    try
                    {
                        result = JsonConvert.DeserializeObject<AuthenticationResult>(await response.Content.ReadAsStringAsync());
                    }
                    catch (Exception exception)
                    {
                        // A body that is not valid JSON for the result type is wrapped, keeping
                        // the parse error as the inner exception.
                        throw new AuthenticationException(AppResources.AuthenticationException, exception);
                    }
                    // A body that parses to null, such as an empty one, fails here as well.
                    if (!response.IsSuccessStatusCode || result?.Success != true)
                    {
                        // The server's own exception text is appended; when the result is null the
                        // message ends with an empty suffix.
                        throw new AuthenticationException(AppResources.AuthenticationException + ": " + result?.Exception);
                    }
                    return result;
                }
            }
        }

        private AuthenticationRequest ConstructRequest(string oAuthToken, string applicationPassword)
        {
            // Besides both secrets, the request describes the device and the current thread's
            // language.
            return new AuthenticationRequest()
            {
                OAuthToken = oAuthToken,
                AppPassword = applicationPassword,
                DeviceManufacturer = DeviceInfo.Manufacturer,
                DeviceModel = DeviceInfo.Model,    
                DeviceName = DeviceInfo.Name,
                DevicePlatform = DeviceInfo.Platform.ToString(),
                DeviceType = DeviceInfo.DeviceType.ToString(),
                LanguageCode = Utilities.LanguageUtility.GetThreadLanguageCode(),
                Idiom = DeviceInfo.Idiom.ToString(),
                OsVersion = DeviceInfo.VersionString
            };
        }

        public void OnPageLoading(Uri uri)
        {
            // Passes each loading URI, such as the redirect, to the authenticator so it can
            // continue the OAuth2 flow.
            Authenticator.OnPageLoading(uri);
        }

        public User GetUser()
        {
            var account = GetAccount();
            // An account without properties is treated as no signed-in user.
            if (account?.Properties == null || account.Properties.Count == 0)
            {
                return null;
            }
            // These indexers need every key below, which GetUserDataFromAuthenticationResult
            // writes together.
            return new User
            {
                Name = account.Properties["Name"],
                GivenName = account.Properties["GivenName"],
                SurName = account.Properties["SurName"],
                Email = account.Properties["Email"],
                Picture = account.Properties["Picture"],
                Roles = GetRoles(account)
            };
        }

        private string[] GetRoles(Account account)
        {
            // For example "admin,editor" gives ["admin", "editor"]; a missing or blank entry gives
            // an empty array. Parts are not trimmed, so "a, b" yields " b".
            return !account.Properties.ContainsKey("Roles") || string.IsNullOrWhiteSpace(account.Properties["Roles"])
                ? new string[] { }
                : account.Properties["Roles"].Split(',');
        }

        private async Task<User> GetUserDataFromAuthenticationResult(Account account, string applicationPassword)
        {
            // The access token is the one the OAuth2 provider put into the account handed to
            // Completed.
            var authorisationResult = await GetAuthenticationResult(account.Properties["access_token"], applicationPassword);

            // A null list becomes empty so string.Join below stores "" and GetRoles later returns
            // an empty array.
            if (authorisationResult.User.Roles == null)
            {
                authorisationResult.User.Roles = new string[0];
            }

            // Add throws on an existing key, so this relies on a fresh account that has none of
            // these entries yet.
            account.Properties.Add("Token", authorisationResult.User.Token);
            account.Properties.Add("Name", authorisationResult.User.Name ?? string.Empty);
            account.Properties.Add("GivenName", authorisationResult.User.GivenName ?? string.Empty);
            account.Properties.Add("SurName", authorisationResult.User.SurName ?? string.Empty);
            account.Properties.Add("Email", authorisationResult.User.Email);
            account.Properties.Add("Picture", authorisationResult.User.Picture ?? string.Empty);
            account.Properties.Add("Roles", string.Join(",", authorisationResult.User.Roles));

            // Saved under the application name, which GetAccount searches.
            store.Save(account, AppResources.ApplicationName);

            Token = authorisationResult.User.Token;

            return authorisationResult.User;
        }

        public AuthenticationService()
        {
            // Runs without a client secret and with the native UI, always redirecting to the
            // Android redirect address.
            Authenticator = new OAuth2Authenticator(
                clientId: Utilities.Constants.Authentication.ClientID,
                clientSecret: null,
                scope: Utilities.Constants.Authentication.Scope,
                authorizeUrl: new Uri(Utilities.Constants.Authentication.AuthorizeUrl),
                redirectUrl: new Uri(Utilities.Constants.Authentication.AndroidRedirectUrl),
                accessTokenUrl: new Uri(Utilities.Constants.Authentication.AccessTokenUrl),
                getUsernameAsync: null,
                isUsingNativeUI: true);

            // Handlers are attached once per instance and serve every later Login.
            Authenticator.Completed += Authenticator_Completed;
            Authenticator.Error += Authenticator_Error;

            store = AccountStore.Create();
        }

        public void Login(string applicationPassword, Action<User> signInSuccess, Action<string, Exception> signInFailure)
        {
            SignInSuccess = signInSuccess;
            SignInFailure = signInFailure;
            _applicationPassword = applicationPassword;
            // A new presenter is made for each attempt while the one authenticator is reused.
            var presenter = new OAuthLoginPresenter();
            presenter.Login(Authenticator);
        }

        private void Authenticator_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            // Forwards the authenticator's message and exception unchanged.
            SignInFailure?.Invoke(e.Message, e.Exception);
        }

        private void Authenticator_Completed(object sender, AuthenticatorCompletedEventArgs e)
        {
            // A cancelled sign-in completes without an account.
            if (!e.IsAuthenticated)
            {
                // Reported with the generic message and no exception, so callers cannot tell
                // cancellation from refusal.
                SignInFailure?.Invoke(AppResources.AuthenticationException, null);
                return;
            }

            try
            {
                // Blocks this handler until the exchange and save finish; any failure arrives
                // wrapped in an AggregateException through Result.
                var user = Task.Run(async () => await GetUserDataFromAuthenticationResult(e.Account, _applicationPassword)).Result;

                SignInSuccess?.Invoke(user);
            }
            catch (AggregateException exception) when (exception.InnerExceptions != null && exception.InnerExceptions.Count == 1)
            {
                // A single inner exception is unwrapped so the callback receives, for example, the
                // AuthenticationException itself.
                SignInFailure?.Invoke(exception.InnerExceptions[0].ToString(), exception.InnerExceptions[0]);
            }
            catch (Exception exception)
            {
                // Anything else, including an AggregateException holding several inner exceptions,
                // is passed whole.
                SignInFailure?.Invoke(exception.ToString(), exception);
            }
 
        }

        public bool IsInRole(string roleName)
        {
            // Roles load once from the stored account; with no user the field stays null and the
            // next call tries again.
            if (_roles == null)
            {
                var user = GetUser();
                if (user != null)
                {
                    _roles = user.Roles;
                }
            }
            // The match is exact and case-sensitive, so "Admin" does not match "admin".
            return _roles == null ? false : _roles.Contains(roleName);
        }
    }
}
