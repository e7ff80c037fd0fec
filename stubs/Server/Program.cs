// Stands in for the vendor's cloud services that the app's clients call: sign-in and tokens (OpenID
// discovery, key set, authorize, token, end-session, the demo proxy), identity data, treatment groups,
// connections, metadata discovery, regional URLs, case origin, active regions, the regional case
// metadata service with its files, consents and push subscriptions. One ASP.NET Core app on the
// loopback address given by --urls, answering from an in-memory store that starts from the JSON seed
// file given by --seed and keeps what it is sent.
//
// Every service sits under the one address, so the app's endpoint settings all take it: identity and
// data service at the address, metadata discovery, case origin and active regions at address + "/api",
// the demo proxy at address + "/showcase/token". The regional services are at address + "/regional/{id}".
using System.Security.Claims;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;

namespace Communicate.Server;

public static class Program
{
    public static void Main(string[] args)
    {
        var app = Build(args);
        app.Start();
        foreach (var address in Addresses(app))
        {
            Console.WriteLine($"Server stand-in listening on {address}");
        }

        app.WaitForShutdown();
    }

    /// <summary>The app with its routes, on the addresses --urls names, with the store read from --seed.</summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var seedPath = builder.Configuration["seed"] ?? throw new ArgumentException("--seed <file> names the JSON seed file");
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton(new Store(Seed.Load(seedPath)));
        builder.Services.AddSingleton<Tokens>();

        var app = builder.Build();
        SignInRoutes.Map(app);
        IdentityRoutes.Map(app);
        CaseRoutes.Map(app);
        return app;
    }

    /// <summary>The addresses the started app listens on (a port 0 in --urls is resolved here).</summary>
    public static IEnumerable<string> Addresses(WebApplication app) =>
        app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses;

    /// <summary>The address the caller reached this server under; the links it hands out start with it.</summary>
    public static string BaseAddress(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}";

    /// <summary>The claims of a valid bearer token, or null.</summary>
    public static ClaimsPrincipal Claims(HttpContext context)
    {
        var header = context.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
            ? context.RequestServices.GetRequiredService<Tokens>().Validate(header.Substring(7).Trim())
            : null;
    }

    /// <summary>The signed-in user named by a valid bearer token, or null.</summary>
    public static Guid? Caller(HttpContext context) =>
        Guid.TryParse(Claims(context)?.FindFirst("sub")?.Value, out var id) ? id : null;

    /// <summary>Newtonsoft.Json with default settings, as the metadata, discovery and token clients read it.</summary>
    public static IResult Json(object value, int statusCode = 200) =>
        Results.Text(JsonConvert.SerializeObject(value), "application/json", statusCode: statusCode);
}
