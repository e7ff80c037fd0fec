/*
 * Keeps the cache holding a single case: the most recently updated patient case found across all
 * active regions. The newest server case replaces the cache when nothing is cached, its id
 * differs, or its version is higher; otherwise the cached case is kept. Every outcome, including
 * finding no case, is reported once through the callback with the current UTC time.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Regions;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    public sealed class CasePatientDownloader : CaseFetcherBase, ICaseDownloader
    {
        private readonly ICaseCache _caseCache;
        private readonly IActiveRegionsClient _activeRegionsClient;

        public CasePatientDownloader(ICaseCache caseCache, ICaseMetadataClient caseMetadataClient, IActiveRegionsClient activeRegionsClient, UserInfo user, HashSet<ModelType> supportedModelTypes)
            : base(caseMetadataClient, user, supportedModelTypes)
        {
            _caseCache = caseCache;
            _activeRegionsClient = activeRegionsClient;
        }

        public async Task Download(DownloadType downloadType, Action didStart = null, Action<CaseUpdateInfo> caseUpdated = null)
        {
            await Execute(async () =>
            {
                (string regionId, LanlaZa.Communicate.MetaDataService.Dto.Case newestCase) = await GetNewestCaseConsideringAllRegions();

                // When no region returns a case, the cache is cleared and an Ignored result with a
                // null id is reported.
                if (newestCase == null)
                {
                    _caseCache.Reset();
                    caseUpdated?.Invoke(new CaseUpdateInfo(null, CaseUpdateType.Ignored, DateTime.UtcNow, false));
                    return;
                }

                var cachedCase = _caseCache.GetFirstCase();
                // For example, cached case A at version 4 against server case A at version 5
                // triggers a reload, and a server case B of any version replaces A. A lower or
                // equal server version of the same case leaves the cache as it is.
                if (!cachedCase.HasValue || newestCase.Id.ToString() != cachedCase.Value.Id || newestCase.Version > cachedCase.Value.Version)
                {
                    // Reset runs before the fetch, so an exception during conversion leaves the
                    // cache empty.
                    _caseCache.Reset();

                    // The case is always converted as a Refresh download, whatever downloadType
                    // the caller passed.
                    var fullCase = await ConvertFullCase(regionId, newestCase, false, CancellationTokenSource, DownloadType.Refresh);

                    _caseCache.AddCase(fullCase);

                    caseUpdated?.Invoke(new CaseUpdateInfo(fullCase.Id, CaseUpdateType.Created, DateTime.UtcNow, true));

                }
                else
                {
                    caseUpdated?.Invoke(new CaseUpdateInfo(cachedCase.Value.Id, CaseUpdateType.Ignored, DateTime.UtcNow, false));
                }
            }, didStart);
        }

        private async Task<(string regionId, Case)> GetNewestCaseConsideringAllRegions()
        {
            Case newestCase = null;
            string regionId = null;

            var activeRegionIds = await _activeRegionsClient.GetActiveRegionsAsync();

            foreach (int id in activeRegionIds)
            {
                string regionIdString = id.ToString();

                var possibleNewer = await DataClient.GetPatientCasesAsync(regionIdString, CancellationTokenSource.Token).ConfigureAwait(false);
                if (possibleNewer != null)
                {
                    // Only a strictly newer case replaces the current one, so on equal UpdatedOn
                    // the region enumerated first wins. Regions that return null are skipped.
                    if (newestCase == null || possibleNewer.UpdatedOn > newestCase.UpdatedOn)
                    {
                        newestCase = possibleNewer;
                        regionId = regionIdString;
                    }

                }
            }

            return (regionId, newestCase);
        }
    }
}
