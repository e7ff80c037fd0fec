/*
 * Shows a settings sheet with a two-row options list, a back button and the app version, and
 * serves as the refresh callback for the cutoff picker it opens. When the picker reports a new
 * cutoff, the setting is stored and the latest-modified ticks are reset. The order list is then
 * told to clear and download again, and the options list is rebuilt with the new label.
 * OnCutoffChanged must be assigned before any cutoff change arrives.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Droid.Shared.Adapters;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Models;
using LanlaZa.Mobile.Managers.Models.Case;

namespace CommunicateApp.Droid.UI.Fragments
{
    public class SettingsFragment : FormSheetFragment, ICustomOptionClickListener, ISettingsRefresh
    {
        public int MainTabletLayout;
        public CommunicateApp.Droid.UI.Fragments.OrderList.IOnClearOrders OnCutoffChanged;
        private ListView _listSettings;
        private TextView _appVersion;
        private CutoffFragment _cutoffFragment;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View inflatedView = inflater.Inflate(Resource.Layout.FragmentSettings, container, attachToRoot: false);
            Initialize(inflatedView);
            return inflatedView;
        }

        private void Initialize(View inflatedView)
        {
            var btnBack = inflatedView.FindViewById<ImageButton>(Resource.Id.buttonBack);
            _listSettings = inflatedView.FindViewById<ListView>(Resource.Id.listSettings);

            _appVersion = inflatedView.FindViewById<TextView>(Resource.Id.SettingsAppVersion);

            CreateListAdapter();

            // The empty header takes list position 0 above the two option rows.
            _listSettings.AddHeaderView(new View(Activity));

            btnBack.Click += (sender, args) =>
            {
                Dismiss();
            };

            _appVersion.Text = StringExtensions.AppVersion;
        }

        private void CreateListAdapter()
        {
            // This also runs from OnCutoffChange, which the picker's OnDestroyView can call after
            // this sheet was dismissed; detached, Resources and Activity are unavailable, so it
            // returns early.
            if (!IsAdded)
            {
                return;
            }
            string[] cutoffs = Resources.GetStringArray(Resource.Array.CutoffsArray);
            // The index from CutoffDateToInt also indexes CutoffsArray, the same mapping
            // CutoffFragment uses, so the array order must follow that conversion; index 2 shows
            // the third string in parentheses after the settingsCutoff label.
            string cutoffString = cutoffs[UserSettingsManager.Instance.Cutoff.CutoffDateToInt()];
            string cutoffDays = Activity.GetString(Resource.String.settingsCutoff) + " (" + cutoffString + ")";
            var helpText = Activity.GetString(Resource.String.helpDescriptionLabel);
            (string, CustomOptions)[] customOptions = { (cutoffDays, CustomOptions.Cutoffs), (helpText, CustomOptions.Help) };

            var adapter = new CustomOptionsAdapter(Activity, customOptions)
            {
                CustomOptionClickListener = this
            };
            _listSettings.Adapter = adapter;
        }


        private void SyncSettingsClick()
        {
            // The picker gets this fragment as its SettingsRefresh, so a changed cutoff comes back
            // through OnCutoffChange.
            _cutoffFragment = new CutoffFragment { SettingsRefresh = this };

            bool isTablet = Activity.IsTablet();

            _cutoffFragment.Show(Activity, isTablet, FragmentPresenterExtensions.FragmentTransition.Fade);
        }

        public void OnOptionItemClick(CustomOptions optionType)
        {
            if (optionType == CustomOptions.Cutoffs)
            {
                SyncSettingsClick();
            }
            else if (optionType == CustomOptions.Help)
            {
                // The Help row starts the logout flow.
                UserManager.Instance.StartLogout();
            }
        }

        public void OnCutoffChange(CutOffDate cutoff)
        {
            UserSettingsManager.Instance.Cutoff = cutoff;
            // Zeroed before the reload so the download that follows keeps no latest-modified value
            // from the old cutoff.
            UserSettingsManager.Instance.LatestModifiedCaseTicks = 0;
            OnCutoffChanged.ClearAndDownloadOrders();
            // Rebuild the adapter so the cutoff row's label shows the new choice.
            this.CreateListAdapter();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Sets the activity's requested orientation back to Unspecified, letting the system
            // choose it again.
            Activity.RequestedOrientation = ScreenOrientation.Unspecified;
        }

        public override void Dismiss()
        {
            base.Dismiss();
            // Also closes the cutoff picker if one was opened; base.Dismiss runs first, so the
            // picker's callback can reach this fragment after it is detached.
            _cutoffFragment?.Dismiss();
        }
    }
}
