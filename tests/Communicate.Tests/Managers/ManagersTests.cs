/*
 * Tests the case, comment, user and settings managers against app data kept on disk. Each test
 * opens an AppData scope, fills the shared CaseManager.Instance and often calls app.Start() to
 * simulate a restart, so the checks after it read only what was persisted. app.Modifier stands in
 * for the server: setting Fail makes its calls throw, and Calls lists the requests that went
 * through. The flow traced is add, search or filter, persist, reload and assert, plus a
 * pending-comment queue that must empty before an approval is sent.
 */
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Cases.Converters;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Handlers;
using LanlaZa.Mobile.Managers.Repositories;
using Xunit;

namespace Communicate.Tests.Managers;

/// <summary>
/// xUnit runs tests in one collection one after another, which keeps these tests from sharing the
/// singleton managers at the same time.
/// </summary>
[Collection("Managers")]
public class ManagersTests
{
    /// <summary>
    /// Static, so all tests in the class use the same three ids; each test relies on its own
    /// AppData scope to start from an empty store.
    /// </summary>
    private static readonly string A = Guid.NewGuid().ToString(), B = Guid.NewGuid().ToString(), C = Guid.NewGuid().ToString();

    /// <summary>
    /// Reduces cases to their ids so an expected order can be compared as a sequence.
    /// </summary>
    private static IEnumerable<string> Ids(IEnumerable<Case> cases) => cases.Select(c => c.Id);

    [Fact]
    public void Case_list_search_sort_and_connection_filter_and_the_filters_come_back_after_a_restart()
    {
        using var app = new AppData();
        CaseManager cases = CaseManager.Instance;
        cases.AddCase(AppData.NewCase(A, "Ann Lee", 3, "lab-1", "Crown margin looks fine"));
        cases.AddCase(AppData.NewCase(B, "Bob Stone", 1, "lab-2"));
        cases.AddCase(AppData.NewCase(C, "Cid Lee", 2, "lab-1"));

        // NewCase's third argument acts as an age in days (B 1, C 2, A 3), and true here sorts the
        // youngest first: B, C, A.
        cases.UpdateFilters(true, null);
        Assert.Equal(new[] { B, C, A }, Ids(cases.FilteredCases));
        // The search ignores case and keeps the sort order, so "lee" yields C and then A.
        Assert.Equal(new[] { C, A }, Ids(cases.FilterCases("lee")));
        // The search is trimmed and also covers comment text, so only A's "Crown margin looks
        // fine" matches.
        Assert.Equal(new[] { A }, Ids(cases.FilterCases(" MARGIN ")));
        // The case list reads the search CaseManager keeps.
        Assert.True(cases.Cases.Single(c => c.Id == A).MatchedToSearch());
        Assert.False(cases.Cases.Single(c => c.Id == B).MatchedToSearch());

        // Clears the search so the lab filter below is not narrowed further by "margin".
        cases.FilterCases("");
        // False reverses the order to oldest first, and only lab-1 cases stay: A (3 days), then C
        // (2 days).
        cases.UpdateFilters(false, new[] { "lab-1" });
        Assert.Equal(new[] { A, C }, Ids(cases.FilteredCases));

        app.Start();
        // The filter and sort still apply after the restart, so they were persisted.
        Assert.Equal(new[] { A, C }, Ids(cases.FilteredCases));
        // Cases ignores the filter and still holds B; OrderByDate lists the oldest first.
        Assert.Equal(new[] { A, C, B }, Ids(cases.Cases.ToList().OrderByDate()));
        var group = new CaseItemGroup { Cases = cases.Cases.ToList() };
        // GetCaseById returns a nullable value, hence .Value; RemoveCase reports true when the
        // case was in the group.
        Assert.True(group.RemoveCase(cases.GetCaseById(C).Value));
        Assert.Equal(new[] { B, A }, Ids(group.Cases));
    }

    [Fact]
    public void A_copy_of_a_case_with_its_own_actors_and_the_name_in_capitals_is_found_in_a_set()
    {
        var original = AppData.NewCase(A, "Ann Lee", 3, "lab-1");
        // Case is a value type, so this assignment copies it and the changes below do not touch
        // original.
        var copy = original;
        copy.Actors = new HashSet<CaseActor>(original.Actors);
        copy.PatientFirstName = "ANN";

        // Equality and hashing must ignore a separate but equal actor set and the first name's
        // case, or the set lookup on the next line fails.
        Assert.True(original.Equals(copy));
        Assert.Contains(copy, new HashSet<Case> { original });
    }

