/*
 * Lists notification settings grouped by category in a form sheet; the set of groups depends on
 * whether the current user is a clinic. Views are found and texts set first, then the groups are
 * fetched from the shared settings service and passed to the adapter along with a selection
 * callback. When a row reports a change, the callback finds the group that holds that setting's
 * type and redraws only that group's row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.UI.Adapters;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.Models.Notifications;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Managers;
using Microsoft.Maui.Devices;

namespace CommunicateApp.Droid.UI.Fragments.Settings
{
    public class NotificationSettingsFragment : FormSheetFragment
    {
        /// <summary>
        /// Shared singleton; SettingsFragment uses the same instance to reset or disable all
        /// settings.
        /// </summary>
        private readonly INotificationSettingsService _notificationSettingsService = NotificationSettingsService.Instance;

        private ImageButton _backButton;
        private TextView _titleTextView;
        private RecyclerView _recyclerView;
        /// <summary>
        /// One entry per group; an entry's position is the adapter position used when redrawing.
        /// </summary>
        private List<NotificationSettingsGroup> _settings;
        private RelativeLayout _footer;
        private TextView _footerTitle;

        private NotificationSettingsAdapter _settingsAdapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var inflaterView = inflater.Inflate(Resource.Layout.notification_settings_fragment, container, false);

            Initialize(inflaterView);
            InitLocalizedResources();

            // Loading comes after Initialize, and InitSettings must follow it because the adapter
            // is built from _settings.
            LoadNotificationSettings();
            InitSettings();

            return inflaterView;
        }

        private void LoadNotificationSettings()
        {
            // UserManager.Instance.User must be set by now; its IsClinic flag picks which groups
            // come back.
            _settings = _notificationSettingsService.GetSettings(UserManager.Instance.User.IsClinic);
        }

        public override void InitLocalizedResources()
        {
            _titleTextView.Text = ResourceContext.Resources?.GetString(Resource.String.notification_settings);
            _titleTextView.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.headline5_font_size));
            _titleTextView.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

            _footerTitle.Text = ResourceContext.Resources?.GetString(Resource.String.notification_note);
            _footerTitle.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.detail_text_size));
            // The footer uses an italic font from FontHelper instead of one of the built-in
            // typefaces.
            _footerTitle.SetTypeface(FontHelper.ItalicFont(ResourceContext), TypefaceStyle.Normal);
        }

        private void Initialize(View inflaterView)
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                inflaterView.Background = Activity.GetDrawable(Resource.Drawable.form_sheet_background);

            _titleTextView = inflaterView.FindViewById<TextView>(Resource.Id.popup_title);
            _recyclerView = inflaterView.FindViewById<RecyclerView>(Resource.Id.category_recycler);
            _footer = inflaterView.FindViewById<RelativeLayout>(Resource.Id.footer_relative_layout);
            _footerTitle = inflaterView.FindViewById<TextView>(Resource.Id.available_lang_txt);

            _backButton = inflaterView.FindViewById<ImageButton>(Resource.Id.back_button);
            _backButton.Click += OnBackClick;
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            Dismiss();
        }

        private void InitSettings()
        {
            _settingsAdapter = new NotificationSettingsAdapter(UserManager.Instance.User.IsClinic, ResourceContext, _settings, OnItemSelected);

            _recyclerView.SetAdapter(_settingsAdapter);

            var layoutManager = new LinearLayoutManager(Context)
            {
                Orientation = LinearLayoutManager.Vertical
            };

            _recyclerView.SetLayoutManager(layoutManager);
        }

        private void OnItemSelected(NotificationSettingsItem setting)
        {
            // The first group whose ContainsSetting matches the type is used; when no group
            // matches, nothing is redrawn.
            var group = _settings.FirstOrDefault(g => g.ContainsSetting(setting.Type));
            
            if (group != null)
            {
                // Example: if the setting sits in the third group, groupIndex is 2 and adapter
                // position 2 is redrawn, which relies on one adapter row per group.
                var groupIndex = _settings.IndexOf(group);
                var itemIndex = group.Settings.IndexOf(setting);
                
                _settingsAdapter.NotifyItemChanged(groupIndex);
            }
        }
    }
}
