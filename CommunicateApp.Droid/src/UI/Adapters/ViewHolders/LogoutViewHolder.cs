/*
 * Holds the logout row's views and passes taps to onTap as (true, MenuItem). Only taps on the
 * rlLogout layout are handled, not taps on the whole row. MenuItem is read when the tap happens,
 * so the adapter sets it on each bind.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class LogoutViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        private Action<bool, MenuEnum> _onTap;
        public MenuEnum MenuItem { get; set; }
        public RelativeLayout LogoutView { get; private set; }
        public TextView Title { get; private set; }
        public LogoutViewHolder(View itemView, Action<bool,MenuEnum> onTap) : base(itemView)
        {
            _onTap = onTap;
            LogoutView = itemView.FindViewById<RelativeLayout>(Resource.Id.rlLogout);
            Title = itemView.FindViewById<TextView>(Resource.Id.tvName);
            LogoutView.SetOnClickListener(this);
        }

        public void OnClick(View v)
        {
            // With a null callback, taps are ignored.
            _onTap?.Invoke(true, MenuItem);
        }
    }
}
