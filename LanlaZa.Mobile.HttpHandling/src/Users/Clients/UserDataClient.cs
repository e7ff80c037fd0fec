/*
 * Fetches the signed-in user's data services. GetDataServices calls the endpoint delegate, sends a
 * GET to its dataservices path through the inherited SendAsync and deserializes the JSON body.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.Users.Dto;
using Newtonsoft.Json;

namespace LanlaZa.Mobile.HttpHandling.Users.Clients
{
    public class UserDataClient : DataClient, IUserDataClient
    {
        /// <summary>
        /// The delegate is invoked on each request, so the base URL may change between calls. It is
        /// null by default, so it must be set before GetDataServices runs.
        /// </summary>
        private readonly Func<string> _endpoint;
        public UserDataClient(Func<Task<string>> getUserToken, int clientTimeOut = 90, Func<string> endpoint = null) 
            : base(getUserToken, clientTimeOut)
        {
            _endpoint = endpoint;
        }

        /// <summary>
        /// GET {endpoint}/dataservices at the user service.
        /// </summary>
        public async Task<List<DataService>> GetDataServices()
        {
            var response = await SendAsync(HttpMethod.Get, $"{_endpoint()}/dataservices");
            return JsonConvert.DeserializeObject<List<DataService>>(await response.Content.ReadAsStringAsync());
        }
    }
}
