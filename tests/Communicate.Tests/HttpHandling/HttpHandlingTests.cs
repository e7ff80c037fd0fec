/*
 * Tests the app's case download and update handlers against in-memory fakes of the regional case
 * services and of the case cache. CaseListDownloader is given one FakeCaseServer for all three
 * client interfaces it takes; the tests check what it stores, what it reports, and where its
 * latest-modified mark ends up. CaseUpdater is driven through a hanging updates call so that
 * cancelling it, and running it again afterwards, can be checked. The last test opens a loopback
 * listener that never answers, so that a cancelled request and a timed-out one can be told apart.
 */
using System.Net;
using System.Net.Sockets;
using LanlaZa.Communicate.MetaDataService.Client;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.HttpHandling.Regions;
using Xunit;
using Case = LanlaZa.Mobile.DataStructures.Case.Case;
using DtoCase = LanlaZa.Communicate.MetaDataService.Dto.Case;

namespace Communicate.Tests.HttpHandling;

public class HttpHandlingTests
{
    /// <summary>
    /// The user the handlers work for has a fresh id, so any comment in these tests was written by
    /// someone else.
    /// </summary>
    private static readonly UserInfo Me = new UserInfo(Guid.NewGuid().ToString(), "Me Myself", true, false);

    [Fact]
    public async Task CaseListDownload_FetchesANewCaseWhoseUpdateLinkHasNoVersion()
    {
        var id = Guid.NewGuid();
        var updated = new DateTime(2026, 5, 1, 10, 0, 30, DateTimeKind.Utc);
        var server = new FakeCaseServer();
        // The update link has no version in it, so the downloader has to fetch the whole case
        // rather than an increment.
        server.Updates.Add(new UpdatedCase { CaseId = id, Version = 1, UpdatedTime = updated, Href = new Uri($"https://region.example/cases/{id}") });
        server.Cases[id] = NewCase(id, updated, new Comment { Id = Guid.NewGuid(), ShortComment = "Please check", Author = "Dr Other", Timestamp = updated, Attachments = new List<Attachment>() });
        var cache = new FakeCaseCache();
        var reported = new List<CaseUpdateInfo>();
        // The same fake serves as the case, cases and active-regions client; with no model types
        // requested, no models are downloaded.
        var downloader = new CaseListDownloader(cache, server, server, server, Me, new HashSet<ModelType>());

        // Passing null for the second argument and a callback for the third collects each case the
        // download reports.
        await downloader.Download(DownloadType.All, null, reported.Add);

        var stored = cache.TryGetCaseById(id.ToString()).Value;
        Assert.Equal(CaseUpdateType.New, Assert.Single(reported).UpdateType);
        // The stored name splits "Ann Marie Lee" at its last space, giving first name "Ann Marie"
        // and last name "Lee".
        Assert.Equal(("Ann Marie", "Lee", 1), (stored.PatientFirstName, stored.PatientLastName, stored.Version));
        Assert.Equal("Please check", Assert.Single(stored.Comments).Text);
        // A refresh marks a new case that someone else commented on as unread.
        Assert.False(stored.IsRead);
        // The mark is kept in whole seconds, not ticks: ticks divided by 10,000,000, so the time's
        // 30 seconds become part of a whole-second count.
        Assert.Equal(updated.Ticks / TimeSpan.TicksPerSecond, cache.LatestModifiedCaseTicks);
    }

    /// <summary>
    /// Every list on the case is set, so the download is never handed a case with a missing list.
    /// </summary>
    private static DtoCase NewCase(Guid id, DateTime updated, params Comment[] comments) => new DtoCase
    {
        Id = id, Version = 1, PatientName = "Ann Marie Lee", Created = updated, UpdatedOn = updated, State = "Designed", StateFlag = "Sent",
        Actors = new List<Actor>(), ModelElements = new List<ModelElement>(), Scans = new List<Scan>(), Designs = new List<Design>(), Attachments = new List<Attachment>(),
        Comments = comments.ToList(),
    };

