using Android.Content;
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
        private readonly ICurrentActivityContainer _currentActivityContainer;
        private readonly UserType _restrictedUserType;
        private IAuthenticator _authenticator;

        /// <summary>
        /// The container gives the activity the re-login's sign-in page opens over.
        /// </summary>
        public AuthFlow(UserManager userManager, IAuthenticationSettings authenticationSettings,
            ICurrentActivityContainer currentActivityContainer, UserType restrictedUserType)
        {
            _userManager = userManager;
            _authenticationSettings = authenticationSettings;
            _currentActivityContainer = currentActivityContainer;
            _restrictedUserType = restrictedUserType;
        }

        /// <summary>
        /// A re-login unlocks the session: the sign-in page opens over the current activity for a
        /// result (request code 101, which MainActivity and AuthActivity take); signing in there comes back Ok,
        /// leaving it Canceled.
        /// </summary>
        public bool UnlockSupported => true;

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

        public void StartReLoginFlow(string uri) =>
            _currentActivityContainer.CurrentActivity.StartActivityForResult(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)), 101);

        public void StartExpirationFlow(string uri) => OpenBrowser(uri);

        public void StartLogoutFlow(string uri) => OpenBrowser(uri);

        private static async void OpenBrowser(string uri)
        {
            await Browser.OpenAsync(uri);
        }
    }
}
