using Flurl;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.HttpHandling.Authentication;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.AppSetup
{
    /// <summary>
    /// Demo sign-in: the showcase authenticator fetches the demo user's token itself, so no
    /// browser page is shown and every flow finishes at once.
    /// </summary>
    public class ShowcaseAuthFlow : IAuthFlow
    {
        private readonly UserManager _userManager;
        private readonly ShowcaseUserType _showcaseUserType;
        private readonly UserType _restrictedUserType;
        private IAuthenticator _authenticator;

        public ShowcaseAuthFlow(UserManager userManager, ShowcaseUserType showcaseUserType, UserType restrictedUserType)
        {
            _userManager = userManager;
            _showcaseUserType = showcaseUserType;
            _restrictedUserType = restrictedUserType;
        }

        /// <summary>
        /// The demo user's re-login unlocks at once.
        /// </summary>
        public bool UnlockSupported => true;

        /// <summary>
        /// ExternalOnly offers only the external showcase user, the one of this app; the proxy
        /// that hands out its tokens sits on the identity server.
        /// </summary>
        public IAuthenticator GetAuthenticator()
        {
            var settings = _userManager.UserSettingsManager;
            var user = _showcaseUserType == ShowcaseUserType.ExternalOnly ? ShowcaseUserType.WahooAccelerated : _showcaseUserType;
            return _authenticator ??= new ShowcaseAuthenticator(
                user,
                settings.ClientApplicationSecret,
                settings.IdentityApiEndPoint.AppendPathSegments("showcase", "token"),
                _restrictedUserType);
        }

        public void StartLoginFlow(string uri) => _ = _userManager.FinishLogin(AuthResponse.Success, null);

        public void StartReLoginFlow(string uri) => _ = _userManager.FinishReLogin(AuthResponse.Success);

        public void StartExpirationFlow(string uri) => _ = _userManager.FinishLogin(AuthResponse.Success, null);

        public void StartLogoutFlow(string uri) => _ = _userManager.FinishLogout();
    }
}
