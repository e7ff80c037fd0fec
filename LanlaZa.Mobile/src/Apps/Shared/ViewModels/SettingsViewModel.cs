/*
 * Backs the settings screen. It builds one SettingsOptionModel per OptionType value, then turns a
 * selected option into a SettingsStates value pushed on StateSubject or opens a web page. Cutoff
 * and notification changes are written to UserSettingsManager. The constructor subscribes to the
 * manager's PushRegistrationError and Dispose unsubscribes, so Dispose must be called to drop that
 * link. After a registration error the notification option is resynced and SettingsChanged is
 * raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Apps.Shared.ViewModels
{
    public class SettingsViewModel : BaseViewModel<SettingsStates>
    {
        public IList<SettingsOptionModel> SettingsOptions { get; private set; }

        private readonly UserManager _userManager;
        private readonly UserSettingsManager _settingsManager;


        /// <summary>
        /// StateSubject already exists here, because the base constructor runs the overridden
        /// Initialize before this body.
        /// </summary>
        public SettingsViewModel()
        {
            _userManager = UserManager.Instance;
            _settingsManager = UserSettingsManager.Instance;

            CreateOptions();
            _settingsManager.PushRegistrationError += OnPushRegistrationError; ;
        }


        private void CreateOptions()
        {
            SettingsOptions = new List<SettingsOptionModel>();
            // Options follow the enum's declared order, one per value.
            foreach (OptionType option in Enum.GetValues(typeof(OptionType)).Cast<OptionType>())
            {
                SettingsOptions.Add(GetOptionModel(option));
            }
        }


        public void OnOptionSelected(SettingsOptionModel option)
        {
            switch (option.Type)
            {
                case OptionType.Cutoff:
                    // StateSubject is a ReplaySubject, so subscribers that join later still
                    // receive every state pushed so far.
                    StateSubject.OnNext(SettingsStates.Cutoff);
                    break;
                case OptionType.LanguagePreference:
                    StateSubject.OnNext(SettingsStates.LanguagePreference);
                    break;
                case OptionType.CacheCleanup:
                    StateSubject.OnNext(SettingsStates.CacheCleanup);
                    break;
                case OptionType.Support:
                case OptionType.PrivacyPolicy:
                    // Only Support and PrivacyPolicy carry a web address in Info; new Uri throws
                    // on a null or malformed string.
                    OpenBrowser(new Uri(option.Info));
                    break;
                case OptionType.NotificationSettings:
                    // The option's Enabled value is passed to the manager before
                    // NotificationSettings is published.
                    UserSettingsManager.Instance.SwitchNotifications(option.Enabled);
                    StateSubject.OnNext(SettingsStates.NotificationSettings);
                    break;
            }
        }


        public void CutoffChanged(CutOffDate cutoff)
        {
            // Demo users and an unchanged cutoff cause nothing. Otherwise the cutoff is stored and
            // the tick counter reset to zero before CutoffChanged is published, so handlers read
            // the new values.
            if (!UserManager.Instance.IsDemoUser && UserSettingsManager.Instance.Cutoff != cutoff)
            {
                UserSettingsManager.Instance.Cutoff = cutoff;
                UserSettingsManager.Instance.LatestModifiedCaseTicks = 0;
                StateSubject.OnNext(SettingsStates.CutoffChanged);
            }
        }


        private void OpenBrowser(Uri uri)
        {
            try
            {
                // If opening in the system-preferred mode faults, the page is tried again in an
                // external browser; the catch covers only exceptions thrown before the task is
                // returned.
                Microsoft.Maui.ApplicationModel.Browser.OpenAsync(uri, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred).ContinueWith(task =>
                {
                    if (task.IsFaulted)
                    {
                        Microsoft.Maui.ApplicationModel.Browser.OpenAsync(uri, Microsoft.Maui.ApplicationModel.BrowserLaunchMode.External);
                    }
                });
            }
            catch (Exception)
            {
            }
        }


        private SettingsOptionModel GetOptionModel(OptionType option)
        {
            switch (option)
            {
                case OptionType.Cutoff:
                    return new SettingsOptionModel()
                    {
                        Type = option
                    };
                case OptionType.NotificationSettings:
                    return new SettingsOptionModel()
                    {
                        Type = option,
                        Enabled = _settingsManager.NotificationsEnabled
                    };
                case OptionType.Support:
                    return new SettingsOptionModel()
                    {
                        Type = option,
                        Info = "https://help.vendor.example"
                    };
                case OptionType.PrivacyPolicy:
                    return new SettingsOptionModel()
                    {
                        Type = option,
                        Info = "https://www.vendor.example/privacy-policy"
                    };
                // Every type not named above, including LanguagePreference and CacheCleanup, shows
                // the user's company name as Info; this reads UserManager's User during
                // construction.
                default:
                    return new SettingsOptionModel()
                    {
                        Type = option,
                        Info = _userManager.User.CompanyName
                    };
            }
        }


        private void OnPushRegistrationError(object sender, Exception e)
        {
            // First always finds the entry, because CreateOptions adds one for every enum value;
            // SettingsChanged then tells listeners that the flag was restored.
            SettingsOptions.First(o => o.Type == OptionType.NotificationSettings).Enabled = _settingsManager.NotificationsEnabled;
            SettingsChanged?.Invoke(this, EventArgs.Empty);
        }


        public override void Dispose()
        {
            _settingsManager.PushRegistrationError -= OnPushRegistrationError;
            base.Dispose();
        }

        public event EventHandler SettingsChanged;
    }
}
