// Stands in for the vendor's identity server as the app's sign-in uses it: OpenID discovery and key
// set, authorize (signs in the seeded user at once), token (authorization_code and refresh_token
// grants), end-session, and the demo proxy that hands the showcase user a token.
using System.Net;
using System.Text;

namespace Communicate.Server;

/// <summary>
/// Registers the sign-in routes on the web app, answering from the seed in Store and the codes and
/// tokens that Tokens keeps. Authorize checks the client id against the seeded clients and
/// redirects with a one-time code tied to that client, redirect address and requested scope,
/// passing state back when given. Token takes the client id and secret from a Basic header, else
/// from the form, redeems a code or refresh token and returns an access token. It adds an identity
/// token only for the code grant, and a new refresh token whenever the granted scope includes
/// offline_access. End-session drops the refresh tokens of the user named by a valid id token hint.
/// </summary>
public static class SignInRoutes
{
    private const string Scopes = "api openid offline_access communicate.connections.read_only data.companies.read_only data.users.read_only consents.read_only";

    public static void Map(WebApplication app)
    {
        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
        {
            var issuer = Program.BaseAddress(request);
            return Program.Json(new Dictionary<string, object>
            {
                ["issuer"] = issuer,
                ["jwks_uri"] = issuer + "/.well-known/openid-configuration/jwks",
                ["authorization_endpoint"] = issuer + "/connect/authorize",
                ["token_endpoint"] = issuer + "/connect/token",
                ["end_session_endpoint"] = issuer + "/connect/endsession",
                ["scopes_supported"] = Scopes.Split(' '),
                ["response_types_supported"] = new[] { "code" },
                ["grant_types_supported"] = new[] { "authorization_code", "refresh_token" },
                ["subject_types_supported"] = new[] { "public" },
                ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                ["token_endpoint_auth_methods_supported"] = new[] { "client_secret_basic", "client_secret_post" }
            });
        });

        app.MapGet("/.well-known/openid-configuration/jwks", (Tokens tokens) => Program.Json(tokens.KeySet()));

        app.MapGet("/connect/authorize", (HttpRequest request, Store store, Tokens tokens) =>
        {
            string clientId = request.Query["client_id"], redirectUri = request.Query["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri) || store.Seed.Clients.All(c => c.Id != clientId))
            {
                return Results.BadRequest("unknown client or no redirect_uri");
            }

            if (request.Query["response_type"] != "code")
            {
                return Results.Redirect(WithQuery(redirectUri, "error", "unsupported_response_type"));
            }

            var user = store.Seed.SignInUser is Guid id ? store.User(id) : store.Seed.Users.FirstOrDefault();
            if (user == null)
            {
                return Results.Redirect(WithQuery(redirectUri, "error", "access_denied"));
            }

            var code = tokens.NewCode(user.Id, clientId, redirectUri, request.Query["scope"]);
            var target = WithQuery(redirectUri, "code", code);
            var state = request.Query["state"].ToString();
            return Results.Redirect(state.Length > 0 ? WithQuery(target, "state", state) : target);
        });

        app.MapPost("/connect/token", async (HttpRequest request, Store store, Tokens tokens) =>
        {
            var form = await request.ReadFormAsync();
            var (clientId, secret) = ClientCredentials(request, form);
            if (store.Seed.Clients.All(c => c.Id != clientId || c.Secret != secret))
            {
                return Program.Json(new { error = "invalid_client" }, 401);
            }

            Guid userId;
            string scope;
            var grant = form["grant_type"].ToString();
            if (grant == "authorization_code")
            {
                if (!tokens.TryRedeemCode(form["code"], clientId, form["redirect_uri"], out userId, out scope))
                {
                    return Program.Json(new { error = "invalid_grant" }, 400);
                }
            }
            else if (grant == "refresh_token")
            {
                if (!tokens.TryRedeemRefreshToken(form["refresh_token"], clientId, out userId, out scope))
                {
                    return Program.Json(new { error = "invalid_grant" }, 400);
                }
            }
            else
            {
                return Program.Json(new { error = "unsupported_grant_type" }, 400);
            }

            var user = store.User(userId);
            var issuer = Program.BaseAddress(request);
            var response = new Dictionary<string, object>
            {
                ["access_token"] = tokens.AccessToken(issuer, user, clientId, scope),
                ["token_type"] = "Bearer",
                ["expires_in"] = Tokens.AccessTokenLifetime,
                ["scope"] = scope ?? ""
            };
            if (grant == "authorization_code")
            {
                response["id_token"] = tokens.IdentityToken(issuer, user, clientId);
            }

            if ((scope ?? "").Split(' ').Contains("offline_access"))
            {
                response["refresh_token"] = tokens.NewRefreshToken(userId, clientId, scope);
            }

            return Program.Json(response);
        });

        app.MapGet("/connect/endsession", (HttpRequest request, Tokens tokens) =>
        {
            var hint = tokens.Validate(request.Query["id_token_hint"]);
            if (Guid.TryParse(hint?.FindFirst("sub")?.Value, out var userId))
            {
                tokens.EndSession(userId);
            }

            string redirect = request.Query["post_logout_redirect_uri"];
            return string.IsNullOrEmpty(redirect) ? Results.Text("Signed out") : Results.Redirect(redirect);
        });

        // The demo proxy: the app's client secret as code, and the showcase user's name.
        app.MapGet("/showcase/token", (HttpRequest request, Store store, Tokens tokens) =>
        {
            var client = store.Seed.Clients.FirstOrDefault(c => c.Secret == request.Query["code"]);
            var user = store.Seed.Users.FirstOrDefault(u => u.ShowcaseUser != null && u.ShowcaseUser == request.Query["showcaseUser"]);
            if (client == null)
            {
                return Results.Unauthorized();
            }

            if (user == null)
            {
                return Results.NotFound();
            }

            return Program.Json(new Dictionary<string, object>
            {
                ["access_token"] = tokens.AccessToken(Program.BaseAddress(request), user, client.Id, Scopes),
                ["expires_in"] = Tokens.AccessTokenLifetime,
                ["token_type"] = "Bearer"
            });
        });
    }

    private static string WithQuery(string address, string name, string value) =>
        address + (address.Contains('?') ? "&" : "?") + name + "=" + Uri.EscapeDataString(value);

    /// <summary>Client id and secret from the Basic authorization header, else from the form.</summary>
    private static (string, string) ClientCredentials(HttpRequest request, IFormCollection form)
    {
        var header = request.Headers.Authorization.ToString();
        if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            var colon = pair.IndexOf(':');
            if (colon > 0)
            {
                return (WebUtility.UrlDecode(pair.Substring(0, colon)), WebUtility.UrlDecode(pair.Substring(colon + 1)));
            }
        }

        return (form["client_id"], form["client_secret"]);
    }
}
