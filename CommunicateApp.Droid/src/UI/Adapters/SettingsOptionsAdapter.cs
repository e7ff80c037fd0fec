/*
 * Lists the view model's settings options, with two row types: the notifications option gets a
 * holder that has its own switch and opener callback, and every other option gets a plain row.
 * Both holders report taps through OnOptionSelected, and the notifications holder opens its screen
 * through OpenNotificationSettings. UpdateForView refreshes the switch of rows already on screen
 * without rebinding them.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using CommunicateApp.Droid.UI.Adapters.ViewHolders.Settings;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Apps.Shared.ViewModels;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// The settings rows of the view model: the notifications row with its switch, and a plain row
    /// for every other option.
    /// </summary>
    public class SettingsOptionsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// View type numbers that GetItemViewType returns and OnCreateViewHolder switches on.
        /// </summary>
        private const int OptionRow = 0;
        private const int NotificationRow = 1;

        private readonly SettingsViewModel _viewModel;

        public SettingsOptionsAdapter(Fragments.Settings.SettingsFragment fragment, SettingsViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Holders call this through lambdas that read the property at tap time, so it can be set
        /// after rows exist.
        /// </summary>
        public Action<SettingsOptionModel> OnOptionSelected { get; set; }

        /// <summary>
        /// Read at tap time too; when unset, the tap does nothing.
        /// </summary>
        public Action OpenNotificationSettings { get; set; }

        public override int ItemCount => _viewModel.SettingsOptions.Count;

        /// <summary>
        /// Only options whose Type is NotificationSettings get the switch layout.
        /// </summary>
        public override int GetItemViewType(int position) =>
            _viewModel.SettingsOptions[position].Type == OptionType.NotificationSettings ? NotificationRow : OptionRow;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context);
            // The view type picks the layout and the holder class, so a holder never gets the
            // other type's layout.
            return viewType == NotificationRow
                ? new NotificationSettingsViewHolder(inflater.Inflate(Resource.Layout.item_settings_notification, parent, false),
                    option => OnOptionSelected?.Invoke(option), () => OpenNotificationSettings?.Invoke())
                : new SettingsOptionsViewHolder(inflater.Inflate(Resource.Layout.item_settings_option, parent, false),
                    option => OnOptionSelected?.Invoke(option));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var option = _viewModel.SettingsOptions[position];
            // Binding only hands over the option; each holder fills its own views from it.
            switch (holder)
            {
                case NotificationSettingsViewHolder notificationHolder:
                    notificationHolder.OptionModel = option;
                    break;
                case SettingsOptionsViewHolder optionHolder:
                    optionHolder.OptionModel = option;
                    break;
            }
        }

        /// <summary>
        /// Puts the notifications switch of the shown rows back in step with the settings, without
        /// reporting it as a change.
        /// </summary>
        public void UpdateForView(RecyclerView recyclerView)
        {
            // Only attached children are reached; rows scrolled off screen take fresh values when
            // OnBindViewHolder runs again.
            for (var i = 0; i < recyclerView.ChildCount; i++)
            {
                // Other row types are skipped.
                if (recyclerView.GetChildViewHolder(recyclerView.GetChildAt(i)) is NotificationSettingsViewHolder holder)
                    holder.Invalidate();
            }
        }
    }
}
