/*
 * Exposes the single dot view (icDot) of a page indicator item; the holder itself only looks it up
 * and has no binding logic.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class PageIndicatorViewHolder : RecyclerView.ViewHolder
    {
        public View DotView { get; private set; }

        public PageIndicatorViewHolder(View itemView) : base(itemView)
        {
            DotView = ItemView.FindViewById<View>(Resource.Id.icDot);
        }
    }
}
