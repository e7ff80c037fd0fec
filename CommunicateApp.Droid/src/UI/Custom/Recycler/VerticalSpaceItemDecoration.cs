/*
 * Gives every row a bottom gap of the default_spacing dimension, except the last row by adapter
 * position.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace CommunicateApp.Droid.UI.Custom.Recycler
{
    /// <summary>
    /// Leaves a gap below every row but the last.
    /// </summary>
    public class VerticalSpaceItemDecoration : RecyclerView.ItemDecoration
    {
        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // Example: with 3 items, positions 0 and 1 get the gap and position 2 gets 0. A view
            // with no position returns -1 and still gets the gap when count is at least 1.
            var position = parent.GetChildAdapterPosition(view);
            var count = parent.GetAdapter()?.ItemCount ?? 0;
            outRect.Bottom = position < count - 1
                ? (int)parent.Resources.GetDimension(Resource.Dimension.default_spacing)
                : 0;
        }
    }
}
