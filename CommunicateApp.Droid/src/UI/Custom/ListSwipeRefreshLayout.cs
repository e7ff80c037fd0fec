/*
 * A swipe-to-refresh layout that only forwards its two constructors to SwipeRefreshLayout and adds
 * no behavior of its own.
 */
using Android.Content;
using Android.Util;
using AndroidX.SwipeRefreshLayout.Widget;

namespace CommunicateApp.Droid.UI.Custom
{
    public class ListSwipeRefreshLayout : SwipeRefreshLayout
    {
        public ListSwipeRefreshLayout(Context context) : base(context)
        {
        }

        public ListSwipeRefreshLayout(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
        }
    }
}
