// Stands in for the vendor's identity services as the app reads the signed-in user: the identity data
// service (its discovery document, users, companies, company logos), the treatment groups service
// (a user's groups in the current company, group logos), the connections service (its discovery
// document and a group's connections), the consents service (a company's agreements) and the push
// subscriptions of the user service.
using System.Text.Json;
using LanlaZa.Communicate.Connections.Client;
using LanlaZa.Identity.Data.Dto;
using LanlaZa.Identity.TreatmentGroups.Dto;
using Newtonsoft.Json.Linq;
using Connections = LanlaZa.Communicate.Connections.Client;

namespace Communicate.Server;

public static class IdentityRoutes
{
    /// <summary>System.Text.Json with names as declared, as the identity, group and connection clients send and read.</summary>
    private static readonly JsonSerializerOptions Plain = new();

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/.discover/api-configuration/v1", (HttpRequest request) =>
        {
            var api = Program.BaseAddress(request) + "/api";
            return Results.Json(new IdentityApiDiscovery
            {
                ImportUserEndpoint = api + "/import",
                MailEndpoint = api + "/mail",
                UsersEndpoint = api + "/users",
                PatientsEndpoint = api + "/patients",
                RolesEndpoint = api + "/roles",
                CompaniesEndpoint = api + "/companies",
                GroupsEndpoint = api + "/groups",
                AuthorizationEndpoint = api + "/authorization"
            }, Plain);
        });

        // A user by id or e-mail.
        app.MapGet("/api/users/{identifier}", (string identifier, HttpContext context, Store store) => WithCaller(context, caller =>
        {
            var user = store.Seed.Users.FirstOrDefault(u => u.Id.ToString() == identifier.ToLowerInvariant() || string.Equals(u.Email, identifier, StringComparison.OrdinalIgnoreCase));
            return user == null ? Results.NotFound() : Results.Json(new User
            {
                Id = user.Id,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email,
                Roles = AssignedRoles(user.Roles)
            }, Plain);
        }));

        // A company by id or name.
        app.MapGet("/api/companies/{identifier}", (string identifier, HttpContext context, Store store) => WithCaller(context, caller =>
        {
            var company = store.Seed.Companies.FirstOrDefault(c => c.Id.ToString() == identifier.ToLowerInvariant() || c.Name == identifier);
            return company == null ? Results.NotFound() : Results.Json(new Company
            {
                Name = company.Name,
                Address = new Address { Country = company.Country },
                Roles = AssignedRoles(company.Roles)
            }, Plain);
        }));

        // Logos are read without a token.
        app.MapGet("/api/companies/{companyId:guid}/logo", (Guid companyId, Store store) =>
            Logo(store.Seed.Companies.FirstOrDefault(c => c.Id == companyId)?.Logo));

        // The user's groups in the company the token names, a page at a time (pages start at 1).
        app.MapGet("/api/companies/current/users/{userId:guid}/treatmentgroups", (Guid userId, HttpContext context, Store store) => WithCaller(context, caller =>
        {
            var companyId = CompanyOf(context);
            var query = context.Request.Query;
            var page = int.TryParse(query["page"], out var p) && p > 0 ? p : 1;
            var pageSize = int.TryParse(query["pageSize"], out var s) && s > 0 ? s : 100;
            var groups = store.Seed.TreatmentGroups.Where(g => g.CompanyId == companyId && g.Members.Contains(userId));
            return Results.Json(new LanlaZa.Identity.TreatmentGroups.Dto.PagedResult<TreatmentGroup>
            {
                Items = groups.Skip((page - 1) * pageSize).Take(pageSize).Select(g => new TreatmentGroup { Id = g.Id }).ToList()
            }, Plain);
        }));

        app.MapGet("/api/treatmentgroups/{id:guid}/logo", (Guid id, Store store) => Logo(store.TreatmentGroup(id)?.Logo));

        app.MapGet("/api/.discover/api-configuration/v2", (HttpRequest request) =>
            Results.Json(new ConnectionApiDiscovery { ConnectionsEndpoint = Program.BaseAddress(request) + "/api/connections" }, Plain));

        // A group's connections, for its members.
        app.MapGet("/api/connections", (HttpContext context, Store store) => WithCaller(context, caller =>
        {
            var query = context.Request.Query;
            var group = Guid.TryParse(query["treatmentGroupId"], out var id) ? store.TreatmentGroup(id) : null;
            if (group == null)
            {
                return Results.NotFound();
            }

            if (!group.Members.Contains(caller))
            {
                return Results.StatusCode(403);
            }

            var page = int.TryParse(query["page"], out var p) && p > 0 ? p : 1;
            var pageSize = int.TryParse(query["pageSize"], out var s) && s > 0 ? s : 100;
            return Results.Json(new Connections.PagedResult<Connection>
            {
                Items = group.Connections.Skip((page - 1) * pageSize).Take(pageSize).Select(r => new Connection { Recipient = r }).ToList()
            }, Plain);
        }));

        // A company's agreements, each saying whether it was accepted, for the company's own users.
        app.MapGet("/companies/{companyId:guid}/agreements", (Guid companyId, HttpContext context, Store store) => WithCaller(context, caller =>
        {
            var company = store.Seed.Companies.FirstOrDefault(c => c.Id == companyId);
            if (company == null)
            {
                return Results.NotFound();
            }

            if (CompanyOf(context) != companyId)
            {
                return Results.StatusCode(403);
            }

            return Program.Json(company.Agreements.Select(a => new JObject { ["name"] = a.Name, ["accepted"] = a.Accepted }));
        }));

        // The signed-in user's push subscription and the device token it is paired with.
        app.MapPut("/subscriptions/me", (HttpContext context, Store store) => WithCaller(context, caller =>
        {
            lock (store.Lock)
            {
                store.Subscriptions.TryAdd(caller, null);
            }

            return Results.NoContent();
        }));

        app.MapDelete("/subscriptions/me", (HttpContext context, Store store) => WithCaller(context, caller =>
        {
            lock (store.Lock)
            {
                return store.Subscriptions.Remove(caller) ? Results.NoContent() : Results.NotFound();
            }
        }));

        app.MapPut("/subscriptions/me/firebase", async (HttpContext context, Store store) =>
        {
            var body = await JsonSerializer.DeserializeAsync<JsonElement>(context.Request.Body);
            var token = body.ValueKind == JsonValueKind.Object && body.TryGetProperty("token", out var t) ? t.GetString() : null;
            return WithCaller(context, caller =>
            {
                if (string.IsNullOrEmpty(token))
                {
                    return Results.BadRequest("token is required");
                }

                lock (store.Lock)
                {
                    if (!store.Subscriptions.ContainsKey(caller))
                    {
                        return Results.NotFound();
                    }

                    store.Subscriptions[caller] = token;
                    return Results.NoContent();
                }
            });
        });

        app.MapDelete("/subscriptions/me/firebase", (HttpContext context, Store store) => WithCaller(context, caller =>
        {
            lock (store.Lock)
            {
                if (!store.Subscriptions.ContainsKey(caller))
                {
                    return Results.NotFound();
                }

                store.Subscriptions[caller] = null;
                return Results.NoContent();
            }
        }));
    }

    private static IResult WithCaller(HttpContext context, Func<Guid, IResult> action)
    {
        var caller = Program.Caller(context);
        return caller == null ? Results.Unauthorized() : action(caller.Value);
    }

    /// <summary>The company the bearer token names.</summary>
    private static Guid? CompanyOf(HttpContext context) =>
        Guid.TryParse(Program.Claims(context)?.FindFirst("companyId")?.Value, out var id) ? id : null;

    private static List<AssignedRole> AssignedRoles(IEnumerable<string> roles) => roles.Select(r => new AssignedRole { Name = r, Label = r }).ToList();

    /// <summary>The image bytes with their type, or 404 when there is none.</summary>
    public static IResult Logo(string base64)
    {
        if (string.IsNullOrEmpty(base64))
        {
            return Results.NotFound();
        }

        var bytes = Convert.FromBase64String(base64);
        var type = bytes.Length > 3 && bytes[0] == 0x89 && bytes[1] == (byte)'P' ? "image/png"
            : bytes.Length > 3 && bytes[0] == 0xFF && bytes[1] == 0xD8 ? "image/jpeg"
            : bytes.Length > 3 && bytes[0] == (byte)'G' && bytes[1] == (byte)'I' ? "image/gif"
            : "application/octet-stream";
        return Results.Bytes(bytes, type);
    }
}
