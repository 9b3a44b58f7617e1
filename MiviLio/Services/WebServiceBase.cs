/*
 * Shared HTTP plumbing for web service clients: a subclass supplies the base URL, and every
 * request helper appends the calling member's name, so a public method's name is its endpoint. GET
 * helpers return the body text or the response, POST helpers return status code and body, and the
 * typed helpers deserialize JSON with Newtonsoft. An HttpRequestException whose message contains
 * 401 or 500 is rethrown as UnAuthorizedException or ServerException; other failures pass through
 * unchanged.
 */
namespace MiviLio.Services
{
    using MiviLio.Entities;
    using MiviLio.Utilities;
    using System;
    using System.Net.Http;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading.Tasks;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public abstract class WebServiceBase
    {
        #region members

        private const string ErrorCodeUnauthorized = "401";
        private const string ErrorCodeServer = "500";
        #endregion

        public abstract string GetBaseUrl();

        /// <summary>
        /// Plain concatenation, so the base URL has to carry its own trailing separator; method
        /// name and query string are appended as-is.
        /// </summary>
        protected string GetMethodUrl([CallerMemberName] string methodName = "")
        {
            return GetBaseUrl() + methodName;
        }

        /// <summary>
        /// True only with full internet access; none of the request helpers here consult it.
        /// </summary>
        public static bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        private HttpClient GetClient()
        {
            var client = DependencyService.Get<IHttpClientService>().GetClient();
            client.DefaultRequestHeaders.Add("Accept", "application/json");

            return client;
        }        

        protected async Task<string> GetString([CallerMemberName] string methodName = "")
        {
            try
            {
                // GetStringAsync throws on a non-success status, which is what the filters below
                // inspect.
                return await this.GetClient().GetStringAsync(GetMethodUrl(methodName));
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeUnauthorized))
            {
                throw new UnAuthorizedException(x);
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeServer))
            {
                throw new ServerException(x);
            }
        }

        protected async Task<HttpResponseMessage> Get([CallerMemberName] string methodName = "")
        {
            try
            {
                // GetAsync hands error statuses back in the response instead of throwing, so
                // callers must check the status themselves.
                return await this.GetClient().GetAsync(GetMethodUrl(methodName));
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeUnauthorized))
            {
                throw new UnAuthorizedException(x);
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeServer))
            {
                throw new ServerException(x);
            }
        }

        protected async Task<HttpResponseMessage> GetWithParameters(string parameters, [CallerMemberName] string methodName = "")
        {
            try
            {
                // Query appended after the method name: SignOff passing "?singleSession=True"
                // requests the base address plus "SignOff?singleSession=True".
                return await this.GetClient().GetAsync(GetMethodUrl($"{methodName}{parameters}"));
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeUnauthorized))
            {
                throw new UnAuthorizedException(x);
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeServer))
            {
                throw new ServerException(x);
            }
        }

        protected async Task<(System.Net.HttpStatusCode httpStatusCode, string result)> PostAsync(HttpContent httpContent, int timeout = 5, [CallerMemberName] string methodName = "")
        {
            try
            {
                // Unlike the GET helpers, this client is disposed after the call and gets no
                // Accept header added; timeout is in minutes.
                using (var client = DependencyService.Get<IHttpClientService>().GetClient())
                {
                    client.Timeout = TimeSpan.FromMinutes(timeout);

                    using (var response = await client.PostAsync(GetMethodUrl(methodName), httpContent))
                    {
                        var statusCode = response.StatusCode;
                        // The body is read whatever the status, so callers receive error bodies
                        // too.
                        var result = await response.Content.ReadAsStringAsync();

                        return (statusCode, result);
                    }
                }
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeUnauthorized))
            {
                throw new UnAuthorizedException(x);
            }
            catch (HttpRequestException x) when (x.Message.Contains(ErrorCodeServer))
            {
                throw new ServerException(x);
            }
        }

        protected async Task<T> GetObject<T>([CallerMemberName] string methodName = "")
        {
            // methodName is forwarded explicitly; otherwise GetString would record this helper's
            // own name.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(await GetString(methodName));
        }

        protected async Task<T> GetObjectWithParameters<T>(string parameters, [CallerMemberName] string methodName = "")
        {
            // Parameters are joined to the method name before GetString prefixes the base URL.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(await GetString(methodName + parameters));
        }

        protected async Task<(System.Net.HttpStatusCode httpStatusCode, string result)> PostAsync(System.Collections.Generic.IDictionary<string, string> parameters, int timeout = 5, [CallerMemberName] string methodName = "")
        {
            // Pairs are sent form-URL-encoded, e.g. key "a" with value "1" becomes the body a=1.
            var formUrlEncodedContent = new FormUrlEncodedContent(parameters);

            return await this.PostAsync(formUrlEncodedContent, timeout, methodName);
        }

        protected async Task<(System.Net.HttpStatusCode httpStatusCode, string result)> PostAsync(string jsonContent, int timeout = 5, [CallerMemberName] string methodName = "")
        {
            // Sent as UTF-8 with application/json; methodName is forwarded so the endpoint stays
            // the public caller's name.
            var stringContent = new StringContent(jsonContent, Encoding.UTF8, "application/json");

            return await this.PostAsync(stringContent, timeout, methodName);
        }
    }
}
