using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ActiveRegionsClient
{
    /// <summary>
    /// Thin wrapper over the active regions endpoints, with one GET per call.
    /// </summary>
    internal class ActiveRegionsClient : IActiveRegionsClient
    {
        private readonly ApiRequestHelper _apiRequestHelper;
        private readonly string _activeRegionsServiceEndpoint;

        internal ActiveRegionsClient(ApiRequestHelper apiRequestHelper, string activeRegionsServiceEndpoint)
        {
            _apiRequestHelper = apiRequestHelper;
            _activeRegionsServiceEndpoint = activeRegionsServiceEndpoint;
        }

        public async Task<IEnumerable<int>> GetPatientActiveRegions(string identityToken, CancellationToken cancellationToken)
        {
            // The "me" path identifies the patient from the bearer token alone.
            return await _apiRequestHelper.BasicGetRequest<IEnumerable<int>>(
                $"{_activeRegionsServiceEndpoint}/regions/patients/me", identityToken, cancellationToken).ConfigureAwait(false);
        }
        
        public async Task<IEnumerable<int>> GetTreatmentGroupActiveRegions(string identityToken, Guid treatmentGroupId, CancellationToken cancellationToken)
        {
            // The Guid is formatted with dashes in the path.
            return await _apiRequestHelper.BasicGetRequest<IEnumerable<int>>(
                $"{_activeRegionsServiceEndpoint}/regions/treatmentgroups/{treatmentGroupId}", identityToken, cancellationToken).ConfigureAwait(false);
        }
    }
}
