/*
 * Drives the main settings sheet: it shows the user's name, company, logo and app version above a
 * list of options, and turns the view model's state stream into actions. The view model owns the
 * options and emits a state for each choice. In response, this fragment opens the cut-off or
 * language sheets, triggers order downloads through OnCutoffChangedAction, or resets notification
 * settings. It implements ISettingsRefresh so the cut-off sheet can report its choice back, and
 * the view model can turn that choice into another state. Teardown unhooks the change event,
 * disposes the view model and releases the screen orientation.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Apps.Shared.ViewModels;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using FragmentTransition = LanlaZa.Mobile.Droid.Shared.UI.Fragments.FragmentPresenterExtensions.FragmentTransition;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using LanlaZa.Mobile.Managers;
using System.Threading.Tasks;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.Apps.Shared;
using Android.Graphics;
using Android.Content.PM;
using Android.Content.Res;
using CommunicateApp.Droid.Helpers;
using Android.Runtime;
using LanlaZa.Mobile.Droid.Shared.UI.Activities;
using Android.App;
using Microsoft.Maui.ApplicationModel;

namespace CommunicateApp.Droid.UI.Fragments.Settings
{
    public class SettingsFragment : FormSheetFragment, ISettingsRefresh
    {
        SettingsViewModel _settingsViewModel;

        /// <summary>
        /// Receives the clear and download requests for the cut-off and cache-cleanup states, so it
        /// must be set before those options are used.
        /// </summary>
        public IOrdersDownloader OnCutoffChangedAction { get; set; }

        /// <summary>
        /// Kept so that Dismiss can also close a cut-off sheet opened from here.
        /// </summary>
        CutoffFragment _cutoffFragment;
        View _inflatedView;

        TextView _appVersion;
        ImageView _companyLogo;
        TextView _userName;
        TextView _companyName;
        RecyclerView _settingsRecycler;
        SettingsOptionsAdapter _optionsAdapter;

        LanguageSettingsFragment _languageSettingsFragment;
        NotificationSettingsFragment _notificationSettingsFragment;
        TextView _versionTitleTextView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _inflatedView = inflater.Inflate(Resource.Layout.settings_fragment, container, false);
            Initialize();

            return _inflatedView;
        }

        void Initialize()
        {
            // A new view model is created per view; option titles are set on it before the adapter
            // is built from it.
            _settingsViewModel = new SettingsViewModel();

            SetSettingsItemsName();

            _appVersion = _inflatedView.FindViewById<TextView>(Resource.Id.app_version_textview);
            _companyLogo = _inflatedView.FindViewById<ImageView>(Resource.Id.company_logo_imageview);
            _userName = _inflatedView.FindViewById<TextView>(Resource.Id.user_name_textview);
            _companyName = _inflatedView.FindViewById<TextView>(Resource.Id.company_name_textview);
            _settingsRecycler = _inflatedView.FindViewById<RecyclerView>(Resource.Id.option_recycler);
            _versionTitleTextView = _inflatedView.FindViewById<TextView>(Resource.Id.version_title_textview);

            // Option taps go straight to the view model, while the notification row's own action
            // opens the notification sheet directly.
            _optionsAdapter = new SettingsOptionsAdapter(this, _settingsViewModel)
            {
                OnOptionSelected = _settingsViewModel.OnOptionSelected,
                OpenNotificationSettings = NavigateToNotificationSettings
            };

            _settingsRecycler.SetAdapter(_optionsAdapter);

            var layoutManager = new LinearLayoutManager(Activity)
            {
                Orientation = LinearLayoutManager.Vertical
            };

            _settingsRecycler.SetLayoutManager(layoutManager);

            // The back button gets a handler only on tablets.
            if (Activity.IsTablet())
            {
                (_inflatedView.FindViewById<ImageButton>(Resource.Id.back_button)).Click += delegate
                {
                    Dismiss();
                };
            }

            ConfigureStates();

            // Subscribed last, once the adapter exists, because OnSettingsChanged redraws through
            // it.
            _settingsViewModel.SettingsChanged += OnSettingsChanged;
        }

        public override void InitLocalizedResources()
        {
            _versionTitleTextView.Text = ResourceContext.Resources?.GetString(Resource.String.versioncaption);
            _versionTitleTextView.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext,
                2131165789);
            _versionTitleTextView.SetTypeface(Typeface.Monospace, TypefaceStyle.Normal);

            // Re-titles every option in the current language, then redraws the whole list.
            SetSettingsItemsName();

            _optionsAdapter.NotifyDataSetChanged();
        }

        void ConfigureStates()
        {
            User currentUser = UserManager.Instance.User;

            // The logo is decoded off the main thread and the bitmap is set back on it; a null
            // result leaves the current image in place.
            Task.Run(async () =>
            {
                var logo = await ImageHelpers.ToImage(currentUser.CompanyLogo);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (logo != null)
                    {
                        _companyLogo.SetImageBitmap(logo);
                    }
                });
            });

            // These texts are taken from the user once, at setup.
            _userName.Text = currentUser.FullName;
            _companyName.Text = currentUser.CompanyName;
            _appVersion.Text = StringExtensions.AppVersion;

            // Each emitted state maps to one action; any state not listed is ignored.
            _settingsViewModel.StateSubject.Subscribe(state =>
            {
                switch (state)
                {
                    case SettingsStates.Cutoff:
                        // A fresh cut-off sheet is made each time and told to report back to this
                        // fragment through OnCutoffChange.
                        _cutoffFragment = new CutoffFragment();
                        _cutoffFragment.SettingsRefresh = this;
                        _cutoffFragment.Show(Activity, Activity.IsTablet(), FragmentTransition.Replace);
                        break;

                    case SettingsStates.CutoffChanged:
                        // With the watermark reset, this drops older cases and fetches from the cut-off.
                        OnCutoffChangedAction.DownloadOrders(DownloadType.All);
                        break;

                    case SettingsStates.CacheCleanup:
                        // Cache cleanup empties local orders and the watermark, then fetches them again.
                        OnCutoffChangedAction.Clear();
                        // Clear runs before the download so that the download starts from an empty
                        // local store.
                        OnCutoffChangedAction.DownloadOrders(DownloadType.NewOnly);
                        break;
                    
                    case SettingsStates.LanguagePreference:
                        _languageSettingsFragment = new LanguageSettingsFragment();
                        _languageSettingsFragment.Show(Activity, Activity.IsTablet(), FragmentTransition.Replace);
                        break;

                    case SettingsStates.NotificationSettings:
                        // This state resets or disables all notification settings; the detail
                        // sheet opens through NavigateToNotificationSettings instead.
                        SaveNotificationSettings();

                        break;
                }
            });
        }


        public void OnCutoffChange(CutOffDate cutoff)
        {
            // Called when the cut-off sheet is torn down; passes the date to the view model, which
            // can then emit CutoffChanged into the subscription above.
            _settingsViewModel.CutoffChanged(cutoff);
        }

        void OnSettingsChanged(object sender, System.EventArgs e)
        {
            // Lets the adapter refresh its rows for this recycler.
            _optionsAdapter.UpdateForView(_settingsRecycler);
        }

        public override void OnDestroyView()
        {
            // Unhooked before the view model is disposed, so no late change event reaches a
            // torn-down view.
            _settingsViewModel.SettingsChanged -= OnSettingsChanged;

            base.OnDestroyView();

            // After disposal, the activity's requested orientation is set back to unspecified.
            _settingsViewModel.Dispose();

            ((Activity)Activity).RequestedOrientation = ScreenOrientation.Unspecified;

        }

        public override void Dismiss()
        {
            base.Dismiss();

            // Also closes a cut-off sheet opened from here; the null check covers the case where
            // none was opened.
            _cutoffFragment?.Dismiss();
        }

        private void SetSettingsItemsName()
        {
            // Titles are looked up by option type, so they follow the current language.
            foreach (SettingsOptionModel settingsOption in _settingsViewModel.SettingsOptions)
            {
                settingsOption.Title = GetSettingsOptionName(settingsOption.Type);
            }
        }

        string GetSettingsOptionName(OptionType optionType)
        {
            string name;
            switch (optionType)
            {
                case OptionType.NotificationSettings:
                    name = ResourceContext.Resources.GetString(Resource.String.notification_settings);
                    break;
                case OptionType.Cutoff:
                    name = ResourceContext.Resources.GetString(Resource.String.menu_cutoff_option);
                    break;
                case OptionType.CacheCleanup:
                    name = ResourceContext.Resources.GetString(Resource.String.cache_cleanup);
                    break;
                case OptionType.Licensing:
                    name = ResourceContext.Resources.GetString(Resource.String.settings_menu_licensing_details);
                    break;
                case OptionType.LanguagePreference:
                    name = ResourceContext.Resources.GetString(Resource.String.language_settings_menu_title);
                    break;
                // Any other option type gets the about text.
                default:
                    name = ResourceContext.Resources.GetString(Resource.String.about_option);
                    break;
            }

            return name;
        }

        private void NavigateToNotificationSettings()
        {
            _notificationSettingsFragment = new NotificationSettingsFragment();
            _notificationSettingsFragment.Show(Activity, Activity.IsTablet(), FragmentTransition.Replace);
        }

        private void SaveNotificationSettings()
        {
            // The Enabled flag of the notification option decides the action: on restores the
            // default set for the user's clinic flag, off disables all settings.
            var notificationsEnabled = _settingsViewModel.SettingsOptions.FirstOrDefault(o => o.Type == OptionType.NotificationSettings).Enabled;

            if(notificationsEnabled)
            {
                NotificationSettingsService.Instance.SetDefaultSettings(UserManager.Instance.User.IsClinic);
            }
            else
            {
                NotificationSettingsService.Instance.DisableSettings();
            }
        }
    }
}