    [Fact]
    public void A_hidden_case_leaves_the_list_and_the_cut_off_purges_older_cases_with_their_files()
    {
        using var app = new AppData();
        CaseManager cases = CaseManager.Instance;
        Case old = AppData.NewCase(A, "Ann Lee", 10, "lab-1");
        cases.AddCase(old);
        cases.AddCase(AppData.NewCase(B, "Bob Stone", 1, "lab-2"));
        string download = Path.Combine(app.Dir, "download.tmp");
        File.WriteAllText(download, "model");
        // The download is stored as A's model resource; Wait blocks because the test is
        // synchronous.
        cases.AddResource(A, download, old.ModelElements.Single()).Wait();

        // A hidden case leaves Cases and the default lookup, but includeHidden still finds it.
        Assert.True(cases.HideCase(B));
        Assert.Equal(new[] { A }, Ids(cases.Cases));
        Assert.Null(cases.GetCaseById(B));
        Assert.NotNull(cases.GetCaseById(B, includeHidden: true));

        UserSettingsManager.Instance.Cutoff = CutOffDate.Week;
        // With a week's cut-off, A (10 days) is purged together with its stored file, while hidden
        // B (1 day) stays.
        cases.DeleteCasesOlderThanCurrentCutoff();
        Assert.Null(cases.GetCaseById(A, true));
        // The model resource is named after the case id plus ".dcm".
        Assert.False(cases.ResourceExists(A + ".dcm", A));
        Assert.NotNull(cases.GetCaseById(B, true));
    }

    [Fact]
    public void The_repository_keeps_cases_and_their_model_files_across_a_restart()
    {
        using var app = new AppData();
        CaseManager cases = CaseManager.Instance;
        Case stored = AppData.NewCase(A, "Ann Lee", 1, "lab-1", "first", "second");
        // Both attachments share one timestamp, so the check after the reload shows they keep the
        // order they were added in.
        DateTime sameTime = DateTime.UtcNow;
        stored.AttachmentInfo.Add(new AttachmentInfo("p1", default, "h1", "a.png", A) { Timestamp = sameTime });
        stored.AttachmentInfo.Add(new AttachmentInfo("p2", default, "h2", "b.png", A) { Timestamp = sameTime });
        cases.AddCase(stored);
        cases.AddCase(AppData.NewCase(B, "Bob Stone", 1, "lab-2"));
        string download = Path.Combine(app.Dir, "download.tmp");
        File.WriteAllText(download, "model bytes");
        cases.AddResource(A, download, stored.ModelElements.Single()).Wait();

        app.Start();
        Case back = cases.GetCaseById(A).Value;
        Assert.Equal("Ann Lee", back.PatientName);
        Assert.Equal(2, back.Comments.Count());
        Assert.Equal(new[] { "a.png", "b.png" }, back.AttachmentInfo.Select(a => a.FileName));
        // The model element's shader type must survive the restart as well.
        Assert.Equal(MaterialShaderType.TexturedWax, back.ModelElements.Single().ShaderInfo.ShaderType);
        using (var file = new StreamReader(cases.Resource(A + ".dcm", A)))
            Assert.Equal("model bytes", file.ReadToEnd());

        // Deleting the case also removes its stored model file.
        cases.DeleteCase(A);
        Assert.False(cases.ResourceExists(A + ".dcm", A));
    }

