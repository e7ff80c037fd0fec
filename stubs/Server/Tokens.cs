// Stands in for the vendor's identity server's token side: an RSA key made at start, signed JWT access
// and identity tokens, one-time authorization codes and refresh tokens kept in memory.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.IdentityModel.Tokens;

namespace Communicate.Server;

public class Tokens
{
    public const int AccessTokenLifetime = 3600;
    private readonly RsaSecurityKey _key;
    private readonly SigningCredentials _credentials;
    private readonly JwtSecurityTokenHandler _handler = new() { MapInboundClaims = false };
    private readonly Dictionary<string, (Guid UserId, string ClientId, string RedirectUri, string Scope)> _codes = new();
    private readonly Dictionary<string, (Guid UserId, string ClientId, string Scope)> _refreshTokens = new();
    private readonly object _lock = new();

    public Tokens()
    {
        _key = new RsaSecurityKey(RSA.Create(2048)) { KeyId = Guid.NewGuid().ToString("N") };
        _credentials = new SigningCredentials(_key, SecurityAlgorithms.RsaSha256);
    }

    /// <summary>The public half of the signing key, as the key set publishes it.</summary>
    public object KeySet()
    {
        var jwk = JsonWebKeyConverter.ConvertFromRSASecurityKey(_key);
        return new { keys = new[] { new { kty = jwk.Kty, use = "sig", alg = SecurityAlgorithms.RsaSha256, kid = jwk.Kid, n = jwk.N, e = jwk.E } } };
    }

    public string NewCode(Guid userId, string clientId, string redirectUri, string scope)
    {
        var code = NewHandle();
        lock (_lock)
        {
            _codes[code] = (userId, clientId, redirectUri, scope);
        }

        return code;
    }

    /// <summary>A code is good once, for the client and redirect address it was given to.</summary>
    public bool TryRedeemCode(string code, string clientId, string redirectUri, out Guid userId, out string scope)
    {
        lock (_lock)
        {
            userId = Guid.Empty;
            scope = null;
            if (code == null || !_codes.Remove(code, out var grant) || grant.ClientId != clientId || grant.RedirectUri != redirectUri)
            {
                return false;
            }

            userId = grant.UserId;
            scope = grant.Scope;
            return true;
        }
    }

    public string NewRefreshToken(Guid userId, string clientId, string scope)
    {
        var token = NewHandle();
        lock (_lock)
        {
            _refreshTokens[token] = (userId, clientId, scope);
        }

        return token;
    }

    /// <summary>A refresh token is used up by the refresh, which hands out a new one.</summary>
    public bool TryRedeemRefreshToken(string token, string clientId, out Guid userId, out string scope)
    {
        lock (_lock)
        {
            userId = Guid.Empty;
            scope = null;
            if (token == null || !_refreshTokens.TryGetValue(token, out var grant) || grant.ClientId != clientId)
            {
                return false;
            }

            _refreshTokens.Remove(token);
            userId = grant.UserId;
            scope = grant.Scope;
            return true;
        }
    }

    /// <summary>Ends the user's session: the refresh tokens given to them stop working.</summary>
    public void EndSession(Guid userId)
    {
        lock (_lock)
        {
            foreach (var token in _refreshTokens.Where(t => t.Value.UserId == userId).Select(t => t.Key).ToList())
            {
                _refreshTokens.Remove(token);
            }
        }
    }

    /// <summary>The access token carries the claims the app reads: sub, regionId and, for company users, companyId.</summary>
    public string AccessToken(string issuer, SeedUser user, string clientId, string scope)
    {
        var claims = new List<Claim> { new("sub", user.Id.ToString()), new("client_id", clientId) };
        if (user.RegionId != null)
        {
            claims.Add(new Claim("regionId", user.RegionId));
        }

        if (user.CompanyId != null)
        {
            claims.Add(new Claim("companyId", user.CompanyId.Value.ToString()));
        }

        claims.AddRange((scope ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => new Claim("scope", s)));
        return Write(issuer, "api", claims);
    }

    public string IdentityToken(string issuer, SeedUser user, string clientId)
    {
        return Write(issuer, clientId, new[] { new Claim("sub", user.Id.ToString()), new Claim("email", user.Email ?? ""), new Claim("name", user.FullName) });
    }

    /// <summary>The claims of a token this server signed and that has not expired, else null.</summary>
    public ClaimsPrincipal Validate(string token)
    {
        try
        {
            return _handler.ValidateToken(token, new TokenValidationParameters
            {
                IssuerSigningKey = _key,
                ValidateIssuer = false,
                ValidateAudience = false,
                ClockSkew = TimeSpan.Zero
            }, out _);
        }
        catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
        {
            return null;
        }
    }

    private string Write(string issuer, string audience, IEnumerable<Claim> claims)
    {
        var now = DateTime.UtcNow;
        return _handler.WriteToken(new JwtSecurityToken(issuer, audience, claims, now, now.AddSeconds(AccessTokenLifetime), _credentials));
    }

    private static string NewHandle() => Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));
}
