/*
 * Drives the side menu list: it binds each SideMenuModel to either a menu-item row or, for the
 * logout entry, a logout row, and it passes the shared selection callback into every view holder
 * it creates. A row's view type is its numeric MenuEnum value, so OnCreateViewHolder picks the
 * logout layout only for MenuEnum.Logout. ShowLogout adds or removes the trailing logout entry and
 * sends the matching insert or remove notification. Update moves the single selected highlight by
 * list index.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.UI.Activities;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters
{
    public class SideMenuAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Shared with the caller; the adapter changes this list in place through ShowLogout and
        /// Update.
        /// </summary>
        private List<SideMenuModel> _data;

        private MainActivity _activity;

        public override int ItemCount => _data.Count;

        /// <summary>
        /// Reading reports whether a logout entry exists. Setting true appends one at the end if
        /// none is present, and setting false removes every logout entry. Both branches return
        /// early when nothing would change, so no needless notification is sent.
        /// </summary>
        public bool ShowLogout
        {
            get { return _data.Any(x => x.MenuItem == MenuEnum.Logout); }

            set
            {
                if (value)
                {
                    if (_data.Any(x => x.MenuItem == MenuEnum.Logout))
                    {
                        return;
                    }
                    _data.Add(new SideMenuModel(MenuEnum.Logout));
                    NotifyItemInserted(_data.Count - 1);
                }
                else
                {
                    if (_data.All(x => x.MenuItem != MenuEnum.Logout))
                    {
                        return;
                    }
                    _data.RemoveAll((SideMenuModel option) => option.MenuItem == MenuEnum.Logout);
                    // After removal, Count equals the index the last item had: five items shrink
                    // to four, and position 4 is reported as removed, which matches a logout entry
                    // kept at the end.
                    NotifyItemRemoved(_data.Count);
                }
            }
        }

        public System.Action<bool, MenuEnum> MenuSelectedAction;

        public SideMenuAdapter(MainActivity activity, List<SideMenuModel> data, System.Action<bool, MenuEnum> menuAction)
        {
            _activity = activity;
            _data = data;
            MenuSelectedAction = menuAction;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is MenuItemViewHolder menuItemViewHolder)
            {
                var item = _data[position];
                // The menu item is derived from the row position, not from item.MenuItem: position
                // 0 gives MenuEnum value 1, and position 2 gives value 3.
                menuItemViewHolder.MenuItem = (MenuEnum)position + 1;
                menuItemViewHolder.BackgroundView.Selected = item.Selected;
                menuItemViewHolder.MenuTitle.Text = item.Title;
                menuItemViewHolder.MenuTitle.TextSize = MetricsHelper.ConvertPxToSp(_activity.ResourceContext, Resource.Dimension.sidemenu_padding_between_icon_title_and_subtitle_left);
                menuItemViewHolder.MenuTitle.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
                // Only these four entries get an icon here; any other value keeps the image the
                // holder already shows.
                switch (item.MenuItem)
                {
                    case MenuEnum.Settings:
                        menuItemViewHolder.MenuImage.SetImageResource(Resource.Drawable.ic_settings);
                        break;
                    case MenuEnum.MarketPlace:
                        menuItemViewHolder.MenuImage.SetImageResource(Resource.Drawable.ic_marketplace);
                        break;
                    case MenuEnum.Team:
                        menuItemViewHolder.MenuImage.SetImageResource(Resource.Drawable.ic_team);
                        break;
                    case MenuEnum.SupportChat:
                        menuItemViewHolder.MenuImage.SetImageResource(Resource.Drawable.ic_chat);
                        break;
                }
            }
            else if (holder is LogoutViewHolder logoutViewHolder)
            {
                logoutViewHolder.MenuItem = MenuEnum.Logout;
                logoutViewHolder.Title.Text = _activity.ResourceContext.GetString(Resource.String.logout);
                logoutViewHolder.Title.TextSize = MetricsHelper.ConvertPxToSp(_activity.ResourceContext, Resource.Dimension.sidemenu_padding_between_icon_title_and_subtitle_left);
                logoutViewHolder.Title.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch ((MenuEnum)viewType)
            {
                case MenuEnum.Logout:
                    {
                        var menuItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.component_logout, parent, false);
                        return new LogoutViewHolder(menuItemView, MenuSelectedAction);
                    }
                default:
                    {
                        var menuItemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.component_menu_item, parent, false);
                        return new MenuItemViewHolder(menuItemView, MenuSelectedAction);
                    }
            }
        }

        /// <summary>
        /// Returning the enum value as the view type is what routes the logout entry to its own
        /// layout in OnCreateViewHolder.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return (int)_data[position].MenuItem;
        }

        public void Update(MenuEnum menuItem)
        {
            // Logout and None are not selectable, so the highlight is left unchanged.
            if (menuItem == MenuEnum.Logout || menuItem == MenuEnum.None)
            { return; }

            _data.ForEach(model => { model.Selected = false; });
            // This relies on list order following enum values: value 1 maps to index 0, so value 3
            // highlights _data[2].
            _data[(int)menuItem - 1].Selected = true;
            NotifyDataSetChanged();
        }
    }
}
