// Stands in for the storage of the vendor's cloud services: everything the server stand-in answers
// from, loaded from the seed and kept in memory with what the app sends (comments, approvals, new
// cases, push subscriptions).
using System.Security.Cryptography;
using LanlaZa.Communicate.MetaDataService.Dto;
using Newtonsoft.Json;

namespace Communicate.Server;

/// <summary>One step of a case's history: what changed, as the update list and the increment give it.</summary>
public class CaseUpdate
{
    public Guid Id { get; set; }
    public int Version { get; set; }
    public DateTime UpdatedTime { get; set; }
    public CaseIncrement Increment { get; set; }
}

public class StoredCase
{
    public SeedCase Case { get; set; }
    public List<CaseUpdate> Updates { get; } = new();
    /// <summary>Full comment texts by comment id; the case holds the short form.</summary>
    public Dictionary<Guid, string> CommentTexts { get; } = new();
}

public class Store
{
    public readonly object Lock = new();
    public Seed Seed { get; }
    public Dictionary<Guid, StoredCase> Cases { get; } = new();
    public Dictionary<Guid, byte[]> Files { get; } = new();
    /// <summary>Push subscriptions by user id, with the device token they are paired to (null when unpaired).</summary>
    public Dictionary<Guid, string> Subscriptions { get; } = new();

    public Store(Seed seed)
    {
        Seed = seed;
        foreach (var file in seed.Files)
        {
            Files[file.Id] = Convert.FromBase64String(file.Base64 ?? "");
        }

        foreach (var seedCase in seed.Cases)
        {
            AddCase(seedCase, new Dictionary<Guid, string>());
        }
    }

    /// <summary>
    /// Keeps a case as its first update. A comment longer than the short form is cut, its full text
    /// kept for the text route.
    /// </summary>
    public StoredCase AddCase(SeedCase @case, Dictionary<Guid, string> commentTexts)
    {
        Normalize(@case);
        @case.Version = Math.Max(@case.Version, 1);
        // A file the seed gives without a hash gets the SHA1 of its bytes.
        string HashOf(Guid id, string given) => given ?? (Files.TryGetValue(id, out var bytes) ? Convert.ToHexString(SHA1.HashData(bytes)) : null);
        foreach (var attachment in @case.Attachments.Concat(@case.Comments.SelectMany(c => c.Attachments)))
        {
            attachment.Hash = HashOf(attachment.Id, attachment.Hash);
        }

        foreach (var model in @case.Scans.Concat<Model>(@case.Designs))
        {
            model.Hash = HashOf(model.Id, model.Hash);
        }

        var stored = new StoredCase { Case = @case };
        foreach (var comment in @case.Comments)
        {
            var text = commentTexts.TryGetValue(comment.Id, out var full) ? full : comment.ShortComment ?? "";
            stored.CommentTexts[comment.Id] = text;
            comment.MoreTextAvailable = text.Length > Comment.CommentMaxLength;
            comment.ShortComment = comment.MoreTextAvailable ? text.Substring(0, Comment.CommentMaxLength) : text;
        }

        var increment = Snapshot(@case);
        stored.Updates.Add(new CaseUpdate { Id = increment.Id, Version = @case.Version, UpdatedTime = @case.UpdatedOn, Increment = increment });
        Cases[@case.Id] = stored;
        return stored;
    }

    public SeedUser User(Guid id) => Seed.Users.FirstOrDefault(u => u.Id == id);

    public SeedTreatmentGroup TreatmentGroup(Guid id) => Seed.TreatmentGroups.FirstOrDefault(g => g.Id == id);

    public bool IsMember(Guid userId, Guid treatmentGroupId) => TreatmentGroup(treatmentGroupId)?.Members.Contains(userId) == true;

    /// <summary>A user sees a case through a treatment group they belong to, or as one of its actors.</summary>
    public bool CanSee(Guid userId, StoredCase stored) =>
        stored.Case.TreatmentGroups.Any(g => IsMember(userId, g)) || stored.Case.Actors.Any(a => a.Id == userId);

    /// <summary>Records a change as the next version: the case moves on and an increment with the change is kept.</summary>
    public CaseUpdate AddUpdate(StoredCase stored, Action<CaseIncrement> change)
    {
        var now = DateTime.UtcNow;
        var @case = stored.Case;
        @case.Version++;
        @case.UpdatedOn = now;
        var increment = Snapshot(@case);
        increment.Actors = new List<Actor>();
        increment.Comments = new List<Comment>();
        increment.Attachments = new List<Attachment>();
        increment.Scans = null;
        increment.Designs = null;
        change(increment);
        var update = new CaseUpdate { Id = increment.Id, Version = @case.Version, UpdatedTime = now, Increment = increment };
        stored.Updates.Add(update);
        return update;
    }

    /// <summary>The whole case as an increment, the form its first version takes.</summary>
    private static CaseIncrement Snapshot(Case @case)
    {
        var json = JsonConvert.SerializeObject(@case);
        var increment = JsonConvert.DeserializeObject<CaseIncrement>(json);
        increment.CaseId = @case.Id;
        increment.Id = Guid.NewGuid();
        return increment;
    }

    /// <summary>The lists a case always carries are never missing.</summary>
    public static void Normalize(Case @case)
    {
        @case.Actors ??= new List<Actor>();
        @case.Comments ??= new List<Comment>();
        @case.ModelElements ??= new List<ModelElement>();
        @case.Attachments ??= new List<Attachment>();
        @case.Scans ??= new List<Scan>();
        @case.Designs ??= new List<Design>();
        @case.PatientName ??= $"{@case.Patient?.FirstName} {@case.Patient?.LastName}".Trim();
        foreach (var actor in @case.Actors)
        {
            actor.Roles ??= new List<string>();
        }

        foreach (var element in @case.ModelElements)
        {
            element.Restorations ??= new List<Restoration>();
        }

        foreach (var comment in @case.Comments)
        {
            comment.Attachments ??= new List<Attachment>();
        }
    }
}
