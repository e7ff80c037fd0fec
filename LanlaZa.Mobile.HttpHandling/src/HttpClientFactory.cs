using System;
using System.Net.Http;

namespace LanlaZa.Mobile.HttpHandling
{
    public static class HttpClientFactory
    {
        /// <summary>
        /// The timeout is given in seconds.
        /// </summary>
        public static HttpClient CreateDefaultHttpClient(int timeoutSeconds)
        {
            return new HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
        }
    }
}
