using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.ActiveRegions.Client;

namespace LanlaZa.Mobile.HttpHandling.Regions
{
    /// <summary>
    /// Manages list of active regions.
    /// </summary>
    public class ActiveRegionsPatientClient : DataClient, IActiveRegionsClient
    {
        protected ActiveRegionsSettings Settings;
        private readonly Communicate.ActiveRegions.Client.ActiveRegionsClient client;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveRegionsPatientClient"/> class.
        /// </summary>
        /// <param name="settings">The active regions settings.</param>
        public ActiveRegionsPatientClient(ActiveRegionsSettings settings, Func<Task<string>> getUserToken,  int clientTimeOut = 90)
            : base (getUserToken, clientTimeOut)
        {
            Settings = settings;
            // The inner client shares the base HttpClient, so both use the same timeout configured
            // by the base constructor.
            client = new Communicate.ActiveRegions.Client.ActiveRegionsClient(HttpClient, settings.ActiveRegionsEndpoint, settings.ClientSoftwareInformation);
        }

        /// <summary>
        /// Returns a collection of region ids for the active regions.
        /// </summary>
        /// <returns>The sync task for running the operation. Contains a collection of region ids for the active regions.</returns>
        public async Task<IEnumerable<int>> GetActiveRegionsAsync(CancellationToken cancellationToken = default)
        {
            // A fresh token is fetched on every call, so the current token from the supplied
            // source is always sent.
            var token = await GetUserToken();
            return await client.GetMyActiveRegions(token, cancellationToken);
        }
    }
}
