/*
 * Serves as the launcher and deep-link entry activity. It hosts the login fragment, gives it the
 * user manager and the environment settings from the application, and passes it to the inherited
 * authentication flow. Because it is single-top, intents that arrive while it is already on top
 * come through OnNewIntent, and notification intents for an authenticated user are forwarded to
 * the master activity from there.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using LanlaZa.Mobile.Droid.Shared.UI.Activities;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments.Login;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.UI.Activities
{
    /// <summary>
    /// Two auto-verified https deep-link filters route the auth and logout paths to this activity;
    /// they share one host and differ only in path.
    /// </summary>
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new []{ Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataScheme = "https",
        DataHost = "mobileapps.vendor.example",
        DataPath = "/android/communicate/auth",
        AutoVerify = true)]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
        DataScheme = "https",
        DataHost = "mobileapps.vendor.example",
        DataPath = "/android/communicate/logout",
        AutoVerify = true)]
    [Activity(MainLauncher = true,
        Label = "@string/ApplicationName",
        Theme = "@style/AppTheme.Splash",
        WindowSoftInputMode = SoftInput.AdjustNothing,
        LaunchMode = LaunchMode.SingleTop,
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        ResizeableActivity = false,
        ConfigurationChanges = ConfigChanges.Locale | ConfigChanges.Orientation | ConfigChanges.ScreenSize
        )]
    public class CommunicateAuthActivity : AuthActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When the app's task already exists and the launcher icon is tapped again, Android
            // can start this activity on top of that task. Finishing and returning here skips
            // layout and login setup, so the existing task is shown instead.
            if (!IsTaskRoot &&  this.Intent.HasCategory(Intent.CategoryLauncher) && this.Intent.Action != null && this.Intent.Action.Equals(Intent.ActionMain))
            {
                this.Finish();
                return;
            }
               
            SetContentView(Resource.Layout.p3s_mobile_apps_activity__default);

            // The fragment declared in the layout must implement ILoginFragment, and it gets its
            // own dependencies before the base Setup call receives it.
            var loginFragment =
                (ILoginFragment)SupportFragmentManager.FindFragmentById(Resource.Id.login_fragment);
            loginFragment.Setup(UserManager, ((MyApplication)Application)?.GetEnvironmentSettings());

            Setup(loginFragment  , (MyApplication.Instance)); 
        }

        protected override void OnNewIntent(Intent newIntent)
        {
            base.OnNewIntent(newIntent);

            // All three conditions must hold. The case id under the UpdateForCaseId extra is
            // stored on the application before the master activity starts, and the full extras are
            // passed along.
            if (IsNotificationIntent(newIntent) && UserManager.IsAuthenticated && 
                UserSettingsManager.Instance.NotificationsEnabled)
            {
                //Start Master Activity
                MyApplication.Instance.DelayedNotification = newIntent.Extras.GetString("UpdateForCaseId");
                MyApplication.Instance.StartMasterActivity(newIntent?.Extras);
            }
        }

        protected override IAuthenticationSettings GetAuthenticationSettings()
        {
            return ((MyApplication)Application)?.GetAuthenticationSettings();
        }

        private bool IsNotificationIntent(Intent newIntent)
        {
            return newIntent.HasExtra("UpdateForCaseId");
        }
    }
}
