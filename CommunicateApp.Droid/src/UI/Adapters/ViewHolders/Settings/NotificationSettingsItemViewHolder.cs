/*
 * Binds one notification setting row. A switch turns the setting on or off and a two-segment
 * stepper picks its channel, and both write straight into the bound NotificationSettingsItem as
 * the strings contributor, team or disabled. Assigning Setting refreshes the controls through
 * UpdateUI. ResourceContext must be set first, because the Title setter and UpdateUI read
 * resources from it.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.UI.Custom;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Apps.Shared.Models.Notifications;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders.Settings
{
	public class NotificationSettingsItemViewHolder : RecyclerView.ViewHolder
	{
		private SwitchCompat _switch;
		private CustomStepper _stepper;
		private View _separator;
		private TextView _title;

		private NotificationSettingsItem _setting;

		public Context ResourceContext { get; set; }

		public NotificationSettingsItemViewHolder(View itemView) : base(itemView)
		{
			_title = itemView.FindViewById<TextView>(Resource.Id.p3s_mobile_apps_notification_setting_title);
			_switch = itemView.FindViewById<SwitchCompat>(Resource.Id.p3s_mobile_apps_notification_setting_switch);
			_stepper = itemView.FindViewById<CustomStepper>(Resource.Id.p3s_mobile_apps_notification_setting_stepper);
			_separator = itemView.FindViewById(Resource.Id.p3s_mobile_apps_notification_setting_separator);
			
			_switch.CheckedChange += Switch_CheckedChange;
			_stepper.ValueChanged += Stepper_ValueChanged;
		}

		private void Stepper_ValueChanged()
		{
			// Segment 0 maps to contributor and segment 1 to team; any other index also yields
			// team.
			Setting.Channel = _stepper.ItemIndexSelected == 0
				? "contributor"
				: "team";
		}

		private void Switch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// Turning the switch on starts at contributor with segment 0 selected. Turning it off
			// stores disabled and removes the stepper from the layout.
			Setting.Channel = _switch.Checked ? "contributor" : "disabled";
			if (_switch.Checked)
				_stepper.ItemIndexSelected = 0;
			_stepper.Visibility = _switch.Checked ? ViewStates.Visible : ViewStates.Gone;
		}

		public bool SeparatorHidden
		{
			// This uses Invisible rather than Gone, so hiding the separator keeps the row height
			// unchanged.
			get => _separator.Visibility == ViewStates.Invisible;
			set => _separator.Visibility = value ? ViewStates.Invisible : ViewStates.Visible;
		}

		public string Title
		{
			get => _title.Text;
			set
			{
				_title.Text = value;
				// Size and font are applied again on every assignment, with the size taken in
				// pixels from the dimension resource.
				_title.SetTextSize(ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.p3s_mobile_apps_font_size_normal));
				_title.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);
			}
		}

		public NotificationSettingsItem Setting
		{
			get => _setting;
			set
			{
				_setting = value;
				UpdateUI();
			}
		}

		private void UpdateUI()
		{
			// The channel is read before the controls change, because a change to Checked fires
			// Switch_CheckedChange, which overwrites Channel with contributor or disabled and
			// resets the stepper. Writing the value back at the end restores what was bound. For
			// example, a team setting bound to a row whose switch was off could otherwise end up
			// as contributor.
			var channel = Setting.Channel;
			_switch.Checked = channel != "disabled";

			_stepper.TitleSegment1 = ResourceContext.Resources?.GetString(Resource.String.p3s_mobile_apps_notification_channel_type_all);
			_stepper.TitleSegment2 = ResourceContext.Resources?.GetString(Resource.String.p3s_mobile_apps_notification_channel_type_team);
			_stepper.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.p3s_mobile_apps_font_size_option_selection);
			_stepper.Typeface = Typeface.Monospace;
			_stepper.ItemIndexSelected = channel == "team"
				? 1
				: 0;
			_stepper.Visibility = _switch.Checked ? ViewStates.Visible : ViewStates.Gone;
				
			Setting.Channel = channel;
		}

		public static int GetFadedViewHeight(Context context)
		{
			var metrics = context.Resources.DisplayMetrics;
			var width = metrics.WidthPixels;
			// The result is half the difference between screen height and width in pixels: a
			// screen 1920 tall and 1080 wide gives (1920 - 1080) / 2 = 420.
			return (metrics.HeightPixels - width) / 2;
		}
	}
}
