/*
 * Builds HTTP clients whose default Authorization header carries a bearer token taken from the
 * registered authentication service.
 */
using System.Net.Http;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(MiviLio.Services.HttpClientService))]

namespace MiviLio.Services
{
    public class HttpClientService : IHttpClientService
    {
        private readonly IAuthenticationService _authenticationService;
        public HttpClientService()
        {
            _authenticationService = DependencyService.Get<IAuthenticationService>();
        }
        public string GetAuthorizationToken()
        {
            return $"Bearer {_authenticationService.GetToken()}";
        }

        /// <summary>
        /// Each call creates a new HttpClient and reads the token at that moment, so a refreshed
        /// token reaches clients created afterwards.
        /// </summary>
        public HttpClient GetClient()
        {
            return new HttpClient()
            {
                DefaultRequestHeaders = { { "Authorization", GetAuthorizationToken() } }
            };
        }
    }
}
