/*
 * Declares an unlock-support flag, an authenticator accessor and four URI-taking starters for the
 * login, re-login, expiration and logout flows.
 */
using LanlaZa.Mobile.HttpHandling.Authentication;

namespace LanlaZa.Mobile.Managers
{
    public interface IAuthFlow
    {
        bool UnlockSupported { get; }

        IAuthenticator GetAuthenticator();

        void StartLoginFlow(string uri);

        void StartReLoginFlow(string uri);

        void StartExpirationFlow(string uri);

        void StartLogoutFlow(string uri);
    }
}
