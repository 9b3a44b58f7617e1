/*
 * Hands out the shared HttpClient and the authorization token to send with requests.
 */
using System.Net.Http;

namespace MiviLio.Services
{
    public interface IHttpClientService
    {
        HttpClient GetClient();
        string GetAuthorizationToken();
    }
}
