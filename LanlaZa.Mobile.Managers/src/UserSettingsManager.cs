/*
 * Holds the app's persisted settings as one shared instance. Endpoints, client identity, language,
 * case cut-off, filters and push-notification state live in a repository that each setter saves at
 * once, while the push token and guide flag live in platform Preferences. The repository Setup
 * must run first, and the push-center Setup after it. Endpoint updates raise EndpointChanged,
 * which the user manager uses to rebuild its clients. Notification state moves between pending,
 * enabled, disabled and failed values as registration through the user manager succeeds or fails,
 * and login hooks retry pending changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers.Repositories;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace LanlaZa.Mobile.Managers
{
    public sealed class UserSettingsManager
    {
        /// <summary>
        /// Created eagerly with the type; nothing is usable until Setup receives a repository.
        /// </summary>
        public static readonly UserSettingsManager Instance = new UserSettingsManager();

        public event EventHandler PushInitializationError;
        public event EventHandler<Exception> PushRegistrationError;

        public event EventHandler EndpointChanged;

        private UserSettingsRepository _repository;
        private ClientSoftwareInformation _clientSoftwareInformation;
        private IPushNotificationCenter _pushNotificationCenter;


        public void Setup(UserSettingsRepository repository)
        {
            _repository = repository;
        }

        public void Setup(IPushNotificationCenter pushNotificationCenter)
        {
            _pushNotificationCenter = pushNotificationCenter;
            // Reads ClientApplicationId from the repository, so the repository Setup must have run
            // before this overload.
            _clientSoftwareInformation = new ClientSoftwareInformation(ClientApplicationId, AppInfo.VersionString, AppInfo.BuildString);
        }

        /// <summary>
        /// Applies a whole endpoint configuration with one save, then notifies listeners so clients
        /// built from the old endpoints can be replaced.
        /// </summary>
        public void Update(EndpointConfiguration conf)
        {
            _repository.Data.Update(conf);
            _repository.Save();
            EndpointChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each setter in this run of properties writes to the repository data and saves
        /// immediately, so setting several values costs one save each.
        /// </summary>
        public ServerChoice CaseApiServerChoice
        {
            get => _repository.Data.CaseApiServerChoice;
            set
            {
                _repository.Data.CaseApiServerChoice = value;
                _repository.Save();
            }
        }

        public string UserApiEndPoint
        {
            get => _repository.Data.UserApiEndPoint;
            set
            {
                _repository.Data.UserApiEndPoint = value;
                _repository.Save();
            }
        }

        public string DataServiceEndPoint
        {
            get => _repository.Data.DataServiceEndPoint;
            set
            {
                _repository.Data.DataServiceEndPoint = value;
                _repository.Save();
            }
        }

        public string TreatmentGroupServiceEndPoint
        {
            get => _repository.Data.TreatmentGroupsServiceEndPoint;
            set
            {
                _repository.Data.TreatmentGroupsServiceEndPoint = value;
                _repository.Save();
            }
        }

        public string ConnectionServiceEndPoint
        {
            get => _repository.Data.ConnectionServiceEndPoint;
            set
            {
                _repository.Data.ConnectionServiceEndPoint = value;
                _repository.Save();
            }
        }

        public string IdentityApiEndPoint
        {
            get => _repository.Data.IdentityApiEndPoint;
            set
            {
                _repository.Data.IdentityApiEndPoint = value;
                _repository.Save();
            }
        }

        public string IntegrationApiEndPoint
        {
            get => _repository.Data.IntegrationApiEndPoint;
            set
            {
                _repository.Data.IntegrationApiEndPoint = value;
                _repository.Save();
            }
        }

        public string CaseOriginApiEndPoint
        {
            get => _repository.Data.CaseOriginApiEndPoint;
            set
            {
                _repository.Data.CaseOriginApiEndPoint = value;
                _repository.Save();
            }
        }

        public string MetadataDiscoveryApiEndPoint
        {
            get => _repository.Data.MetadataDiscoveryApiEndPoint;
            set
            {
                _repository.Data.MetadataDiscoveryApiEndPoint = value;
                _repository.Save();
            }
        }

        public string ActiveRegionsApiEndPoint
        {
            get => _repository.Data.ActiveRegionsApiEndPoint;
            set
            {
                _repository.Data.ActiveRegionsApiEndPoint = value;
                _repository.Save();
            }
        }

        public string ConsentsApiEndPoint
        {
            get => _repository.Data.ConsentsApiEndPoint;
            set
            {
                _repository.Data.ConsentsApiEndPoint = value;
                _repository.Save();
            }
        }

        public string ResetPasswordWebUrl
        {
            get => _repository.Data.ResetPasswordWebUrl;
            set
            {
                _repository.Data.ResetPasswordWebUrl = value;
                _repository.Save();
            }
        }

        public string ClientApplicationId
        {
            get => _repository.Data.ClientApplicationId;
            set
            {
                _repository.Data.ClientApplicationId = value;
                _repository.Save();
            }
        }

        public string ClientApplicationSecret
        {
            get => _repository.Data.ClientApplicationSecret;
            set
            {
                _repository.Data.ClientApplicationSecret = value;
                _repository.Save();
            }
        }

        public string LanguageCode
        {
            get => _repository.Data.LanguageCode;
            set
            {
                _repository.Data.LanguageCode = value;
                _repository.Save();
            }
        }

        /// <summary>
        /// The values LanguageType holds: the device's language, or the one chosen in the app.
        /// </summary>
        public enum LanguageSelectionType
        {
            /// <summary>
            /// With no explicit values, System is 0 and Custom is 1, the ints LanguageType stores.
            /// </summary>
            System,
            Custom
        }

        public int LanguageType
        {
            get => _repository.Data.LanguageType;
            set
            {
                _repository.Data.LanguageType = value;
                _repository.Save();
            }
        }

        public string UserProfileUrl
        {
            get => _repository.Data.UserProfileUrl;
            set
            {
                _repository.Data.UserProfileUrl = value;
                _repository.Save();
            }
        }

        /// <summary>
        /// Null until the push-center Setup has run.
        /// </summary>
        public ClientSoftwareInformation ClientSoftwareInformation => _clientSoftwareInformation;

        /// <summary>
        /// Changing the cut-off also resets the latest modified case ticks to 0, in the same save.
        /// </summary>
        public CutOffDate Cutoff
        {
            get => _repository.Data.Cutoff;
            set
            {
                _repository.Data.LatestModifiedCaseDate = 0;
                _repository.Data.Cutoff = value;
                _repository.Save();
            }
        }

        /// <summary>
        /// Computed from the current UTC time on each read: TwoWeeks gives now minus 14 days, and
        /// Month goes one calendar month back. Any value not listed throws.
        /// </summary>
        public DateTime CutoffDate
        {
            get
            {
                switch (Cutoff)
                {
                    case CutOffDate.Week:
                        return DateTime.UtcNow.AddDays(-7);

                    case CutOffDate.TwoWeeks:
                        return DateTime.UtcNow.AddDays(-14);

                    case CutOffDate.Month:
                        return DateTime.UtcNow.AddMonths(-1);

                    case CutOffDate.TwoMonths:
                        return DateTime.UtcNow.AddMonths(-2);

                    case CutOffDate.TwoYears:
                        return DateTime.UtcNow.AddYears(-2);
                    default:
                        throw new Exception("Undefined cutoff date");
                }
            }
        }

        /// <summary>
        /// Reset to 0 by the Cutoff setter and by OnNewUserAuthenticating.
        /// </summary>
        public long LatestModifiedCaseTicks
        {
            get => _repository.Data.LatestModifiedCaseDate;
            set
            {
                _repository.Data.LatestModifiedCaseDate = value;
                _repository.Save();
            }
        }

        public NotificationsState RemoteNotifications
        {
            get => _repository.Data.RemoteNotifications;
            // Only this class changes the state, through the notification methods below.
            private set
            {
                _repository.Data.RemoteNotifications = value;
                _repository.Save();
            }
        }

        /// <summary>
        /// Kept in Preferences, not the repository. Every write also sets the state to
        /// AllowedPending, so a new token counts as unregistered until a later registration
        /// succeeds.
        /// </summary>
        private string FirebaseToken
        {
            get => Preferences.Get("Firebase Token", string.Empty);
            set
            {
                Preferences.Set("Firebase Token", value);
                RemoteNotifications = NotificationsState.AllowedPending;
            }
        }

        public bool NeedShowGuide
        {
            // Defaults to true when never set.
            get => Preferences.Get("NeedShowGuide", true);
            set => Preferences.Set("NeedShowGuide", value);
        }

        /// <summary>
        /// A pending enable reads as enabled, which also lets a disable start from it.
        /// </summary>
        public bool NotificationsEnabled => RemoteNotifications == NotificationsState.AllowedPending || RemoteNotifications == NotificationsState.Enabled;

        /// <summary>
        /// Demo users are skipped entirely.
        /// </summary>
        public async Task SwitchNotifications(bool enable)
        {
            //demo user doesnt get notifications
            if (UserManager.Instance.IsDemoUser)
                return;

            if (enable)
            {
                // A token fetch failure sets AllowakenFailed and raises PushRegistrationError on
                // the main thread. A successful registration sets Enabled, while a failed one
                // leaves AllowedPending for OnUserAuthenticating to retry.
                RemoteNotifications = NotificationsState.AllowedPending;
                string newFirebaseToken;
                
                try
                {
                    newFirebaseToken = await _pushNotificationCenter.GetToken();
                }
                catch (Exception ex)
                {
                    RemoteNotifications = NotificationsState.AllowakenFailed;
                    await MainThread.InvokeOnMainThreadAsync(() => PushRegistrationError?.Invoke(this, ex));
                    return;
                }
                    
                FirebaseToken = newFirebaseToken;

                if (await UserManager.Instance.RegisterForNotifications(FirebaseToken))
                    RemoteNotifications = NotificationsState.Enabled;
            }
            else if (NotificationsEnabled)
            {
                // DisablePending stays until unregistering succeeds; only then is the token
                // removed from the push center and the state set to Disabled.
                RemoteNotifications = NotificationsState.DisablePending;

                if (await UserManager.Instance.UnregisterForNotifications())
                {
                    await _pushNotificationCenter.RemoveToken();
                    RemoteNotifications = NotificationsState.Disabled;
                }
            }
        }

        /// <summary>
        /// Ignored unless notifications are enabled or pending. Storing the new token resets the
        /// state to AllowedPending; it becomes Enabled only if the user is authorized and
        /// registration succeeds, otherwise it waits for OnUserAuthenticating.
        /// </summary>
        public async Task OnFirebaseTokenUpdated(string token)
        {
            if (RemoteNotifications == NotificationsState.AllowedPending || RemoteNotifications == NotificationsState.Enabled)
            {
                FirebaseToken = token;

                if (UserManager.Instance.IsAuthorized)
                {
                    if (await UserManager.Instance.RegisterForNotifications(FirebaseToken))
                        RemoteNotifications = NotificationsState.Enabled;
                }
                else
                {
                    RemoteNotifications = NotificationsState.AllowedPending;
                }
            }
        }

        /// <summary>
        /// Runs after a fresh login has saved the user. Demo users get a two-year cut-off and
        /// others two weeks, and case ticks and filters start empty. For a company country in the
        /// opt-in list, notifications are switched off and PushInitializationError is raised;
        /// otherwise they are switched on, which does nothing for demo users.
        /// </summary>
        public async Task OnNewUserAuthenticating()
        {
            string[] optInCountries = { "CN" };

            Cutoff = UserManager.Instance.IsDemoUser ? CutOffDate.TwoYears : CutOffDate.TwoWeeks;
            LatestModifiedCaseTicks = 0;
            ActiveFilters = new Dictionary<ActiveCase, dynamic>();

            if (optInCountries.Contains(UserManager.Instance.User.CompanyCountry))
            {
                //Force disable on opt in countries
                await SwitchNotifications(false);
                await MainThread.InvokeOnMainThreadAsync(() => PushInitializationError?.Invoke(this, EventArgs.Empty));
            }
            else
            {
                await SwitchNotifications(true);
            }
        }

        /// <summary>
        /// Runs after a re-login and retries whichever change is still pending, leaving other
        /// states as they are. A failed retry keeps the pending state for the next re-login.
        /// </summary>
        public async Task OnUserAuthenticating()
        {
            switch (RemoteNotifications)
            {
                case NotificationsState.DisablePending:
                    var unsubSuccess = await UserManager.Instance.UnregisterForNotifications();

                    //Reset to not Allowed
                    if (unsubSuccess)
                        RemoteNotifications = NotificationsState.Disabled;
                    break;

                case NotificationsState.AllowedPending:
                    var subSuccess = await UserManager.Instance.RegisterForNotifications(FirebaseToken);

                    if (subSuccess)
                        RemoteNotifications = NotificationsState.Enabled;
                    break;
            }
        }

        /// <summary>
        /// Only assigning a new dictionary saves; changing the returned dictionary in place does
        /// not call Save.
        /// </summary>
        public Dictionary<ActiveCase, dynamic> ActiveFilters
        {
            get => _repository.Data.ActiveFilters;
            set
            {
                _repository.Data.ActiveFilters = value;
                _repository.Save();
            }
        }
    }
}
