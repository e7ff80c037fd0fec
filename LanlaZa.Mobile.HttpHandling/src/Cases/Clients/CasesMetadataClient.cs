/*
 * Lists a region's cases for the settings' treatment group through the base class's regional
 * client, and fetches a fresh user token before each call. GetCasesAsync returns the case list
 * from a single request. GetUpdatedCasesAsync returns the update records between the given start
 * time and the current UTC time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;

namespace LanlaZa.Mobile.HttpHandling.Cases.Clients
{
    public class CasesMetadataClient : MetadataClient, ICasesMetadataClient
    {
        public CasesMetadataClient(
            MetadataSettings metadataSettings, 
            Func<Task<string>> getUserToken,
            int clientTimeOut = 90) 
            : base(
                metadataSettings, 
                getUserToken,
                clientTimeOut)
        {
        }

        public async Task<IEnumerable<Case>> GetCasesAsync(string regionId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var regionalClient = await GetRegionalClient(regionId);
            var cases = await regionalClient.GetCasesAsync(token, Settings.TreatmentGroupId, 0, null, null, null, cancellationToken);
            // Only the Cases collection of the service result is passed on.
            return cases.Cases;
        }

        public async Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(string regionId, DateTime from, CancellationToken cancellationToken = default(CancellationToken))
        {
            var token = await GetUserToken();
            var regionalClient = await GetRegionalClient(regionId);
            return await regionalClient.GetUpdatedCasesAsync(token, Settings.TreatmentGroupId, from, DateTime.UtcNow, cancellationToken);
        }
    }
}
