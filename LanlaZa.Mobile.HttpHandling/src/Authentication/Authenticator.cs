/*
 * Obtains and keeps an OAuth access token from an identity server for the app's HTTP calls. A
 * session starts either with SetupAsync, which reads the server's discovery document and exchanges
 * an authorization code for a token, or with SetupCached, which adopts a stored token. Both set
 * IsInitialized, which GetToken requires. Each GetToken call goes through ValidateToken, which
 * holds a one-slot semaphore while it swaps an expired token for one obtained with the refresh
 * token, then reports the new token to the listener. When a refresh yields no access token, the
 * listener is told the token expired, at most once per ReLoginBlockTime seconds, and the call
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using IdentityModel.Client;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Exceptions;

namespace LanlaZa.Mobile.HttpHandling.Authentication
{
    public class Authenticator : IAuthenticator
    {
        /// <summary>
        /// Minimum gap in seconds between TokenExpired notifications while refreshes keep failing;
        /// see the trace in ValidateToken.
        /// </summary>
        private const int ReLoginBlockTime = 15; //seconds
        private readonly string _clientId;
        private readonly string _clientSecret;
        private readonly string _identityServiceEndpoint;
        private readonly string _authRedirectUri;
        private readonly string _logoutRedirectUri;
        /// <summary>
        /// One client serves the discovery, code exchange and refresh requests for the whole life
        /// of the instance.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// With an initial and maximum count of 1, only one ValidateToken call at a time checks and
        /// replaces _token. Concurrent GetToken callers wait and then see the already refreshed
        /// token instead of each refreshing.
        /// </summary>
        private readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1, 1);
        private Token _token;
        /// <summary>
        /// Time of the last TokenExpired notification. It starts at DateTime.MinValue, so the first
        /// failed refresh always notifies.
        /// </summary>
        private DateTime _tokenRefreshStartedAt;

        public bool IsInitialized { get; private set; }
        public bool IsDemo => false;
        /// <summary>
        /// Builds the authorize URL for the authorization code flow. The offline_access scope asks
        /// the server for the refresh token that RefreshAuthentication uses later.
        /// </summary>
        public string AuthorizationFlowEndpoint => _identityServiceEndpoint
            .AppendPathSegments("connect/authorize")
            .SetQueryParams(new
            {
                client_id = _clientId,
                redirect_uri = _authRedirectUri,
                response_type = "code",
                scope = "api openid offline_access communicate.connections.read_only data.companies.read_only data.users.read_only consents.read_only"
            });

        /// <summary>
        /// Reads the current token's identity token, so it can only be used after SetupAsync or
        /// SetupCached has stored a token.
        /// </summary>
        public string LogoutFlowEndpoint => _identityServiceEndpoint
            .AppendPathSegments("/connect/endsession")
            .SetQueryParams(new
            {
                id_token_hint = _token.IdentityToken,
                post_logout_redirect_uri = _logoutRedirectUri
            });

        public IReadOnlyCollection<UserType> RestrictedUsers { get; }
        public IAuthenticatorListener AuthenticatorListener { get; set; }

        public Authenticator(string clientAppId, string clientAppSecret, string identityServiceEndpoint, string authRedirectUri, string logoutRedirectUri, params UserType[] restrictedUsers)
        {
            _clientId = clientAppId;
            _clientSecret = clientAppSecret;
            _identityServiceEndpoint = identityServiceEndpoint;
            _authRedirectUri = authRedirectUri;
            _logoutRedirectUri = logoutRedirectUri;
            // The set drops duplicate user types passed in restrictedUsers.
            RestrictedUsers = new HashSet<UserType>(restrictedUsers);
        }

        /// <summary>
        /// Used for welcome page with a handshake to log in. Requires an authorization code in order to get a token. 
        /// </summary>
        /// <param name="code">The authorization code.</param>
        public async Task SetupAsync(string code)
        {
            // The discovery document supplies the token endpoint. A discovery error is rethrown as
            // a plain Exception carrying the error text, and no token is requested.
            var discoveryDocument = await _client.GetDiscoveryDocumentAsync(_identityServiceEndpoint);
            if (discoveryDocument.IsError)
            {
                throw new Exception(discoveryDocument.Error);
            }

            _token = await AuthenticateUser(_client, _clientId, _clientSecret, code, discoveryDocument.TokenEndpoint, _authRedirectUri);
            AuthenticatorListener?.TokenRefreshed(_token);
            IsInitialized = true;
        }

        /// <summary>
        /// Used to login and refresh tokens for cached tokens. Requires the token to exist in order to work.
        /// </summary>
        public async Task SetupCached(Token token)
        {
            _token = token;
            // A cached token may already be expired, so it is validated and refreshed if needed
            // before the instance counts as initialized. If that throws, IsInitialized keeps its
            // previous value.
            await ValidateToken();
            IsInitialized = true;
        }

        public async Task<string> GetToken()
        {
            if (!IsInitialized)
            {
                throw new Exception(
                    "Internal error: User not logged in - call SetupAsync(..) or SetupCached(..) prior to this call");
            }

            await ValidateToken();
            return _token.AccessToken;
        }

        private async Task ValidateToken()
        {
            try
            {
                await _tokenLock.WaitAsync();
                // Refreshes only once the expiry time has passed, compared in UTC. A token that is
                // still valid is kept unchanged.
                if (_token.Expiration < DateTime.UtcNow)
                {
                    var newToken = await RefreshAuthentication();
                    if (string.IsNullOrWhiteSpace(newToken.AccessToken))
                    {
                        // Example: a refresh fails at t=0s and the listener is notified, with t=0s
                        // recorded. Another failure at t=10s does not notify, because 0+15 > 10. A
                        // failure at t=15s notifies again.
                        if (_tokenRefreshStartedAt.AddSeconds(ReLoginBlockTime) <= DateTime.UtcNow)
                        {
                            _tokenRefreshStartedAt = DateTime.UtcNow;
                            AuthenticatorListener?.TokenExpired();
                        }

                        // The call fails whether or not the listener was notified, so GetToken
                        // does not hand out the expired token.
                        throw new RequestFailedException();
                    }

                    _token = newToken;
                    AuthenticatorListener?.TokenRefreshed(_token);
                }
            }
            finally
            {
                _tokenLock.Release();
            }
        }

        /// <summary>
        /// Exchanges an authorization code at the token endpoint. Any error response becomes a
        /// TokenException naming the server's error.
        /// </summary>
        private static async Task<Token> AuthenticateUser(HttpMessageInvoker client, string clientId, string clientSecret, string code, string tokenAddress, string authRedirectUri)
        {
            var response = await client.RequestAuthorizationCodeTokenAsync(new AuthorizationCodeTokenRequest
            {
                Address = tokenAddress,
                ClientId = clientId,
                ClientSecret = clientSecret,
                Code = code,
                RedirectUri = authRedirectUri
            });

            if (response.IsError)
            {
                throw new TokenException($"Requesting authorization code failed ({response.Error}).");
            }

            // The token endpoint address travels inside the token, so later refreshes reach it
            // without another discovery request, including for tokens restored through
            // SetupCached.
            return new Token(response.AccessToken, response.IdentityToken, response.TokenType, response.RefreshToken, response.ExpiresIn, tokenAddress);
        }

        /// <summary>
        /// Used to login and refresh tokens for cached tokens. Requires the token to exist in order to work.
        /// </summary>
        private async Task<Token> RefreshAuthentication()
        {
            var tokenResponse = await _client.RequestRefreshTokenAsync(new RefreshTokenRequest
            {
                Address = _token.TokenAddress,
                ClientId = _clientId,
                ClientSecret = _clientSecret,
                RefreshToken = _token.RefreshToken
            });

            if (tokenResponse.IsError)
            {
                // Transport failures are rethrown unchanged, which keeps a network problem
                // distinct from a rejected refresh.
                if (tokenResponse.Exception is HttpRequestException)
                {
                    throw tokenResponse.Exception;
                }
                
                if (tokenResponse.ErrorType == ResponseErrorType.Protocol &&
                    tokenResponse.Error == "invalid_client" || tokenResponse.Error == "invalid_grant")
                {
                    //Signal that the user should be locked out from using the cached token as the client no longer have acccess 
                    return default(Token);
                }

                // Any other error response becomes a TokenException carrying the server's error
                // text.
                throw new TokenException(tokenResponse.Error);
            }

            // The identity token and token endpoint are carried over from the current token, so
            // LogoutFlowEndpoint and later refreshes keep working. The access and refresh tokens
            // and the expiry come from the new response.
            return new Token(tokenResponse.AccessToken, _token.IdentityToken, tokenResponse.TokenType, tokenResponse.RefreshToken, tokenResponse.ExpiresIn, _token.TokenAddress);
        }
    }
}
