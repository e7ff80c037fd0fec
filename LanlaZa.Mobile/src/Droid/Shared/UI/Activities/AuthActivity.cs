using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.Droid.Shared.AppSetup;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments.Login;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.UI.Activities
{
    /// <summary>
    /// Login screen and the target of the browser's sign-in and sign-out redirects. A redirect to
    /// the sign-in URI hands its code to UserManager.FinishLogin; one to the sign-out URI ends the
    /// session.
    /// </summary>
    public abstract class AuthActivity : FragmentActivity
    {
        private ILoginFragment _loginFragment;
        private ICurrentActivityContainer _currentActivityContainer;

        protected UserManager UserManager => UserManager.Instance;

        protected abstract IAuthenticationSettings GetAuthenticationSettings();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Called at the end of the subclass's OnCreate, once the login fragment exists. A start
        /// made by a redirect is handled here.
        /// </summary>
        public void Setup(ILoginFragment loginFragment, ICurrentActivityContainer currentActivityContainer)
        {
            _loginFragment = loginFragment;
            _currentActivityContainer = currentActivityContainer;
            _currentActivityContainer.CurrentActivity = this;

            HandleRedirect(Intent);
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (_currentActivityContainer != null)
                _currentActivityContainer.CurrentActivity = this;
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            HandleRedirect(intent);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Request code 101 carries the re-login result, as in MainActivity.
            if (requestCode == 101)
                _ = UserManager.FinishReLogin(resultCode == Result.Ok ? AuthResponse.Success : AuthResponse.Canceled);
        }

        public void OnPreLogin()
        {
            _loginFragment?.ShowProgress(true);
        }

        public void OnPostLogin()
        {
            _loginFragment?.ShowProgress(false);
        }

        public void OnLoginFailed()
        {
            _loginFragment?.ShowProgress(false);
        }

        private void HandleRedirect(Intent intent)
        {
            var data = intent?.Data;
            if (intent?.Action != Intent.ActionView || data == null)
                return;

            var settings = GetAuthenticationSettings();
            if (data.Scheme != settings.DataScheme)
                return;

            // The redirect is compared without its query, which carries the code.
            var address = $"{data.Scheme}://{data.Host}{data.Path}";
            if (address == settings.AuthenticationRedirectUri)
            {
                var code = data.GetQueryParameter("code");
                _ = UserManager.FinishLogin(string.IsNullOrEmpty(code) ? AuthResponse.Failed : AuthResponse.Success, code);
            }
            else if (address == settings.LogoutRedirectUri)
            {
                _ = UserManager.FinishLogout();
            }
        }
    }
}