    [Fact]
    public async Task CaseListDownload_CancelledAfterOneCase_FetchesTheOthersNextTime()
    {
        var server = new FakeCaseServer();
        var first = new DateTime(2026, 5, 1, 10, 0, 0, DateTimeKind.Utc);
        var ids = new[] { Guid.NewGuid(), Guid.NewGuid() };
        // Two cases a minute apart, so the second comes after the first in the update list.
        for (var i = 0; i < ids.Length; i++)
        {
            server.Updates.Add(new UpdatedCase { CaseId = ids[i], Version = 1, UpdatedTime = first.AddMinutes(i), Href = new Uri($"https://region.example/cases/{ids[i]}") });
            server.Cases[ids[i]] = NewCase(ids[i], first.AddMinutes(i));
        }
        var cache = new FakeCaseCache();
        var downloader = new CaseListDownloader(cache, server, server, server, Me, new HashSet<ModelType>());

        // The report callback cancels the run after the first case; the second run must still find
        // the other case, so a cancelled run must not move the mark past a case it never stored.
        await downloader.Download(DownloadType.All, null, _ => downloader.Cancel());
        await downloader.Download(DownloadType.All);

        Assert.All(ids, id => Assert.NotNull(cache.TryGetCaseById(id.ToString())));
    }

    [Fact]
    public async Task Handler_IsInProgressUntilCancelled_AndRunsAgainAfterCancel()
    {
        // With HangOnUpdates set, the updates request waits until it is cancelled, so the update
        // stays in progress.
        var server = new FakeCaseServer { HangOnUpdates = true };
        var updater = new CaseUpdater(new FakeCaseCache(), server, Me, new HashSet<ModelType>());
        var target = new Case(Guid.NewGuid().ToString()) { RegionId = "1" };
        var started = false;

        // started is checked without awaiting, so the callback has to run and InProgress become
        // true before the call first yields.
        var running = updater.UpdateCase(target, () => started = true);
        Assert.True(started && updater.InProgress);
        updater.Cancel();
        // Cancel ends the pending request with a cancellation exception, after which the handler
        // reports cancelled and no longer in progress.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => running);
        Assert.True(updater.IsCancelled);
        Assert.False(updater.InProgress);

        server.HangOnUpdates = false;
        // The fake has no updates, so the second run finds nothing; it must still run and clear
        // the cancelled flag.
        var info = await updater.UpdateCase(target, null);
        Assert.Equal(CaseUpdateType.None, info.UpdateType);
        Assert.False(updater.IsCancelled);
    }

    [Fact]
    public async Task CaseUpdate_AppliesAnIncrementWithoutModelElements()
    {
        var id = Guid.NewGuid();
        var updated = new DateTime(2026, 5, 2, 9, 0, 0, DateTimeKind.Utc);
        var server = new FakeCaseServer();
        server.Updates.Add(new UpdatedCase { CaseId = id, Version = 1, UpdatedTime = updated });
        // ModelElements, Scans and Designs are left unset in the increment, as an update may send
        // them.
        server.Increment = new CaseIncrement { CaseId = id, Version = 1, UpdatedOn = updated, State = "Designed", StateFlag = "Sent", Actors = new(), Comments = new(), Attachments = new() };
        var cache = new FakeCaseCache();

        var info = await new CaseUpdater(cache, server, Me, new HashSet<ModelType>()).UpdateCase(new Case(id.ToString()) { RegionId = "1" }, null);

        Assert.Equal(CaseUpdateType.Updated, info.UpdateType);
        // The stored case takes the increment's version, 1.
        Assert.Equal(1, cache.TryGetCaseById(id.ToString()).Value.Version);
    }

    [Fact]
    public async Task IsCancelationType_CountsACancelledRequestButNotATimeout()
    {
        // Port 0 lets the system choose a free port; the listener never accepts a connection, so
        // no request sent to it gets a reply.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)silent.LocalEndpoint).Port}/";
        try
        {
            using var cancelled = new CancellationTokenSource(TimeSpan.FromMilliseconds(200));
            // This request fails when its token cancels it after 200 ms.
            var cancel = await Assert.ThrowsAnyAsync<Exception>(() => new HttpClient().GetAsync(url, cancelled.Token));
            // Here HttpClient's own 200 ms timeout ends the request; it reports timeouts as
            // cancellations too, so IsCancelationType has to tell the two apart.
            var timeout = await Assert.ThrowsAnyAsync<Exception>(() => new HttpClient { Timeout = TimeSpan.FromMilliseconds(200) }.GetAsync(url));

            Assert.True(cancel.IsCancelationType());
            Assert.False(timeout.IsCancelationType());
        }
        finally
        {
            silent.Stop();
        }
    }

