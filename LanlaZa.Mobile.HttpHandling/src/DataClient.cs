using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LanlaZa.Mobile.HttpHandling
{
    /// <summary>
    /// Base of the service clients: one HttpClient with the given timeout in seconds, shared by any
    /// inner client, and a token source asked for a fresh token on every call.
    /// </summary>
    public abstract class DataClient : IDisposable
    {
        private readonly Func<Task<string>> _getUserToken;

        protected HttpClient HttpClient { get; }

        protected DataClient(Func<Task<string>> getUserToken, int clientTimeOut)
        {
            _getUserToken = getUserToken;
            HttpClient = HttpClientFactory.CreateDefaultHttpClient(clientTimeOut);
        }

        protected Task<string> GetUserToken()
        {
            return _getUserToken();
        }

        /// <summary>
        /// Sends a request with the current user token, and the body as JSON when one is given.
        /// A status other than success throws HttpRequestException.
        /// </summary>
        protected async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await GetUserToken());
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            var response = await HttpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
            return response;
        }

        public void Dispose()
        {
            HttpClient.Dispose();
        }
    }
}
