/*
 * Brings one cached case up to date. It fetches the updates the server recorded after the case's
 * UpdatedServerTime and applies them through UpdateCaseFromIncrements. The result is written back
 * to the cache only when it is an Updated result, and it is returned to the caller either way.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.DataStructures.Model;
using System;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    public sealed class CaseUpdater : CaseFetcherBase, ICaseUpdater
    {
        private readonly ICaseCache _caseCache;

        public CaseUpdater(ICaseCache caseCache, ICaseMetadataClient caseMetadataClient, UserInfo user, HashSet<ModelType> supportedModelTypes)
            : base(caseMetadataClient, user, supportedModelTypes)
        {
            _caseCache = caseCache;
        }

        public async Task<CaseUpdateInfo> UpdateCase(LanlaZa.Mobile.DataStructures.Case.Case target, Action didStart)
        {
            return await Execute<CaseUpdateInfo>(async () =>
            {
                var updates = await DataClient.GetUpdatesForCaseAsync(target.RegionId, target.Id, target.UpdatedServerTime, CancellationTokenSource.Token).ConfigureAwait(false);

                var updatedCase = await UpdateCaseFromIncrements(target.RegionId, target, updates, CancellationTokenSource);

                // Any other type, Deleted included, leaves the cache untouched and is only
                // returned. An Updated result flagged for model reload also drops the case's
                // cached resources.
                if (updatedCase.UpdateType == CaseUpdateType.Updated)
                {
                    _caseCache.AddCase(updatedCase.Case);
                    if (updatedCase.ShouldReloadModels)
                        _caseCache.DeleteResources(updatedCase.CaseId);
                }

                return updatedCase;
            }, didStart);
        }

    }

}
