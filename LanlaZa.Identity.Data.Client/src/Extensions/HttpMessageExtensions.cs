using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using LanlaZa.Identity.Data.Dto;

namespace LanlaZa.Identity.Data.Client.Extensions
{
    /// <summary>
    /// Request and response helpers shared by the identity clients.
    /// </summary>
    internal static class HttpMessageExtensions
    {
        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public static void SetBearerToken(this HttpRequestMessage request, string token)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        public static async Task<T> ReadAsAsync<T>(this HttpResponseMessage response)
        {
            var json = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<T>(json, ReadOptions);
        }

        /// <summary>
        /// 404, 400 and 403 become the service's typed errors carrying the response body; any other
        /// failing status throws HttpRequestException.
        /// </summary>
        public static async Task VerifySuccessAsync(this HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode)
            {
                return;
            }

            var body = response.Content == null ? null : await response.Content.ReadAsStringAsync();
            var message = string.IsNullOrEmpty(body) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : body;
            switch (response.StatusCode)
            {
                case HttpStatusCode.NotFound:
                    throw new NotFoundException(message);
                case HttpStatusCode.BadRequest:
                    throw new BadRequestException(message);
                case HttpStatusCode.Forbidden:
                    throw new ForbiddenException(message);
                default:
                    throw new HttpRequestException(message, null, response.StatusCode);
            }
        }

        /// <summary>
        /// The id of a created resource is the last path segment of the Location header.
        /// </summary>
        public static Guid ExtractIdFromLocation(this HttpResponseMessage response)
        {
            var location = response.Headers.Location.OriginalString.TrimEnd('/');
            return Guid.Parse(location.Split('/').Last());
        }
    }
}
