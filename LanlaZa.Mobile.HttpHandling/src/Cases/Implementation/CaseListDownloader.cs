/*
 * Incrementally syncs the case list. For every active region it asks the metadata service for
 * cases changed since a stored cutoff. It turns each changed case into a created, updated, deleted
 * or ignored result, applies that result to the case cache and reports it through a callback. The
 * cutoff advances to the newest applied update time and is saved in the cache only after all
 * regions are processed, so a TaskCanceledException leaves it unchanged and the same window is
 * requested again next time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.HttpHandling.Regions;

namespace LanlaZa.Mobile.HttpHandling.Cases.Implementation
{
    public sealed class CaseListDownloader : CaseFetcherBase, ICaseDownloader
    {
        private readonly ICaseCache _caseCache;
        private readonly ICasesMetadataClient _casesMetadataClient;
        private readonly IActiveRegionsClient _activeRegionsClient;

        /// <summary>
        /// Stored as whole seconds counted from DateTime.MinValue, so sub-second parts are lost:
        /// 10:00:00.750 is written and read back as 10:00:00.000. A stored value of zero or less
        /// means nothing was recorded yet, and the getter falls back to the cache's CutoffDate.
        /// </summary>
        private DateTime LatestCaseCutoffDateUTC
        {
            get => _caseCache.LatestModifiedCaseTicks > 0 ? new DateTime(_caseCache.LatestModifiedCaseTicks * TimeSpan.TicksPerSecond, DateTimeKind.Utc) : _caseCache.CutoffDate;
            set => _caseCache.LatestModifiedCaseTicks = value.Ticks / TimeSpan.TicksPerSecond;
        }

        public CaseListDownloader(ICaseCache caseCache, ICaseMetadataClient caseMetadataClient, ICasesMetadataClient casesMetadataClient, IActiveRegionsClient activeRegionsClient, UserInfo user, HashSet<ModelType> supportedModelTypes) :
            base(caseMetadataClient, user, supportedModelTypes)
        {
            _caseCache = caseCache;
            _casesMetadataClient = casesMetadataClient;
            _activeRegionsClient = activeRegionsClient;
        }

        public async Task Download(DownloadType downloadType, Action didStart = null, Action<CaseUpdateInfo> caseUpdated = null)
        {
            await Execute(async () =>
            {
                try
                {
                    // This local holds the running maximum across all regions. The stored cutoff
                    // is only written after the loop, so every region is queried from the same
                    // starting point.
                    var latestCheckedDate = LatestCaseCutoffDateUTC;
                    
                    IEnumerable<int> activeRegionIds = await _activeRegionsClient.GetActiveRegionsAsync();

                    foreach (int id in activeRegionIds)
                    {
                        string regionId = id.ToString();

                        var updates = await _casesMetadataClient.GetUpdatedCasesAsync(regionId, LatestCaseCutoffDateUTC, CancellationTokenSource.Token);

                        latestCheckedDate = await CreateOrUpdateCases(regionId, downloadType, latestCheckedDate, updates, caseUpdated).ConfigureAwait(false);
                    }

                    // This line is also reached when CreateOrUpdateCases stops early on
                    // cancellation without throwing; in that case the date reached so far is
                    // stored.
                    LatestCaseCutoffDateUTC = latestCheckedDate;
                }
                catch (TaskCanceledException)
                { }
            }, didStart);
        }

        private async Task<DateTime> CreateOrUpdateCases(string regionId, DownloadType downloadType, DateTime latestCheckedDate, IEnumerable<UpdatedCase> updates, Action<CaseUpdateInfo> caseUpdatedAction)
        {

            // Cases are grouped so each one is handled once per region. The group whose newest
            // update is earliest goes first.
            var orderedUpdatesByCase = updates.GroupBy(i => i.CaseId)
                                            .OrderBy(g => g.OrderBy(c => c.UpdatedTime).Last().UpdatedTime);

            foreach (var caseGroup in orderedUpdatesByCase)
            {
                // Stopping between cases keeps latestCheckedDate at the last case that was fully
                // applied.
                if (CancellationTokenSource.IsCancellationRequested)
                    break;

                var updateInfo = await CreateOrUpdateCase(regionId, downloadType, caseGroup, latestCheckedDate);

                // Created and Updated both overwrite the cached case, and an update flagged for
                // model reload also drops the case's cached resources. Ignored and any other type
                // change nothing in the cache, but they are still reported to the callback.
                switch (updateInfo.UpdateType)
                {
                    case CaseUpdateType.Created:
                        _caseCache.AddCase(updateInfo.Case);
                        break;
                    case CaseUpdateType.Updated:
                        _caseCache.AddCase(updateInfo.Case);
                        if (updateInfo.ShouldReloadModels)
                            _caseCache.DeleteResources(updateInfo.CaseId);
                        break;
                    case CaseUpdateType.Deleted:
                        _caseCache.DeleteCase(updateInfo.CaseId);
                        break;
                }

                caseUpdatedAction?.Invoke(updateInfo);

                // Ignored results from CreateNewCaseFromScratch carry latestCheckedDate itself, so
                // they never move the cutoff.
                latestCheckedDate = GetLaterDate(latestCheckedDate, updateInfo.UpdatedAt);
            }

            return latestCheckedDate;
        }

        private async Task<CaseUpdateFullInfo> CreateOrUpdateCase(string regionId, DownloadType downloadType, IGrouping<Guid, UpdatedCase> caseGroup, DateTime latestCheckedDate)
        {
            var caseId = caseGroup.Key.ToString();

            // The group key is a Guid whose string form is the cache key. Updates are sorted by
            // Version so increments apply in order; for example, versions 3, 1, 2 become 1, 2, 3.
            IReadOnlyList<UpdatedCase> updates = caseGroup.OrderBy(c => c.Version).ToList();

            var oldCase = _caseCache.TryGetCaseById(caseId);

            // A case that is not in the cache is fetched whole instead of being rebuilt from
            // increments.
            if (oldCase == null)
            {
                return await CreateNewCaseFromScratch(regionId, caseId, downloadType, updates, latestCheckedDate);
            }

            return await UpdateCaseFromIncrements(regionId, oldCase.Value, updates, CancellationTokenSource);
        }

        private async Task<CaseUpdateFullInfo> CreateNewCaseFromScratch(string regionId, string caseId, DownloadType downloadType, IEnumerable<UpdatedCase> updates, DateTime latestCheckedDate)
        {
            var @case = await DataClient.GetCaseAsync(regionId, caseId, CancellationTokenSource.Token);

            // Server cases in the Failed or Deleted state are not added. They come back as
            // Ignored, with no case and the caller's date.
            if (@case.State != "Failed" && @case.State != "Deleted")
            {

                var caseObj = await ConvertFullCase(regionId, @case, true, CancellationTokenSource, downloadType);

                // The server's UpdatedOn becomes the time the cutoff may advance to.
                return new CaseUpdateFullInfo(caseObj, caseObj.Id, CaseUpdateType.Created, @case.UpdatedOn, true);

            }

            return new CaseUpdateFullInfo(default, @case.Id.ToString(), CaseUpdateType.Ignored, latestCheckedDate, false);
        }

        private void ProcessCaseUpdate(CaseUpdateType type, string caseId, LanlaZa.Mobile.DataStructures.Case.Case @case = default, bool shouldUpdateModel = false)
        {
        }

        /// <summary>
        /// Compares raw ticks and ignores DateTimeKind; when the ticks are equal, the first
        /// argument is returned.
        /// </summary>
        private DateTime GetLaterDate(DateTime t1, DateTime t2)
        {
            return t1.Ticks < t2.Ticks ? t2 : t1;
        }
    }
}
