/*
 * Creates cases in the region picked for a company's country and reports which region handled
 * them. Each create overload asks the origin creator for the region, gets a regional client for it
 * from the factory, and sends the case through its CasesInternal endpoint. The region id is
 * returned with the created case so callers can reach the same region again through
 * GetRegionalClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Communicate.MetaDataService.Dto.Create;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;
using Case = LanlaZa.Communicate.MetaDataService.Dto.Create.Case;
using Attachment = LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment;

namespace LanlaZa.Communicate.MetaDataService.Client.Internal
{
    internal class MetadataClient : IMetadataClient
    {
        private readonly IRegionalClientFactory _regionalClientFactory;
        private readonly ICaseOriginCreator _caseOriginCreator;

        public MetadataClient(IRegionalClientFactory regionalClientFactory, ICaseOriginCreator caseOriginCreator)
        {
            _regionalClientFactory = regionalClientFactory;
            _caseOriginCreator = caseOriginCreator;
        }

        /// <summary>
        /// Passes each call straight to the factory; this class caches no clients.
        /// </summary>
        public IRegionalClient GetRegionalClient(int regionId)
        {
            return _regionalClientFactory.Create(regionId);
        }

        public async Task<RegionalResult<CreatedCase>> CreateCaseAsync(string accessToken, string companyCountryCode, Case model, Guid treatmentGroupId, string caseType, List<KeyValuePair<Stream, string>> files, CancellationToken cancellationToken)
        {
            // The origin lookup has to finish first because its region id chooses the regional
            // client for the create call.
            var originAndRegion = await _caseOriginCreator.GetOrigin(accessToken, companyCountryCode, cancellationToken);
            // Only RegionId is used from the lookup result.
            var createdCase = await _regionalClientFactory.Create(originAndRegion.RegionId).CasesInternal.CreateCaseAsync(accessToken, model, treatmentGroupId, caseType, files, cancellationToken);
            return new RegionalResult<CreatedCase>(originAndRegion.RegionId, createdCase);
        }

        public async Task<RegionalResult<CreatedCase>> CreateCaseAsync(string accessToken, string companyCountryCode, Case model, Guid treatmentGroupId, string caseType, CancellationToken cancellationToken, params Attachment[] attachments)
        {
            var originAndRegion = await _caseOriginCreator.GetOrigin(accessToken, companyCountryCode, cancellationToken);
            // Attachments become the same stream and name pairs that the list overload takes, so
            // both overloads make the same regional call.
            var files = attachments.ToKeyValuePairs();
            var createdCase = await _regionalClientFactory.Create(originAndRegion.RegionId).CasesInternal.CreateCaseAsync(accessToken, model, treatmentGroupId, caseType, files, cancellationToken);
            return new RegionalResult<CreatedCase>(originAndRegion.RegionId, createdCase);
        }
    }
}
