/*
 * Sets up the Android process once at startup, then passes login, logout, push and case-update
 * events from shared singleton managers to whichever activity is current. OnCreate configures
 * logging, app settings, locale, fonts, Firebase and a push center, registers two auth flows with
 * UserManager and subscribes the handlers below, and OnAppDestroyed removes that same set of
 * subscriptions. The handlers choose what to do by checking the runtime type of CurrentActivity,
 * which this class reads but never assigns. Process lifecycle callbacks keep
 * UserManager.InBackground in step with whether the app is visible.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using CommunicateApp.Droid.PushNotifications;
using CommunicateApp.Droid.Services;
using CommunicateApp.Droid.UI.Activities;
using NLog;
using System;
using System.Security.Authentication;
using AndroidX.Fragment.App;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.AppSetup;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.Droid.Shared.AppSetup;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.Localization;
using LanlaZa.Mobile.Droid.Shared.UI.Activities;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Logging;

namespace CommunicateApp.Droid
{
    /// <summary>
    /// These values go into the manifest's application element, and LargeHeap asks the runtime for
    /// a larger heap limit.
    /// </summary>
    [Application(
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        Label = "@string/ApplicationName",
        Theme = "@style/MyCustomTheme",
        LargeHeap = true,
        HardwareAccelerated = true)]
    public class MyApplication : Application, ICurrentActivityContainer, ILifecycleObserver
    {
        #region Private Fields

        private ILogger _logger;
        private NotificationManager _notificationManager;
        private IPushNotificationCenter _pushNotificationCenter;
        /// <summary>
        /// Makes sure the version-upgrade reset in OnUserLogin runs at most once per process, even
        /// if the user logs in several times after an update.
        /// </summary>
        private bool _casesAreCleared;

        #endregion

        #region Public Properties

        /// <summary>
        /// True once OnNewNotification has stored a case id, and false again when
        /// DelayedNotification is set to null or empty.
        /// </summary>
        public bool HasNotification => !string.IsNullOrEmpty(DelayedNotification);

        /// <summary>
        /// These wrappers read the singletons on every access, so they hold no state of their own.
        /// </summary>
        private UserManager UserManager => UserManager.Instance;

        private CaseManager CaseManager => CaseManager.Instance;

        private UserSettingsManager SettingsManager => UserSettingsManager.Instance;

        /// <summary>
        /// Assigned in OnCreate, so it stays null until the application object has been created.
        /// </summary>
        public static MyApplication Instance { get; private set; }

        public string DelayedNotification { get; set; }

        public FragmentActivity CurrentActivity { get; set; }

        #endregion

        /// <summary>
        /// Constructor the Android runtime uses to wrap the Java-side application object through
        /// its JNI handle.
        /// </summary>
        public MyApplication(IntPtr handle, JniHandleOwnership ownerShip)
            : base(handle, ownerShip)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            _logger = LogManager.GetCurrentClassLogger();
            _notificationManager = GetSystemService(NotificationService) as NotificationManager;
            Instance = this;
            // A zero DNS refresh timeout makes cached DNS lookups expire at once, so each new
            // connection resolves the host again.
            System.Net.ServicePointManager.DnsRefreshTimeout = 0;
            // Registers this object so the Export-annotated methods receive process-wide start,
            // stop and destroy events.
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(this);
            // Forces the light theme whatever the system night-mode setting is.
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            LogsService.Instance.Setup();
            _logger.Info(
                "--------------------------------------Application Started--------------------------------------");
            AppInitSetup.SetupAppOnStartup(
                this,
                "YOUR-APP-SECRET",
                ApplicationSettings.ProductionConfiguration,
                FileSystem.CacheDirectory);
            LanguageHelper.InitLocale(this);
            ApplicationUISetup.SetupFonts(this);
            Firebase.FirebaseApp.InitializeApp(this);
            // The push center is created before SettingsManager.Setup receives it and before
            // CaseUpdated is subscribed at the end of OnCreate.
            _pushNotificationCenter = new PushNotificationCenter();
            SettingsManager.Setup(_pushNotificationCenter);

            // Two flow factories are registered and told apart by the boolean flag: true gives a
            // showcase flow limited to external users, false gives the regular flow built with
            // this app's redirect settings. Both use UserType.Doctor.
            UserManager.AddAuthFlow(
                true,
                () => new ShowcaseAuthFlow(UserManager, ShowcaseUserType.ExternalOnly, UserType.Doctor));
            UserManager.AddAuthFlow(
                false,
                () => new AuthFlow(
                    UserManager,
                    new AuthenticationSettings(),
                    this,
                    UserType.Doctor));

            // Every subscription here has a matching removal in OnAppDestroyed, so the two lists
            // must be edited together.
            UserManager.PreStartReLogin += OnPreStartReLogin;
            UserManager.PreLogin += OnPreLogin;
            UserManager.PostLogin += OnUserLogin;
            UserManager.PostLogout += OnUserLogout;
            UserManager.LoginError += OnLoginError;
            UserManager.RegistrationError += OnRegistrationError;

            SettingsManager.PushInitializationError += OnPushInitializationError;
            SettingsManager.PushRegistrationError += OnPushRegistrationError;

            _pushNotificationCenter.CaseUpdated += OnNewNotification;
        }

        #region Public Methods

        [Java.Interop.Export]
        [Lifecycle.Event.OnDestroy]
        public void OnAppDestroyed()
        {
            UserManager.PreStartReLogin -= OnPreStartReLogin;
            UserManager.PreLogin -= OnPreLogin;
            UserManager.PostLogin -= OnUserLogin;
            UserManager.PostLogout -= OnUserLogout;
            UserManager.LoginError -= OnLoginError;
            UserManager.RegistrationError -= OnRegistrationError;

            SettingsManager.PushInitializationError -= OnPushInitializationError;
            SettingsManager.PushRegistrationError -= OnPushRegistrationError;

            _pushNotificationCenter.CaseUpdated -= OnNewNotification;
        }

        [Java.Interop.Export]
        [Lifecycle.Event.OnStart]
        public void OnAppForegrounded()
        {
            // ProcessLifecycleOwner sends ON_START when the first activity becomes visible again.
            UserManager.InBackground = false;
        }

        [Java.Interop.Export]
        [Lifecycle.Event.OnStop]
        public void OnAppBackgrounded()
        {
            // ON_STOP comes only after the last visible activity stops, so moving between
            // activities does not set this flag.
            UserManager.InBackground = true;
        }
        #endregion

        #region Private
        private void OnPreStartReLogin(object sender, EventArgs args)
        {
            // The lock screen shown here is hidden again by OnUserLogin once the re-login
            // succeeds.
            if (CurrentActivity is MainActivity mainActivity)
            {
                mainActivity.ShowLockScreen(true);
            }
        }

        private void OnPreLogin(object sender, bool newLogin)
        {
            (CurrentActivity as CommunicateAuthActivity)?.OnPreLogin();
        }

        private void OnUserLogin(object sender, bool newLogin)
        {
            // Example: on the first login after an upgrade, IsFirstLaunchForCurrentVersion is true
            // and the flag is false, so cases are reset and the flag is set. A second login in the
            // same process skips the reset.
            AuthorizedSetup.Setup(UserManager, CaseManager, newLogin);
            NotificationSettingsService.Instance.SetDefaultSettings(UserManager.User.IsClinic);
            if (VersionTracking.IsFirstLaunchForCurrentVersion && !_casesAreCleared)
            {
                CaseManager.Reset();
                _casesAreCleared = true;
            }

            // A login that finishes on the auth screen moves on to MainActivity. A re-login that
            // finishes on MainActivity only hides the lock screen.
            if (CurrentActivity is CommunicateAuthActivity authActivity)
            {
                authActivity.OnPostLogin();
                StartMasterActivity();
            }

            if (CurrentActivity is MainActivity mainActivity)
            {
                mainActivity.ShowLockScreen(false);
            }
        }

        private void OnUserLogout(object sender, EventArgs args)
        {
            EndOfLifeService.Instance.RestoreBanner();
            EndOfLifeService.Instance.RestoreUcDialog();
            // Removes every notification this app has posted, so no case alerts stay visible after
            // logout.
            _notificationManager.CancelAll();

            if (CurrentActivity is MainActivity mainActivity)
            {
                mainActivity.Clear();
                CurrentActivity.Finish();
            }
            else
            {
                // Request code 1 matches the code StartMasterActivity uses, so this closes a
                // MainActivity that was started from the current activity.
                CurrentActivity?.FinishActivity(1);
            }
        }


        private void OnLoginError(object sender, Exception e)
        {
            (CurrentActivity as AuthActivity)?.OnLoginFailed();
            // Known credential and user-type failures get fixed localized texts, and any other
            // exception is turned into text by Parse.
            if (e is InvalidCredentialException)
            {
                ShowMessage(Resources?.GetString(Resource.String.LoginFailed), Resources?.GetString(Resource.String.ErrorWrongCredentials));
            }
            else if (e is UserTypeNotAllowedException)
            {
                ShowMessage(Resources?.GetString(Resource.String.LoginFailed), Resources?.GetString(Resource.String.ErrorUserTypeNotAllowed));
            }
            else
            {
                ShowMessage(Resources?.GetString(Resource.String.LoginFailed), e.Parse(this));
            }
        }
        private void OnRegistrationError(object sender, Exception e)
        {
            /*
             * For same reasons we can not be able to register for push notifications.
             * It is not a critical error. It is just means that user won't receive
             * notifications and it is not even possible to understand it.
             *
             */
        }

        private void OnPushInitializationError(object sender, EventArgs e)
        {
            ShowMessage(Resources?.GetString(Resource.String.ErrorTitle), Resources?.GetString(Resource.String.ErrorSettingsPush));
        }

        private void OnPushRegistrationError(object sender, Exception e)
        {
            ShowMessage(Resources?.GetString(Resource.String.ErrorTitle), Resources?.GetString(Resource.String.ErrorRegisterPush));
        }

        private void OnNewNotification(object sender, CasePushNotificationArgs e)
        {
            // Updates are dropped unless MainActivity is current and notifications are enabled.
            if (!(CurrentActivity is MainActivity mainActivity) || !SettingsManager.NotificationsEnabled)
                return;

            // Storing the case id makes HasNotification true before MainActivity is told about the
            // update.
            DelayedNotification = e.CaseId;
            mainActivity.OnUpdateForCaseReceived(e.CaseId);
        }

        private void ShowMessage(string title, string message)
        {
            // Shows the error through the ShowMessageError extension on the current activity.
            CurrentActivity.ShowMessageError(title, message);
        }

        public void StartMasterActivity(Bundle extras = null)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            if (extras != null)
            {
                intent.PutExtras(extras);
            }

            // Request code 1 lets OnUserLogout close this activity with FinishActivity(1).
            CurrentActivity?.StartActivityForResult(intent, 1);
        }

        /// <summary>
        /// Uses a fixed https scheme and reads the redirect URIs from ApplicationSettings on each
        /// access.
        /// </summary>
        private class AuthenticationSettings : IAuthenticationSettings
        {
            public string DataScheme => "https";

            public string AuthenticationRedirectUri => ApplicationSettings.AuthenticationRedirectUri;

            public string LogoutRedirectUri => ApplicationSettings.LogoutRedirectUri;
        }

        public IAuthenticationSettings GetAuthenticationSettings()
        {
            // Returns a new settings object on every call.
            return new AuthenticationSettings();
        }

        public IEnvironmentSettings GetEnvironmentSettings()
        {
            // ExternalOnly here matches the showcase flow registered in OnCreate.
            return new EnvironmentConfigurations
            {
                ShowcaseUserType = ShowcaseUserType.ExternalOnly,
                ProductionConfiguration = ApplicationSettings.ProductionConfiguration,
                StagingConfiguration = ApplicationSettings.StagingConfiguration,
                TestingConfiguration = ApplicationSettings.TestingConfiguration
            };
        }
        #endregion

    }
}
