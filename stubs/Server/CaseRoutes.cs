// Stands in for the vendor's case services: metadata discovery (regional service URLs), case origin,
// active regions and the regional case metadata service (case list and updates, a case, increments,
// comment texts, permissions, comments and approvals, new cases, attachment and model files).
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Security.Cryptography;
using LanlaZa.Communicate.MetaDataService.Dto;
using Newtonsoft.Json;
using CreateCase = LanlaZa.Communicate.MetaDataService.Dto.Create.Case;

namespace Communicate.Server;

public static class CaseRoutes
{
    private const int PageSize = 100;

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/regional-services", (HttpRequest request, Store store) =>
            Program.Json(store.Seed.Regions.Select(r => new { RegionId = r.Id, Service = Regional(request, r.Id) })));

        app.MapGet("/api/v1/origins/{countryCode}", (string countryCode, HttpContext context, Store store) =>
        {
            if (Program.Caller(context) == null)
            {
                return Results.Unauthorized();
            }

            var region = RegionOf(store, countryCode);
            return region == null ? Results.NotFound() : Program.Json(new { CaseOrigin = new { CountryCode = countryCode.ToUpperInvariant(), region.Version }, RegionId = region.Id });
        });

        app.MapGet("/api/v1/regions/{countryCode}/{version:int}", (string countryCode, int version, HttpContext context, Store store) =>
        {
            if (Program.Caller(context) == null)
            {
                return Results.Unauthorized();
            }

            var region = RegionOf(store, countryCode);
            return region == null || version != region.Version ? Results.NotFound() : Program.Json(new { RegionId = region.Id });
        });

        app.MapGet("/api/regions/treatmentgroups/{treatmentGroupId:guid}", (Guid treatmentGroupId, HttpContext context, Store store) =>
        {
            var caller = Program.Caller(context);
            if (caller == null)
            {
                return Results.Unauthorized();
            }

            var group = store.TreatmentGroup(treatmentGroupId);
            if (group == null)
            {
                return Results.NotFound();
            }

            if (!group.Members.Contains(caller.Value))
            {
                return Results.StatusCode(403);
            }

            return Program.Json(group.Regions.Count > 0 ? group.Regions : store.Seed.Regions.Select(r => r.Id).ToList());
        });

        // A patient is active where the cases they take part in are.
        app.MapGet("/api/regions/patients/me", (HttpContext context, Store store) =>
        {
            var caller = Program.Caller(context);
            if (caller == null)
            {
                return Results.Unauthorized();
            }

            lock (store.Lock)
            {
                return Program.Json(store.Cases.Values.Where(c => c.Case.Actors.Any(a => a.Id == caller)).Select(c => c.Case.RegionId).Distinct().ToList());
            }
        });

        var regional = app.MapGroup("/regional/{regionId:int}");

        regional.MapGet("/cases", (int regionId, HttpContext context, Store store) =>
        {
            var query = context.Request.Query;
            return WithCaller(context, store, caller =>
            {
                Guid? group = Guid.TryParse(query["treatmentGroupId"], out var g) ? g : null;
                if (group != null && !store.IsMember(caller, group.Value))
                {
                    return Error(403, ErrorCode.CaseAuthorization, "Not a member of the treatment group");
                }

                var from = Time(query["from"]);
                var to = Until(query["to"]);
                Guid? actor = Guid.TryParse(query["actorId"], out var a) ? a : null;
                var page = int.TryParse(query["page"], out var p) ? p : 0;
                var cases = store.Cases.Values
                    .Where(c => c.Case.RegionId == regionId)
                    .Where(c => group != null ? c.Case.TreatmentGroups.Contains(group.Value) : c.Case.Actors.Any(x => x.Id == caller))
                    .Where(c => (from == null || c.Case.UpdatedOn >= from) && (to == null || c.Case.UpdatedOn <= to))
                    .Where(c => actor == null || c.Case.Actors.Any(x => x.Id == actor))
                    .OrderByDescending(c => c.Case.UpdatedOn)
                    .ToList();
                return Program.Json(new CaseList
                {
                    Cases = cases.Skip(page * PageSize).Take(PageSize).Select(c => WithLinks(context.Request, c)).ToList(),
                    Count = cases.Count
                });
            });
        });

        regional.MapGet("/updatedcases", (int regionId, HttpContext context, Store store) =>
        {
            var query = context.Request.Query;
            return WithCaller(context, store, caller =>
            {
                if (!Guid.TryParse(query["treatmentGroupId"], out var group) || Time(query["from"]) is not DateTime from)
                {
                    return Error(400, ErrorCode.Validation, "treatmentGroupId and from are required");
                }

                if (!store.IsMember(caller, group))
                {
                    return Error(403, ErrorCode.CaseAuthorization, "Not a member of the treatment group");
                }

                var to = Until(query["to"]) ?? DateTime.MaxValue;
                var root = Regional(context.Request, regionId);
                return Program.Json(store.Cases.Values
                    .Where(c => c.Case.RegionId == regionId && c.Case.TreatmentGroups.Contains(group))
                    .SelectMany(c => c.Updates.Select(u => (c.Case.Id, Update: u)))
                    .Where(x => x.Update.UpdatedTime >= from && x.Update.UpdatedTime <= to)
                    .OrderBy(x => x.Update.UpdatedTime)
                    .Select(x => new UpdatedCase
                    {
                        CaseId = x.Id,
                        UpdateId = x.Update.Id,
                        UpdatedTime = x.Update.UpdatedTime,
                        Version = x.Update.Version,
                        Href = new Uri($"{root}/cases/{x.Id}/versions/{x.Update.Version}"),
                        IncrementHref = new Uri($"{root}/cases/{x.Id}/increments/{x.Update.Id}")
                    }).ToList());
            });
        });

        regional.MapGet("/cases/{caseId:guid}", (int regionId, Guid caseId, HttpContext context, Store store) =>
            WithCase(context, store, regionId, caseId, (caller, stored) => Program.Json(WithLinks(context.Request, stored))));

        regional.MapGet("/cases/{caseId:guid}/increments/{incrementId:guid}", (int regionId, Guid caseId, Guid incrementId, HttpContext context, Store store) =>
            WithCase(context, store, regionId, caseId, (caller, stored) =>
            {
                var update = stored.Updates.FirstOrDefault(u => u.Id == incrementId);
                if (update == null)
                {
                    return Error(404, ErrorCode.CaseNotFound, $"No increment {incrementId} of case {caseId}");
                }

                SetLinks(context.Request, stored.Case, update.Increment.Comments, update.Increment.Attachments, update.Increment.Scans, update.Increment.Designs);
                return Program.Json(update.Increment);
            }));

        regional.MapGet("/cases/{caseId:guid}/comments/{commentId:guid}/text", (int regionId, Guid caseId, Guid commentId, HttpContext context, Store store) =>
            WithCase(context, store, regionId, caseId, (caller, stored) =>
                stored.CommentTexts.TryGetValue(commentId, out var text) ? Program.Json(text) : Error(404, ErrorCode.CommentNotFound, $"No comment {commentId}")));

        regional.MapGet("/cases/{caseId:guid}/permissions", (int regionId, Guid caseId, HttpContext context, Store store) =>
            WithCase(context, store, regionId, caseId, (caller, stored) => Program.Json(Permissions(caller, stored))));

        regional.MapGet("/cases/{caseId:guid}/attachments/{fileId:guid}", (int regionId, Guid caseId, Guid fileId, HttpContext context, Store store) =>
            WithCase(context, store, regionId, caseId, (caller, stored) =>
            {
                var c = stored.Case;
                var named = c.Attachments.Select(a => a.Id).Concat(c.Comments.SelectMany(m => m.Attachments).Select(a => a.Id))
                    .Concat(c.Scans.Select(s => s.Id)).Concat(c.Designs.Select(d => d.Id));
                if (!named.Contains(fileId) || !store.Files.TryGetValue(fileId, out var bytes))
                {
                    return Error(404, ErrorCode.AttachmentNotFound, $"No file {fileId} in case {caseId}");
                }

                return Results.Bytes(bytes, "application/octet-stream");
            }));

        regional.MapMethods("/cases/{caseId:guid}", new[] { "PATCH" }, async (int regionId, Guid caseId, HttpContext context, Store store) =>
        {
            var form = await context.Request.ReadFormAsync();
            var files = await ReadFiles(form);
            var model = JsonConvert.DeserializeObject<UpdateCaseModel>(form["model"].ToString() is { Length: > 0 } m ? m : "{}");
            return WithCase(context, store, regionId, caseId, (caller, stored) => Update(store, caller, stored, model, files));
        });

        regional.MapPost("/v2/cases", async (int regionId, HttpContext context, Store store) =>
        {
            var form = await context.Request.ReadFormAsync();
            var files = await ReadFiles(form);
            var model = JsonConvert.DeserializeObject<CreateCase>(form["model"].ToString() is { Length: > 0 } m ? m : "null");
            var query = context.Request.Query;
            return WithCaller(context, store, caller =>
            {
                if (model == null || !Guid.TryParse(query["treatmentGroupId"], out var group))
                {
                    return Error(400, ErrorCode.Validation, "A case model and treatmentGroupId are required");
                }

                if (!store.IsMember(caller, group))
                {
                    return Error(403, ErrorCode.CaseAuthorization, "Not a member of the treatment group");
                }

                var created = Create(store, caller, regionId, group, query["caseType"], model, files);
                return Program.Json(new CreatedCase { Id = created.Id });
            });
        });
    }

    private static SeedRegion RegionOf(Store store, string countryCode) =>
        store.Seed.Regions.FirstOrDefault(r => r.Countries.Contains(countryCode, StringComparer.OrdinalIgnoreCase));

    private static string Regional(HttpRequest request, int regionId) => $"{Program.BaseAddress(request)}/regional/{regionId}";

    /// <summary>Times come as "s" format with no offset and mean UTC.</summary>
    private static DateTime? Time(string value) =>
        DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time) ? time : null;

    /// <summary>An end time written to whole seconds (as the app writes it) covers that whole second.</summary>
    private static DateTime? Until(string value) =>
        Time(value) is DateTime time && time.Ticks % TimeSpan.TicksPerSecond == 0 ? time.AddSeconds(1).AddTicks(-1) : Time(value);

    /// <summary>Errors of the regional service carry an ErrorResponse, which the client maps to its exceptions.</summary>
    private static IResult Error(int status, ErrorCode code, string message) =>
        Program.Json(new ErrorResponse { Message = message, ExceptionMessage = message, ExceptionType = code.ToString(), ErrorCode = code }, status);

    private static IResult WithCaller(HttpContext context, Store store, Func<Guid, IResult> action)
    {
        var caller = Program.Caller(context);
        if (caller == null)
        {
            return Error(401, ErrorCode.Authentication, "A valid bearer token is required");
        }

        lock (store.Lock)
        {
            return action(caller.Value);
        }
    }

    private static IResult WithCase(HttpContext context, Store store, int regionId, Guid caseId, Func<Guid, StoredCase, IResult> action) =>
        WithCaller(context, store, caller =>
        {
            if (!store.Cases.TryGetValue(caseId, out var stored) || stored.Case.RegionId != regionId)
            {
                return Error(404, ErrorCode.CaseNotFound, $"No case {caseId}");
            }

            return store.CanSee(caller, stored) ? action(caller, stored) : Error(403, ErrorCode.CaseAuthorization, $"No access to case {caseId}");
        });

    /// <summary>A designed case waits for the doctor's decision; its creator may delete it.</summary>
    private static Permissions Permissions(Guid caller, StoredCase stored)
    {
        var c = stored.Case;
        var designed = c.State == "Designed" || c.State == "TreatmentDesigned";
        var decided = c.StateFlag == "Approved" || c.StateFlag == "Rejected";
        return new Permissions { CanApproveOrReject = designed && !decided, CanDelete = c.CreatorId == caller };
    }

    private static Case WithLinks(HttpRequest request, StoredCase stored)
    {
        var c = stored.Case;
        SetLinks(request, c, c.Comments, c.Attachments, c.Scans, c.Designs);
        return c;
    }

    /// <summary>Files are fetched through the case's attachment route; long comments name their full text.</summary>
    private static void SetLinks(HttpRequest request, Case c, IEnumerable<Comment> comments, IEnumerable<Attachment> attachments, IEnumerable<Scan> scans, IEnumerable<Design> designs)
    {
        var root = $"{Regional(request, ((SeedCase)c).RegionId)}/cases/{c.Id}";
        attachments ??= Enumerable.Empty<Attachment>();
        foreach (var comment in comments ?? Enumerable.Empty<Comment>())
        {
            comment.FullCommentTextHref = comment.MoreTextAvailable ? new Uri($"{root}/comments/{comment.Id}/text") : null;
            attachments = attachments.Concat(comment.Attachments);
        }

        foreach (var attachment in attachments)
        {
            attachment.Href = $"{root}/attachments/{attachment.Id}";
        }

        foreach (var model in (scans ?? Enumerable.Empty<Model>()).Concat(designs ?? Enumerable.Empty<Model>()))
        {
            model.Href = new Uri($"{root}/attachments/{model.Id}");
        }
    }

    private static async Task<List<(string Name, byte[] Bytes)>> ReadFiles(IFormCollection form)
    {
        var files = new List<(string, byte[])>();
        foreach (var file in form.Files)
        {
            using var stream = new MemoryStream();
            await file.CopyToAsync(stream);
            files.Add((file.FileName, stream.ToArray()));
        }

        return files;
    }

    private static Attachment StoreFile(Store store, string name, byte[] bytes, DateTime now)
    {
        var attachment = new Attachment
        {
            Id = Guid.NewGuid(),
            Name = name,
            Hash = Convert.ToHexString(SHA1.HashData(bytes)),
            FileType = Path.GetExtension(name).TrimStart('.').ToLowerInvariant(),
            Type = "Attachment",
            Created = now,
            Updated = now
        };
        store.Files[attachment.Id] = bytes;
        return attachment;
    }

    private static Comment NewComment(StoredCase stored, Guid id, string text, string importance, string author, IList<Attachment> attachments, DateTime now)
    {
        var comment = new Comment
        {
            Id = id == Guid.Empty ? Guid.NewGuid() : id,
            ShortComment = text.Length > Comment.CommentMaxLength ? text.Substring(0, Comment.CommentMaxLength) : text,
            MoreTextAvailable = text.Length > Comment.CommentMaxLength,
            Author = author,
            Timestamp = now,
            Importance = importance,
            Attachments = attachments
        };
        stored.CommentTexts[comment.Id] = text;
        return comment;
    }

    /// <summary>A comment with its files and/or a new state, recorded as the case's next version.</summary>
    private static IResult Update(Store store, Guid caller, StoredCase stored, UpdateCaseModel model, List<(string Name, byte[] Bytes)> files)
    {
        if (model.Comment == null && model.State == null)
        {
            return Error(400, ErrorCode.InvalidCaseCommandType, "Nothing to update");
        }

        if (model.State != null)
        {
            var results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(model.State, new ValidationContext(model.State), results, true))
            {
                return Error(400, ErrorCode.UnsupportedState, string.Join(" ", results.Select(r => r.ErrorMessage)));
            }

            var decision = model.State.ApprovalStatus?.ToLowerInvariant() is "approved" or "rejected";
            if (decision && !Permissions(caller, stored).CanApproveOrReject)
            {
                return Error(403, ErrorCode.Authorization, $"Case {stored.Case.Id} is not waiting for approval");
            }
        }

        if (model.Comment != null && stored.CommentTexts.ContainsKey(model.Comment.Id))
        {
            return Error(400, ErrorCode.DuplicateComment, $"Comment {model.Comment.Id} exists");
        }

        var user = store.User(caller);
        store.AddUpdate(stored, increment =>
        {
            var now = increment.UpdatedOn;
            if (model.State != null)
            {
                if (model.State.WorkflowStep != null)
                {
                    stored.Case.State = increment.State = model.State.WorkflowStep;
                }

                if (model.State.ApprovalStatus != null)
                {
                    var flag = char.ToUpperInvariant(model.State.ApprovalStatus[0]) + model.State.ApprovalStatus.Substring(1).ToLowerInvariant();
                    stored.Case.StateFlag = increment.StateFlag = flag;
                }
            }

            if (model.Comment != null)
            {
                var attachments = files.Select(f => StoreFile(store, f.Name, f.Bytes, now)).ToList();
                var comment = NewComment(stored, model.Comment.Id, model.Comment.Text ?? "", model.Comment.Importance, user?.FullName, attachments, now);
                stored.Case.Comments.Insert(0, comment);
                increment.Comments.Add(comment);
            }
        });
        return Results.Ok();
    }

    /// <summary>A new case from the app's model: its scan files by the scan types named, other files as attachments.</summary>
    private static SeedCase Create(Store store, Guid caller, int regionId, Guid group, string caseType, CreateCase model, List<(string Name, byte[] Bytes)> files)
    {
        var now = DateTime.UtcNow;
        var user = store.User(caller);
        var @case = new SeedCase
        {
            Id = Guid.NewGuid(),
            Version = 1,
            RegionId = regionId,
            TreatmentGroups = new[] { group, model.ReceiverAccountId }.Where(g => g != Guid.Empty).Distinct().ToList(),
            PatientName = $"{model.PatientFirstName} {model.PatientLastName}".Trim(),
            Patient = new Patient { FirstName = model.PatientFirstName, LastName = model.PatientLastName },
            Created = now,
            UpdatedOn = now,
            ReceivedOn = now,
            CreatorId = caller,
            State = "Created",
            StateFlag = "Created",
            DeliveryDate = model.DeliveryDate == DateTime.MinValue ? null : model.DeliveryDate,
            OrderNo = model.OrderNo,
            ScanSource = model.ScanSource,
            Application = caseType,
            Actors = new List<Actor> { new() { Id = caller, Name = user?.FullName, Email = user?.Email, Roles = new List<string> { "Doctor" } } },
            ModelElements = model.ModelElements.Select(e => new ModelElement
            {
                BridgeType = e.BridgeType,
                PonticBaseShape = e.PonticBaseShape,
                Shade = e.Shade,
                ShadeDisplayName = e.Shade,
                Material = e.Material,
                MaterialDisplayName = e.Material,
                ProcessStatus = e.ProcessStatus,
                PreparationLineFileName = e.MarginLineFile,
                Restorations = e.TypeIds.Select(t => new Restoration { RestorationType = t.Type, Unn = t.ToothNumber }).ToList()
            }).ToList()
        };
        Store.Normalize(@case);
        foreach (var (name, bytes) in files)
        {
            var file = StoreFile(store, name, bytes, now);
            var scanType = model.ScanTypes.FirstOrDefault(s => s.FileName == name);
            if (scanType == null)
            {
                @case.Attachments.Add(file);
            }
            else
            {
                @case.Scans.Add(new Scan { Id = file.Id, Type = scanType.Type, JawType = scanType.JawType, FileType = file.FileType, Hash = file.Hash, ScanTimestamp = now });
            }
        }

        var texts = new Dictionary<Guid, string>();
        foreach (var comment in model.Comments ?? new List<LanlaZa.Communicate.MetaDataService.Dto.Create.Comment>())
        {
            var id = comment.Id == Guid.Empty ? Guid.NewGuid() : comment.Id;
            texts[id] = comment.Text ?? "";
            @case.Comments.Add(new Comment { Id = id, ShortComment = comment.Text ?? "", Author = user?.FullName, Timestamp = now, Importance = comment.Importance });
        }

        store.AddCase(@case, texts);
        return @case;
    }
}
