/*
 * Declares how the app gets access tokens, implemented by the real and the showcase
 * authenticators, together with a listener that is told whenever a token is replaced or has
 * expired.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.User;

namespace LanlaZa.Mobile.HttpHandling.Authentication
{
    public interface IAuthenticatorListener
    {
        void TokenRefreshed(Token token);

        void TokenExpired();
    }

    public interface IAuthenticator
    {
        bool IsInitialized { get; }
        bool IsDemo { get; }
        string AuthorizationFlowEndpoint { get; }
        string LogoutFlowEndpoint { get; }
        IReadOnlyCollection<UserType> RestrictedUsers { get; }
        IAuthenticatorListener AuthenticatorListener { get; set; }

        Task SetupAsync(string code);

        Task SetupCached(Token token);

        Task<string> GetToken();
    }
}
