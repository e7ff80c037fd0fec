/*
 * Shows notification settings grouped, one list item per group. Each item is a vertical
 * LinearLayout that binding empties and refills with a header view and one switch row per setting.
 * A tap on a setting's row passes that setting to the callback given at construction. The resource
 * context is handed to every header and row built.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters.ViewHolders.Settings;
using LanlaZa.Mobile.Apps.Shared.Models.Notifications;

namespace CommunicateApp.Droid.UI.Adapters
{
    /// <summary>
    /// One row per group of notification settings: the group's title, then a switch row for each
    /// of its settings. Tapping a setting's row reports that setting.
    /// </summary>
    public class NotificationSettingsAdapter : RecyclerView.Adapter
    {
        private readonly Context _resourceContext;
        private readonly List<NotificationSettingsGroup> _groups;
        private readonly Action<NotificationSettingsItem> _onItemSelected;

        /// <summary>
        /// The groups already hold only the settings of the user's kind (clinic or not).
        /// </summary>
        public NotificationSettingsAdapter(bool isClinic, Context resourceContext, List<NotificationSettingsGroup> groups,
            Action<NotificationSettingsItem> onItemSelected)
        {
            _resourceContext = resourceContext;
            _groups = groups;
            _onItemSelected = onItemSelected;
        }

        public override int ItemCount => _groups.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The container starts empty; all rows are inflated during binding, not here.
            return new GroupViewHolder(new LinearLayout(parent.Context) { Orientation = Orientation.Vertical });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var group = _groups[position];
            var container = (LinearLayout)holder.ItemView;
            var inflater = LayoutInflater.From(container.Context);
            // A recycled container still holds the rows of the group it showed before, so it is
            // cleared first.
            container.RemoveAllViews();

            var header = new NotificationSettingsHeaderViewHolder(inflater.Inflate(Resource.Layout.item_notification_settings_header, container, false))
            {
                ResourceContext = _resourceContext
            };
            header.Title = group.Title;
            // Only the first group's header drops its top separator.
            header.TopSeparatorHidden = position == 0;
            container.AddView(header.ItemView);

            for (var i = 0; i < group.Settings.Count; i++)
            {
                var setting = group.Settings[i];
                var row = new NotificationSettingsItemViewHolder(inflater.Inflate(Resource.Layout.item_notification_settings, container, false))
                {
                    ResourceContext = _resourceContext
                };
                row.Title = setting.Title;
                row.Setting = setting;
                // The last row in a group drops its separator. For example, with 3 settings only i
                // == 2 hides it.
                row.SeparatorHidden = i == group.Settings.Count - 1;
                // Rows are built new on every bind, so each handler sits on a fresh view, and it
                // captures the setting declared inside this iteration.
                row.ItemView.Click += (sender, e) => _onItemSelected?.Invoke(setting);
                container.AddView(row.ItemView);
            }
        }

        /// <summary>
        /// Wraps the container, since RecyclerView needs a concrete ViewHolder type.
        /// </summary>
        private class GroupViewHolder : RecyclerView.ViewHolder
        {
            public GroupViewHolder(View itemView) : base(itemView)
            {
            }
        }
    }
}
