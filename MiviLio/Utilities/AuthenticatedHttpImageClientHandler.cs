/*
 * Adds an Authorization header to each HTTP request sent through this handler, using a token read
 * from the HTTP client service at send time.
 */
using MiviLio.Services;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiviLio.Utilities
{
    public class AuthenticatedHttpImageClientHandler : HttpClientHandler
    {
        public AuthenticatedHttpImageClientHandler() : base()
        {
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The service is resolved on every send, so each request carries whatever token the
            // service returns at that moment.
            var httpClientService = DependencyService.Get<IHttpClientService>();
            request.Headers.Add("Authorization", httpClientService.GetAuthorizationToken());

            return base.SendAsync(request, cancellationToken);
        }
    }
}
