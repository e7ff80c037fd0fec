/*
 * Holds a menu row's image, title and background views. Taps on the whole row go to onTap as
 * (true, MenuItem), with MenuItem read when the tap happens, so the adapter sets it on each bind.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class MenuItemViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private Action<bool, MenuEnum> _onTap;
        public MenuEnum MenuItem { get; set; }
        public ImageView MenuImage { get; private set; }
        public TextView MenuTitle { get; private set; }
        public View BackgroundView { get; private set; }
        public MenuItemViewHolder(View itemView, Action<bool,MenuEnum> onTap) : base(itemView)
        {
            _onTap = onTap;
            MenuImage = itemView.FindViewById<ImageView>(Resource.Id.imMenuTabImage);
            MenuTitle = itemView.FindViewById<TextView>(Resource.Id.tvName);
            BackgroundView = itemView.FindViewById<View>(Resource.Id.vBackground);
            // Marks the row clickable so it receives clicks; on Android, setting the click
            // listener below does this as well.
            itemView.Clickable = true;
            itemView.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            _onTap?.Invoke(true, MenuItem);
        }
    }
}
