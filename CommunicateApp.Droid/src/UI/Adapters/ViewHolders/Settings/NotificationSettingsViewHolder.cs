/*
 * Binds the notifications row of the settings list. The switch mirrors the Enabled flag of a
 * SettingsOptionModel. When the user toggles it, the handler writes the flag back and reports the
 * model through the onOptionSelected callback. Update and Invalidate set _switchLocked around
 * their own Checked writes, so the change handler ignores them.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using LanlaZa.Mobile.Apps.Shared.Models;
using CheckedChangeEventArgs = Android.Widget.CompoundButton.CheckedChangeEventArgs;
using LanlaZa.Mobile.Apps.Shared.Models.Notifications;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders.Settings
{
    public class NotificationSettingsViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        /// <summary>
        /// This is true only while Update or Invalidate sets the switch from the model, so those
        /// writes never reach the model or the callback.
        /// </summary>
        private bool _switchLocked;
        private readonly Action _openNotificationSettings;
        private readonly Action<SettingsOptionModel> _onOptionSelected;
        private RelativeLayout _settingsLayout;
        private SettingsOptionModel _optionModel;

        public NotificationSettingsViewHolder(View itemView, 
            Action<SettingsOptionModel> onOptionSelected,
            Action openNotificationSettings) : base(itemView)
        {
            _onOptionSelected = onOptionSelected;
            _openNotificationSettings = openNotificationSettings;
            Title = ItemView.FindViewById<TextView>(Resource.Id.page_setting_title_textview);
            NotificationsSwitch = ItemView.FindViewById<SwitchCompat>(Resource.Id.page_setting_switch_notification);
            _settingsLayout = ItemView.FindViewById<RelativeLayout>(Resource.Id.page_setting_container_notification);
            _settingsLayout.SetOnClickListener(this);
            NotificationsSwitch.CheckedChange += NotificationsSwitchChanged;
        }

        public TextView Title { get; set; }

        public SwitchCompat NotificationsSwitch { get; set; }
  
        public SettingsOptionModel OptionModel
        {
            get => _optionModel;
            set
            {
                _optionModel = value;
                Update();
            }
        }

        /// <summary>
        /// Syncs only the switch from the current model's Enabled flag and leaves the title as it
        /// is.
        /// </summary>
        public void Invalidate()
        {
            _switchLocked = true;
            NotificationsSwitch.Checked = OptionModel.Enabled;
            _switchLocked = false;
        }

        private void Update()
        {
            _switchLocked = true;

            NotificationsSwitch.Checked = OptionModel.Enabled;
            _settingsLayout.Visibility = ViewStates.Gone;

            Title.Text = _optionModel.Title;

            _switchLocked = false;
        }

        private void NotificationsSwitchChanged(object sender, CheckedChangeEventArgs e)
        {

            if (_switchLocked)
                return;

            OptionModel.Enabled = e.IsChecked;
            _settingsLayout.Visibility = ViewStates.Gone;

            // Both callbacks are null-checked, so a row built without them still updates the
            // model.
            _onOptionSelected?.Invoke(OptionModel);
        }

        public void OnClick(View v)
        {
            // Runs the openNotificationSettings callback passed to the constructor when the
            // container is tapped; nothing happens if that callback is null.
            _openNotificationSettings?.Invoke();
        }
    }
}
