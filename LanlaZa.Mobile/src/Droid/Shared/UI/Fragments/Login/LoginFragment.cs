/*
 * Binds the login screen's views in OnCreateView and wires their buttons to the user manager and
 * environment settings that Setup supplies afterwards. Login and demo both call StartLogin and
 * differ only in its flag. The environment buttons write an endpoint configuration into the user's
 * settings, then refresh the label showing the current case server choice. ShowProgress disables
 * the login buttons while a sign-in runs.
 */
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.UI.Fragments.Login
{
    /// <summary>
    /// Shared login screen: sign in through the browser, try the demo user, reset a forgotten
    /// password, and choose the server environment the app talks to.
    /// </summary>
    public class LoginFragment : Fragment, ILoginFragment
    {
        /// <summary>
        /// Null until Setup runs; the login clicks use ?. so a tap before then does nothing.
        /// </summary>
        private UserManager _userManager;
        private IEnvironmentSettings _environmentSettings;

        private ImageView _logo;
        private Button _loginButton;
        private Button _demoButton;
        private Button _forgotPasswordButton;
        private TextView _environmentText;
        private Button _productionButton;
        private Button _stagingButton;
        private Button _testingButton;
        private ProgressBar _progressBar;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated without attaching to the container; the fragment host adds the view itself.
            var view = inflater.Inflate(Resource.Layout.login_fragment_layout, container, false);

            _logo = view.FindViewById<ImageView>(Resource.Id.login_logo);
            _loginButton = view.FindViewById<Button>(Resource.Id.login_button);
            _demoButton = view.FindViewById<Button>(Resource.Id.demo_button);
            _forgotPasswordButton = view.FindViewById<Button>(Resource.Id.forgot_password_button);
            _environmentText = view.FindViewById<TextView>(Resource.Id.environment_text);
            _productionButton = view.FindViewById<Button>(Resource.Id.environment_production);
            _stagingButton = view.FindViewById<Button>(Resource.Id.environment_staging);
            _testingButton = view.FindViewById<Button>(Resource.Id.environment_testing);
            _progressBar = view.FindViewById<ProgressBar>(Resource.Id.login_progress);

            _loginButton.Click += (sender, e) => _userManager?.StartLogin(false);
            _demoButton.Click += (sender, e) => _userManager?.StartLogin(true);
            _forgotPasswordButton.Click += (sender, e) => new ForgotPasswordFragment().Show(Activity, Activity.IsTablet());
            // These handlers read _environmentSettings at click time, so they use whatever
            // settings Setup stored.
            _productionButton.Click += (sender, e) => ChooseEnvironment(_environmentSettings.ProductionConfiguration);
            _stagingButton.Click += (sender, e) => ChooseEnvironment(_environmentSettings.StagingConfiguration);
            _testingButton.Click += (sender, e) => ChooseEnvironment(_environmentSettings.TestingConfiguration);

            return view;
        }

        /// <summary>
        /// Must run after OnCreateView, since it uses the bound buttons and label; userManager must
        /// not be null, because ShowEnvironment reads its settings.
        /// </summary>
        public void Setup(UserManager userManager, IEnvironmentSettings environmentSettings)
        {
            _userManager = userManager;
            _environmentSettings = environmentSettings;

            // Without environment settings the app stays on the endpoints it has.
            var environmentVisibility = environmentSettings == null ? ViewStates.Gone : ViewStates.Visible;
            _productionButton.Visibility = environmentVisibility;
            _stagingButton.Visibility = environmentVisibility;
            _testingButton.Visibility = environmentVisibility;
            ShowEnvironment();
        }

        /// <summary>
        /// The forgot-password and environment buttons stay enabled while progress shows.
        /// </summary>
        public void ShowProgress(bool show)
        {
            _progressBar.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            _loginButton.Enabled = !show;
            _demoButton.Enabled = !show;
        }

        /// <summary>
        /// Lets subclasses replace the logo image once the view exists.
        /// </summary>
        protected void SetLogo(Drawable logo)
        {
            _logo.SetImageDrawable(logo);
        }

        /// <summary>
        /// Updates the stored endpoints first and then the label, so the label shows the new server
        /// choice.
        /// </summary>
        private void ChooseEnvironment(EndpointConfiguration configuration)
        {
            _userManager.UserSettingsManager.Update(configuration);
            ShowEnvironment();
        }

        private void ShowEnvironment()
        {
            // Shows the enum name of the current case API server choice.
            _environmentText.Text = _userManager.UserSettingsManager.CaseApiServerChoice.ToString();
        }
    }
}