    [Fact]
    public async Task A_comment_stays_pending_until_the_server_takes_it()
    {
        using var app = new AppData();
        CaseManager cases = CaseManager.Instance;
        cases.AddCase(AppData.NewCase(A, "Ann Lee", 1, "lab-1"));
        app.Modifier.Fail = true;
        // Captures the exception that SendingAllCommentsDidFinish reports once a sending round
        // ends.
        var finished = new TaskCompletionSource<Exception>();
        cases.CommentHandler.SendingAllCommentsDidFinish += e => finished.TrySetResult(e);

        var comment = new Comment(A, "Please shorten the margin", "Me", DateTime.UtcNow, CommentState.Pending);
        // The call returns Pending at once; the failed send shows up later through the event, and
        // the comment is then marked Error.
        CommentState state = await cases.CommentHandler.AddCommentAsync(comment, new[] { new MemoryStream(new byte[] { 1, 2, 3 }) });
        Assert.Equal(CommentState.Pending, state);
        Assert.NotNull(await finished.Task);
        Assert.Equal(CommentState.Error, cases.CommentHandler.Comment(A, comment.CommentID).CommentState);

        app.Start();
        // After the restart the failed comment is still first in the pending queue.
        Assert.Equal(comment.CommentID, cases.CommentHandler.PeekPendingComment()?.CommentID);
        app.Modifier.Fail = false;
        await cases.CommentHandler.SendPendingComments();
        // The server records a comment as its text plus its number of attachment streams, here
        // one.
        Assert.Equal("comment Please shorten the margin with 1", app.Modifier.Calls.Single());
        Assert.Equal(CommentState.Sent, cases.CommentHandler.Comment(A, comment.CommentID).CommentState);
        Assert.Null(cases.CommentHandler.PeekPendingComment());
    }

    [Fact]
    public async Task Approving_a_received_design_goes_after_the_pending_comments_and_closes_the_approval_step()
    {
        using var app = new AppData();
        var users = new UserRepository(new DataHandler<User>(Path.Combine(app.Dir, "user")));
        users.Save(new User { AccountID = "me", UserType = UserType.Clinic });
        // Registers a clinic user "me" so that the approval below has a current user.
        UserManager.Instance.SetupRepository(users);
        Case @case = AppData.NewCase(A, "Ann Lee", 1, "lab-1");
        @case.Actors.Add(new CaseActor("me", "Me", "me@clinic.test", new HashSet<ActorRole> { ActorRole.Doctor }));
        @case.State = CaseStateConverter.GetStateFromString(CaseStateConverter.DesignedState);
        @case.Status = Status.Pending;
        @case.CaseState = CaseState.PreparationsDesignReceived;
        CaseManager.Instance.AddCase(@case);
        Assert.Equal(ActionState.Design, @case.CurrentActionState("me"));
        app.Modifier.Fail = true;
        await CaseManager.Instance.CommentHandler.AddCommentAsync(new Comment(A, "Looks good", "Me", DateTime.UtcNow, CommentState.Pending), Array.Empty<MemoryStream>());
        // While the comment still fails to send, the approval is not sent.
        await Assert.ThrowsAsync<HttpRequestException>(() => CaseManager.Instance.CommentHandler.ApproveCase(A, "me"));
        // A failed call is not recorded, so nothing reached the server.
        Assert.Empty(app.Modifier.Calls);

        app.Modifier.Fail = false;
        await CaseManager.Instance.CommentHandler.ApproveCase(A, "me");
        // The queued comment goes first, then the approval.
        Assert.Equal(new[] { "comment Looks good with 0", "approve " + A }, app.Modifier.Calls);
        Case approved = CaseManager.Instance.GetCaseById(A).Value;
        Assert.Equal(Status.Approved, approved.Status);
        Assert.Equal(CaseState.PreparationsDesignApproved, approved.CaseState);
        Assert.Equal(ActionState.None, approved.CurrentActionState("me"));
    }

    [Fact]
    public void Settings_with_their_endpoints_survive_a_restart_in_the_encrypted_store()
    {
        using var app = new AppData();
        string dir = Path.Combine(app.Dir, "secure");
        // Both handlers below must be given the same key and IV, or the second one cannot read the
        // first one's file.
        byte[] key = EncryptionUtilities.Calculate64bitDESKeyFromString("device key"), iv = new byte[16];
        UserSettingsManager settings = UserSettingsManager.Instance;
        settings.Setup(new UserSettingsRepository(new EncryptedDataHandler<UserSettings>(dir, key, iv), new UserSettings()));
        settings.Update(new EndpointConfiguration("app", "secret") { MetadataDiscoveryApiEndPoint = "http://127.0.0.1:5080/discovery" });
        settings.Cutoff = CutOffDate.Month;

        // A new repository on the same directory with no defaults stands in for a restart, so both
        // values must come from the encrypted file.
        settings.Setup(new UserSettingsRepository(new EncryptedDataHandler<UserSettings>(dir, key, iv)));
        Assert.Equal("http://127.0.0.1:5080/discovery", settings.MetadataDiscoveryApiEndPoint);
        Assert.Equal(CutOffDate.Month, settings.Cutoff);
    }
}
