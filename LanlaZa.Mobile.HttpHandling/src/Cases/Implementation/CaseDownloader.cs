/*
 * Keeps the local case cache in line with the newest case found across all active regions.
 * Download runs its work through the inherited Execute with the didStart callback, takes the most
 * recently updated backend case from GetNewestCaseConsideringAllRegions and compares it with the
 * first cached case. The cache is reset and refilled only when that case is new, has another id or
 * carries a higher version, and each outcome is reported through caseUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Regions;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    public sealed class CaseDownloader : CaseFetcherBase, ICaseDownloader
    {
        private readonly ICaseCache _caseCache;
        private readonly IActiveRegionsClient _activeRegionsClient;

        public CaseDownloader(ICaseCache caseCache, ICaseMetadataClient caseMetadataClient, IActiveRegionsClient activeRegionsClient, UserInfo user, HashSet<ModelType> supportedModelTypes)
            : base(caseMetadataClient, user, supportedModelTypes)
        {
            _caseCache = caseCache;
            _activeRegionsClient = activeRegionsClient;
        }

        /// <summary>
        /// Downloads the newest case available from the backend. If the downloaded case differs from
        /// an already downloaded case, the cache will be reset to match the newly downloaded case.
        /// </summary>
        /// <returns>The <see cref="Task"/> used for downloading a case.</returns>
        /// <param name="caseUpdated">Called with the outcome of the download.</param>
        public async Task Download(DownloadType downloadType, Action didStart = null, Action<CaseUpdateInfo> caseUpdated = null)
        {
            await Execute(async () =>
            {
                (var regionId, var newestCase) = await GetNewestCaseConsideringAllRegions();

                // No active region returned a case, so the cache is emptied and the outcome is
                // reported as Ignored with no case id.
                if (newestCase == null)
                {
                    _caseCache.Reset();
                    caseUpdated?.Invoke(new CaseUpdateInfo(null, CaseUpdateType.Ignored, DateTime.UtcNow, false));
                    return;
                }

                var cached = _caseCache.GetFirstCase();
                // Reload when nothing is cached, the ids differ or the backend version is higher;
                // an equal or lower version with the same id keeps the cached copy. Example:
                // cached version 4 and backend version 5 reloads, while backend version 4 does
                // not.
                if (!cached.HasValue || newestCase.Id.ToString() != cached.Value.Id || newestCase.Version > cached.Value.Version)
                {
                    _caseCache.Reset();
                    // With updateComments false no comments are fetched and SetRead is skipped, so
                    // the stored case keeps the IsRead value of true set by MapDtoCase.
                    var freshDownload = await ConvertFullCase(regionId, newestCase, false, CancellationTokenSource, DownloadType.Refresh);
                    _caseCache.AddCase(freshDownload);
                    caseUpdated?.Invoke(new CaseUpdateInfo(freshDownload.Id, CaseUpdateType.Created, DateTime.UtcNow, true));
                }
                else
                {
                    caseUpdated?.Invoke(new CaseUpdateInfo(cached.Value.Id, CaseUpdateType.Ignored, DateTime.UtcNow, false));
                }
            }, didStart);
        }

        /// <summary>
        /// Regions are queried one after another and the case with the latest UpdatedOn wins;
        /// because the comparison is strict, a tie keeps the earlier region. Example: region 1
        /// updated at 10:00 and region 2 at 10:05 yields region 2. With no regions or no cases the
        /// result is (null, null).
        /// </summary>
        private async Task<(String regionId, Communicate.MetaDataService.Dto.Case newestCase)> GetNewestCaseConsideringAllRegions()
        {
            Communicate.MetaDataService.Dto.Case newestCase = null;
            String regionId = null;
            IEnumerable<Int32> regions = await _activeRegionsClient.GetActiveRegionsAsync(System.Threading.CancellationToken.None);
            foreach (Int32 id in regions)
            {
                var regionIdString = id.ToString();
                var caseInRegion = await DataClient.GetNewestCaseAsync(regionIdString, CancellationTokenSource.Token).ConfigureAwait(false);
                if (caseInRegion != null &&
                    (newestCase == null || caseInRegion.UpdatedOn > newestCase.UpdatedOn))
                {
                    newestCase = caseInRegion;
                    regionId = regionIdString;
                }
            }

            return (regionId, newestCase);
        }
    }
}
