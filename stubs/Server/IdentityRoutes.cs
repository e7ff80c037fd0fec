// Stands in for the vendor's identity data service (its discovery document, users, companies and
// company logos), as the app reads the signed-in user and their company.
using System.Text.Json;

namespace Communicate.Server;

public static class IdentityRoutes
{
    /// <summary>System.Text.Json with names as declared, as the identity clients send and read.</summary>
    private static readonly JsonSerializerOptions Plain = new();

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/.discover/api-configuration/v1", (HttpRequest request) =>
        {
            var api = Program.BaseAddress(request) + "/api";
            return Results.Json(new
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
        app.MapGet("/api/users/{identifier}", (string identifier, HttpContext context, Store store) =>
        {
            if (Program.Caller(context) == null)
            {
                return Results.Unauthorized();
            }

            var user = store.Seed.Users.FirstOrDefault(u => u.Id.ToString() == identifier.ToLowerInvariant() || string.Equals(u.Email, identifier, StringComparison.OrdinalIgnoreCase));
            if (user == null)
            {
                return Results.NotFound();
            }

            return Results.Json(new { user.Id, user.FirstName, user.LastName, user.Email, Roles = AssignedRoles(user.Roles) }, Plain);
        });

        // A company by id or name.
        app.MapGet("/api/companies/{identifier}", (string identifier, HttpContext context, Store store) =>
        {
            if (Program.Caller(context) == null)
            {
                return Results.Unauthorized();
            }

            var company = store.Seed.Companies.FirstOrDefault(c => c.Id.ToString() == identifier.ToLowerInvariant() || c.Name == identifier);
            if (company == null)
            {
                return Results.NotFound();
            }

            return Results.Json(new { company.Id, company.Name, Address = new { company.Country }, Roles = AssignedRoles(company.Roles) }, Plain);
        });

        // Logos are read without a token.
        app.MapGet("/api/companies/{companyId:guid}/logo", (Guid companyId, Store store) =>
            Logo(store.Seed.Companies.FirstOrDefault(c => c.Id == companyId)?.Logo));
    }

    private static List<object> AssignedRoles(IEnumerable<string> roles) => roles.Select(r => (object)new { Name = r, Label = r }).ToList();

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