    /// <summary>
    /// Only the members the downloader and updater call give data; the rest throw
    /// NotSupportedException, so any other call fails the test.
    /// </summary>
    private sealed class FakeCaseServer : ICaseMetadataClient, ICasesMetadataClient, IActiveRegionsClient
    {
        public readonly List<UpdatedCase> Updates = new();
        public readonly Dictionary<Guid, DtoCase> Cases = new();
        public bool HangOnUpdates;
        public CaseIncrement Increment;

        public Task<IEnumerable<int>> GetActiveRegionsAsync(CancellationToken cancellationToken = default) => Task.FromResult<IEnumerable<int>>(new[] { 1 });
        /// <summary>
        /// Only updates strictly later than from are returned, so an update at exactly the stored
        /// mark is not listed again.
        /// </summary>
        public Task<IEnumerable<UpdatedCase>> GetUpdatedCasesAsync(string regionId, DateTime from, CancellationToken cancellationToken = default) =>
            Task.FromResult<IEnumerable<UpdatedCase>>(Updates.Where(u => u.UpdatedTime > from).ToList());
        /// <summary>
        /// A case id the test did not add throws from the dictionary lookup.
        /// </summary>
        public Task<DtoCase> GetCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default) => Task.FromResult(Cases[Guid.Parse(caseId)]);
        public async Task<IEnumerable<UpdatedCase>> GetUpdatesForCaseAsync(string regionId, string caseId, DateTime updateTime, CancellationToken cancellationToken = default)
        {
            if (HangOnUpdates)
            {
                // Waits forever unless the token is cancelled, which ends it with a cancellation
                // exception.
                await Task.Delay(Timeout.Infinite, cancellationToken);
            }
            return Updates.Where(u => u.CaseId.ToString() == caseId).ToList();
        }
        public Task<string> GetFullCommentAsync(string regionId, string caseId, Guid commentId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        /// <summary>
        /// The same increment is returned whatever update is asked for.
        /// </summary>
        public Task<CaseIncrement> GetCaseIncrementAsync(string regionId, UpdatedCase updatedCase, CancellationToken cancellationToken = default) => Task.FromResult(Increment);
        public Task<RegionalResult<CreatedCase>> CreateCaseAsync(LanlaZa.Communicate.MetaDataService.Dto.Create.Case order, LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment[] attachments, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task AddCommentAsync(string regionId, string caseId, LanlaZa.Communicate.MetaDataService.Dto.Create.Comment comment, LanlaZa.Communicate.MetaDataService.Dto.Create.Attachment[] attachments, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task ApproveCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task RejectCaseAsync(string regionId, string caseId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<Permissions> GetPermissionsAsync(string regionId, string caseId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<DtoCase> GetNewestCaseAsync(string regionId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<DtoCase> GetPatientCasesAsync(string regionId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<IEnumerable<DtoCase>> GetCasesAsync(string regionId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public void Dispose() { }
    }

    /// <summary>
    /// Cases are kept in memory by id; AddCase replaces any case with the same id.
    /// </summary>
    private sealed class FakeCaseCache : ICaseCache
    {
        private readonly Dictionary<string, Case> _cases = new();
        public long LatestModifiedCaseTicks { get; set; }
        /// <summary>
        /// The cutoff is always two years before now.
        /// </summary>
        public DateTime CutoffDate => DateTime.UtcNow.AddYears(-2);
        public Case? GetFirstCase() => _cases.Values.FirstOrDefault();
        /// <summary>
        /// includeHidden is ignored; every stored case is found.
        /// </summary>
        public Case? TryGetCaseById(string id, bool includeHidden = false) => _cases.TryGetValue(id, out var c) ? c : null;
        public void AddCase(Case order) => _cases[order.Id] = order;
        public void DeleteCase(string caseId) => _cases.Remove(caseId);
        public void DeleteResources(string caseId) { }
        public void Reset() => _cases.Clear();
    }
}
