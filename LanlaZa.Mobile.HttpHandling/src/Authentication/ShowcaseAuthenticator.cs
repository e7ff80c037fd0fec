/*
 * Supplies access tokens for demo sessions without a user login. Each token comes from a GET to a
 * proxy endpoint that passes the client secret and a user name fixed by the showcase user type.
 * SetupAsync ignores its code and fetches a token directly, while SetupCached adopts a stored one.
 * GetToken then fetches again, under a one-slot semaphore, whenever the current token's expiry has
 * passed. There is no refresh token and no authorize or logout URL. AuthenticatorListener must be
 * set before any token is fetched, because it is called without a null check.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Newtonsoft.Json;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.DataStructures.User;

namespace LanlaZa.Mobile.HttpHandling.Authentication
{
    public class ShowcaseAuthenticator : IAuthenticator
    {
        private readonly HttpClient _httpClient;
        private readonly string _user;
        private readonly string _proxyServiceEndpoint;
        private readonly string _clientSecret;
        private readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1, 1);
        private Token _token;


        public bool IsInitialized { get; private set; }
        public bool IsDemo => true;
        public string AuthorizationFlowEndpoint => "<not_available_for_showcase_auth>";
        public string LogoutFlowEndpoint => "<not_available_for_showcase_auth>";
        public IAuthenticatorListener AuthenticatorListener { get; set; }
        public IReadOnlyCollection<UserType> RestrictedUsers { get; }

        public ShowcaseAuthenticator(ShowcaseUserType user, string clientSecret, string proxyServiceEndpoint, params UserType[] restrictedUsers)
        {
            // Maps the user type to the name sent as the showcaseUser query value. Any other user
            // type throws NotSupportedException, so construction fails.
            _user = user switch
            {
                ShowcaseUserType.WahooAccelerated => "communicate",
                ShowcaseUserType.My3Shape => "my3shape",
                _ => throw new NotSupportedException()
            };
            _clientSecret = clientSecret;
            _proxyServiceEndpoint = proxyServiceEndpoint;
            _httpClient = HttpClientFactory.CreateDefaultHttpClient(90);
            RestrictedUsers = new HashSet<UserType>(restrictedUsers);
        }

        /// <summary>
        /// The HttpClient belongs to this instance and is disposed when the instance is finalized.
        /// </summary>
        ~ShowcaseAuthenticator()
        {
            _httpClient.Dispose();
        }

        public async Task SetupAsync(string code)
        {
            // The code argument plays no part; the token is fetched from the proxy straight away.
            _token = await RefreshToken();
            AuthenticatorListener.TokenRefreshed(_token);
            IsInitialized = true;
        }

        public async Task SetupCached(Token token)
        {
            _token = token;
            await ValidateToken();
            IsInitialized = true;
        }

        public async Task<string> GetToken()
        {
            if (!IsInitialized)
            {
                throw new Exception("Internal error: User not logged in - call SetupAsync(..) or SetupCached(..) prior to this call");
            }

            await ValidateToken();
            return _token.AccessToken;
        }

        private async Task ValidateToken()
        {
            try
            {
                await _tokenLock.WaitAsync();
                // On expiry the token is fetched again from the proxy rather than refreshed, since
                // showcase tokens carry no refresh token.
                if (_token.Expiration < DateTime.UtcNow)
                {
                    _token = await RefreshToken();
                    AuthenticatorListener.TokenRefreshed(_token);
                }
            }
            finally
            {
                _tokenLock.Release();
            }
        }
        
        private async Task<Token> RefreshToken()
        {
            // Produces the proxy endpoint with code and showcaseUser query values. For My3Shape,
            // for example, showcaseUser is my3shape.
            var getEndpoint = _proxyServiceEndpoint
                .SetQueryParam("code", _clientSecret)
                .SetQueryParam("showcaseUser", _user);
            // GetStringAsync throws on a non-success status, so no token is built from an error
            // response.
            var response = await _httpClient.GetStringAsync(getEndpoint);
            var result = JsonConvert.DeserializeObject<TokenResult>(response);

            // Showcase tokens have no identity or refresh token. The proxy endpoint is stored as
            // the token address.
            return new Token(result.AccessToken, null, result.TokenType, null, result.ExpiresIn, _proxyServiceEndpoint);
        }

        /// <summary>
        /// Receives the access_token, expires_in and token_type fields of the proxy's JSON
        /// response.
        /// </summary>
        public class TokenResult
        {
            [JsonProperty("access_token")]
            public string AccessToken { get; set; }
            [JsonProperty("expires_in")]
            public int ExpiresIn { get; set; }
            [JsonProperty("token_type")]
            public string TokenType { get; set; }
        }
    }
}
