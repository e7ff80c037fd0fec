/*
 * Builds a throwaway app data folder and sets up the process-wide managers over subfolders of it,
 * so tests can drive the managers against real files. The constructor runs Start once, and calling
 * Start again rebuilds the settings, user and case managers over the same folder, so later setup
 * reads back what earlier code wrote. Dispose deletes the folder. FakeCaseModifier plays the
 * server for comments: it records each call, and while Fail is set it fails comment calls. NewCase
 * builds a ready-made Case with one lab actor, one crown model, a Pending state and sent comments.
 */
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Handlers;
using LanlaZa.Mobile.Managers.Repositories;
using Xunit;

namespace Communicate.Tests.Managers;

/// <summary>The managers are process-wide singletons, so their tests run one at a time.</summary>
[CollectionDefinition("Managers", DisableParallelization = true)]
public class ManagersCollection { }

/// <summary>
/// A fresh app data folder with the managers joined over it as the app's start joins them;
/// Start() again is a restart that reads everything back from the folder.
/// </summary>
internal sealed class AppData : IDisposable
{
    /// <summary>
    /// Created once per instance, so every Start points the managers at the same folder.
    /// </summary>
    public string Dir { get; } = Directory.CreateTempSubdirectory("managers").FullName;
    public FakeCaseModifier Modifier { get; } = new();

    public AppData() => Start();

    public void Start()
    {
        Microsoft.Maui.Storage.FileSystem.Root = Dir;
        var settings = new DataHandler<UserSettings>(Path.Combine(Dir, "settings"));
        // If a "Settings" entry is already on disk, the repository is built over it; otherwise it
        // starts from a new UserSettings.
        UserSettingsManager.Instance.Setup(settings.Exists("Settings")
            ? new UserSettingsRepository(settings)
            : new UserSettingsRepository(settings, new UserSettings()));
        UserManager.Instance.SetupRepository(new UserRepository(new DataHandler<User>(Path.Combine(Dir, "user"))));
        // The same image storage is handed to CaseManager and to the CommentHandler.
        var images = new ImageDiskStorage(new ImageRepository(new DataHandler<byte[]>(Path.Combine(Dir, "images"))));
        var pending = new PendingDataRepository(new DataHandler<List<PendingComment>>(Path.Combine(Dir, "pending")));
        // The CommentHandler gets CaseManager.Instance and Modifier. Because Modifier belongs to
        // this object, its Fail flag and Calls list carry over across Start calls.
        CaseManager.Instance.Setup(
            new CaseRepository(new DataHandler<List<Case>>(Path.Combine(Dir, "cases")), new ResourceHandler(Path.Combine(Dir, "models"))),
            images, new CommentHandler(CaseManager.Instance, images, pending, Modifier));
    }

    /// <summary>
    /// The patient name must contain a space: for "Ann Lee" the first name is "Ann", the last name
    /// is "Lee" and CaseNumber is "N-7". With no space, Split(' ')[1] throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static Case NewCase(string id, string patient, int daysAgo, string labId, params string[] comments)
    {
        var c = new Case(id)
        {
            PatientFirstName = patient.Split(' ')[0], PatientLastName = patient.Split(' ')[1],
            CaseNumber = "N-" + patient.Length, Modified = DateTime.UtcNow.AddDays(-daysAgo),
        };
        c.Actors.Add(new CaseActor(labId, "Lab " + labId, labId + "@lab.test", new HashSet<ActorRole> { ActorRole.Designer }));
        c.ModelElements.Add(new ModelInfo("m-" + id, new ModelResource(id + ".dcm", "/models/" + id, "AB"),
            new RenderInfo(MaterialShaderType.TexturedWax, 1f), ModelType.Crown, ModelAffiliation.Upper));
        c.UpdateStateHistory(false, Status.Pending, "me");
        // Each comment is by "Lab", in the Sent state and stamped one minute after Modified, in
        // the order given.
        foreach (string text in comments)
            c.AddComment(new Comment(id, Guid.NewGuid(), text, "Lab", c.Modified.AddMinutes(1), CommentState.Sent));
        return c;
    }

    public void Dispose() => Directory.Delete(Dir, true);
}

/// <summary>The server side of comments: takes them, or fails while Fail is set.</summary>
internal sealed class FakeCaseModifier : ICaseModifier
{
    public bool Fail { get; set; }
    public List<string> Calls { get; } = new();
    public bool InProgress => false;
    public bool IsCancelled => false;

    public Task AddCommentAsync(string caseId, Comment comment, List<Stream> attachmentStreams)
    {
        // Returns a faulted task instead of throwing, so the failure shows at the caller's await,
        // and nothing is added to Calls.
        if (Fail)
            return Task.FromException(new HttpRequestException("server unreachable"));
        // For example, "comment Hi with 0" for a comment with no attachment streams.
        Calls.Add($"comment {comment.Text} with {attachmentStreams.Count}");
        return Task.CompletedTask;
    }

    public Task ApproveCaseAsync(string caseId)
    {
        // Approvals are recorded, but rejections are not.
        Calls.Add("approve " + caseId);
        return Task.CompletedTask;
    }

    public Task RejectCaseAsync(string caseId) => Task.CompletedTask;
    public Task<LanlaZa.Communicate.MetaDataService.Dto.Permissions> GetPermissionsAsync(string caseId) => Task.FromResult<LanlaZa.Communicate.MetaDataService.Dto.Permissions>(null);
    public void Cancel() { }
    public void Dispose() { }
}
