using Microsoft.Maui.ApplicationModel;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Authentication;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.AppSetup
{
    /// <summary>
    /// Sign-in through the identity server's pages in the browser. The browser comes back through
    /// the redirect URIs of the authentication settings, which open the AuthActivity; it hands the
    /// code to UserManager.FinishLogin, or finishes the logout.
    /// </summary>
    public class AuthFlow : IAuthFlow
    {
        private readonly UserManager _userManager;
        private readonly IAuthenticationSettings _authenticationSettings;
        private readonly UserType _restrictedUserType;
        private IAuthenticator _authenticator;

        /// <summary>
        /// The browser opens over the current activity by itself, so the container is not kept.
        /// </summary>
        public AuthFlow(UserManager userManager, IAuthenticationSettings authenticationSettings,
            ICurrentActivityContainer currentActivityContainer, UserType restrictedUserType)
        {
            _userManager = userManager;
            _authenticationSettings = authenticationSettings;
            _restrictedUserType = restrictedUserType;
        }

        /// <summary>
        /// No silent sign-in is set up for the browser flow, so a re-login ends the session.
        /// </summary>
        public bool UnlockSupported => false;

        /// <summary>
        /// Built once per flow from the endpoints and client set in the settings when it is first
        /// asked for; UserManager builds a new flow for every login.
        /// </summary>
        public IAuthenticator GetAuthenticator()
        {
            var settings = _userManager.UserSettingsManager;
            return _authenticator ??= new Authenticator(
                settings.ClientApplicationId,
                settings.ClientApplicationSecret,
                settings.IdentityApiEndPoint,
                _authenticationSettings.AuthenticationRedirectUri,
                _authenticationSettings.LogoutRedirectUri,
                _restrictedUserType);
        }

        public void StartLoginFlow(string uri) => OpenBrowser(uri);

        public void StartReLoginFlow(string uri) => OpenBrowser(uri);

        public void StartExpirationFlow(string uri) => OpenBrowser(uri);

        public void StartLogoutFlow(string uri) => OpenBrowser(uri);

        private static async void OpenBrowser(string uri)
        {
            await Browser.OpenAsync(uri);
        }
    }
}
