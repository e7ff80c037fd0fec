/*
 * Answers whether a company has accepted at least one agreement. The constructor passes the token
 * source and timeout to DataClient, whose SendAsync adds the bearer token and throws on a
 * non-success status, so only a successful reply is parsed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace LanlaZa.Mobile.HttpHandling.Consents
{
    /// <summary>
    /// Reads a company's agreements from the consents service: GET {endpoint}/companies/{id}/agreements
    /// answers a list of agreements, each saying whether it was accepted.
    /// </summary>
    public class ConsentsDataClient : DataClient, IConsentsDataClient
    {
        private readonly string _endpoint;

        /// <summary>
        /// clientTimeOut is in seconds and defaults to 90.
        /// </summary>
        public ConsentsDataClient(string endpoint, Func<Task<string>> getUserToken, int clientTimeOut = 90)
            : base(getUserToken, clientTimeOut)
        {
            _endpoint = endpoint;
        }

        public async Task<bool> IsAnyOfAgreementsAccepted(string companyId)
        {
            var response = await SendAsync(HttpMethod.Get, $"{_endpoint}/companies/{companyId}/agreements");
            var agreements = JsonConvert.DeserializeObject<List<Agreement>>(await response.Content.ReadAsStringAsync());
            // An empty agreement list gives false.
            return agreements.Any(agreement => agreement.Accepted);
        }

        /// <summary>
        /// Only the accepted field is mapped, and Json.NET ignores the other fields of each
        /// agreement by default.
        /// </summary>
        private class Agreement
        {
            [JsonProperty("accepted")]
            public bool Accepted { get; set; }
        }
    }
}
