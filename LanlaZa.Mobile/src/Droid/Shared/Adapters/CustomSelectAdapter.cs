/*
 * Shows the strings of an Android string-array resource as a selectable list and marks one row
 * with a check image. GetView reuses a row when its Tag holds a view holder; otherwise it inflates
 * the selection_item layout, applies the padding properties and caches the image and text views in
 * a new holder. Each bind sets the row text and shows the image only on the row whose position
 * equals SelectedItem.
 */
using Android.App;
using Android.Widget;
using Android.Views;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.Droid.Shared;

namespace LanlaZa.Mobile.Droid.Shared.Adapters
{
    public class CustomSelectAdapter : BaseAdapter
    {
        /// <summary>
        /// Kept so GetView can reach the activity's LayoutInflater when it builds new rows.
        /// </summary>
        FragmentActivity _activity;
        /// <summary>
        /// Loaded once in the constructor, so Count and row texts stay fixed for the adapter's
        /// life.
        /// </summary>
        readonly string[] _itemList;

        /// <summary>
        /// These four padding values are applied only when a row is inflated, so a change reaches
        /// new rows and not rows already reused.
        /// </summary>
        public int ItemPaddingTop { get; set; } = 15;
        public int ItemPaddingBottom { get; set; } = 15;
        public int ItemPaddingLeft { get; set; } = 10;
        public int ItemPaddingRight { get; set; } = 10;
        /// <summary>
        /// Zero-based row index, so the default 1 marks the second row; a value outside 0..Count-1
        /// shows no check image at all.
        /// </summary>
        public int SelectedItem = 1;

        public CustomSelectAdapter(FragmentActivity act, int resourceArray)
        {
            _activity = act;
            _itemList = _activity.Resources.GetStringArray(resourceArray);
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Always null, so callers must read row data by position.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View view, ViewGroup parent)
        {
            CustomViewHolder viewHolder = null;
            if (view != null)
                viewHolder = view.Tag as CustomViewHolder;

            if (viewHolder == null)
            {
                viewHolder = new CustomViewHolder();
                var layoutInflater = _activity.LayoutInflater;
                view = layoutInflater.Inflate(Resource.Layout.selection_item, parent, false);
                view.SetPadding(ItemPaddingLeft, ItemPaddingTop, ItemPaddingRight, ItemPaddingBottom);
                viewHolder.SelectedImageView = view.FindViewById<ImageView>(Resource.Id.ivSelected);
                viewHolder.ElementTextView = view.FindViewById<TextView>(Resource.Id.itemTextView);
                view.Tag = viewHolder;
            }

            viewHolder.ElementTextView.Text = _itemList[position];

            // Invisible, not Gone, keeps the image's space, so text in checked and unchecked rows
            // stays aligned.
            viewHolder.SelectedImageView.Visibility = position == SelectedItem ? ViewStates.Visible : ViewStates.Invisible;

            return view;
        }

        public override int Count
        {
            get { return _itemList.Length; }
        }

        private class CustomViewHolder : Java.Lang.Object
        {
            public ImageView SelectedImageView { get; set; }
            public TextView ElementTextView { get; set; }
        }

    }
}
