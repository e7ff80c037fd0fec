/*
 * Binds one filter row: the constructor finds the title, background, logo and logo container views
 * and registers itself as the click listener. Configure fills the row from a FilterModel and loads
 * the logo off the main thread, while ConfigureAsButton shows only a title and selection state. A
 * tap hands the current Model to the callback.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using LanlaZa.Mobile.Droid.Shared;
using System;
using AndroidX.CardView.Widget;
using System.Threading.Tasks;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Apps.Shared.Models;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class FilterViewHolder : RecyclerView.ViewHolder, View.IOnClickListener
    {
        public TableModel Model { get; set; }

        public TextView Title { get; private set; }

        public RelativeLayout BackgroundView { get; private set; }

        public ImageView ConnectionLogo { get; private set; } = null!;

        public CardView ImageContainer { get; private set; } = null!;

        /// <summary>
        /// Invoked with Model on each tap; the null-conditional call skips it when no callback was
        /// supplied.
        /// </summary>
        private Action<TableModel> _onTap;

        /// <summary>
        /// Bumped on every Configure call so a logo load that finishes after the row was rebound
        /// can tell it is out of date.
        /// </summary>
        private int _logoRequest;

        public FilterViewHolder(View itemView, Action<TableModel> onTap) : base(itemView)
        {
            _onTap = onTap;

            Title = ItemView.FindViewById<TextView>(Resource.Id.viewProvider_Name);
            BackgroundView = ItemView.FindViewById<RelativeLayout>(Resource.Id.viewProvider_Root);
            ConnectionLogo = ItemView.FindViewById<ImageView>(Resource.Id.connectionLogo);
            ImageContainer = ItemView.FindViewById<CardView>(Resource.Id.picturesContainer);
            ItemView.SetOnClickListener(this);
        }

        public void Configure(FilterModel model)
        {
            Title.Text = model.Name;
            BackgroundView.Selected = model.Selected;
            // Only connection filters show the logo container; other types hide it and give up its
            // space.
            ImageContainer.Visibility = model.Type == FilterType.Connection ? ViewStates.Visible : ViewStates.Gone;

            switch (model.Type)
            {
                case FilterType.Smile:
                case FilterType.Connection:
                    Title.Text = model.Name;
                    break;

                default:
                    // Any type other than Smile or Connection stops binding here, before a logo
                    // load is started.
                    throw new Exception("Filter type not suported");
            }

            // Example: binding sets request 1, a rebind before the load ends sets 2; when load 1
            // completes, 1 != 2 and its bitmap is dropped.
            var request = ++_logoRequest;
            Task.Run(async () =>
            {
                var bitmap = await ImageHelpers.ToImage(model.Logo);

                // View changes have to run on the main thread, so the loaded result is applied
                // there.
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (request != _logoRequest)
                    {
                        return;
                    }

                    if (bitmap != null)
                    {
                        ConnectionLogo.SetImageBitmap(bitmap);
                    }
                    else
                    {
                        // A null bitmap falls back to a bundled logo drawable.
                        ConnectionLogo.SetImageResource(Resource.Drawable.blueberry_connection_logo);
                    }
                });
            });
        }

        public void ConfigureAsButton(string title, bool selected)
        {
            Title.Text = title;
            ImageContainer.Visibility = ViewStates.Gone;
            BackgroundView.Selected = selected;
        }

        public void OnClick(View? v)
        {
            _onTap?.Invoke(Model);
        }
    }
}
