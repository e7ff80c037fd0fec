/*
 * Lists (text, option) pairs as one button per row, typically inside a dialog. Pressing a row's
 * button dismisses Dialog when it is set and then passes that row's CustomOptions value to
 * CustomOptionClickListener. Rows are reused through a view holder kept in the view's Tag, and the
 * holder also records the row position that the click handler reads.
 */
using System;
using System.Linq;
using Android.App;
using Android.Widget;
using Android.Views;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.Droid.Shared.Utils;

namespace LanlaZa.Mobile.Droid.Shared.Adapters
{
    public class CustomOptionsAdapter : BaseAdapter
    {
        private FragmentActivity _activity;
        private (string Text, CustomOptions Option)[] _items;
        /// <summary>
        /// Must be assigned before any button is pressed, since the click handler calls it without
        /// a null check.
        /// </summary>
        public ICustomOptionClickListener CustomOptionClickListener;
        public Dialog Dialog;

        /// <summary>
        /// Leaves _items null, so Count and GetView can be used only after the two-argument
        /// constructor has supplied the items.
        /// </summary>
        public CustomOptionsAdapter(FragmentActivity context)
        {
            _activity = context;
        }

        public CustomOptionsAdapter(FragmentActivity context, (string, CustomOptions)[] items)
        {
            _activity = context;
            _items = items;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns a boxed 0 for every position, so callers must read option data by position.
            return 0;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView;

            ImageOptionsAdapterViewHolder viewHolder = null;
            if (view != null) viewHolder = view.Tag as ImageOptionsAdapterViewHolder;

            if (viewHolder == null)
            {
                viewHolder = new ImageOptionsAdapterViewHolder();
                var layoutInflater = _activity.LayoutInflater;
                view = layoutInflater.Inflate(Resource.Layout.button_option_list_item, parent, false);
                viewHolder.Option= view.FindViewById<Button>(Resource.Id.btnOption);
                // The click handler is attached only when a row view is first inflated.
                viewHolder.Option.Click += (sender, e) =>
                    {
                        Dialog?.Dismiss();
                        // Reads the holder's Position at click time rather than capturing
                        // position, so a recycled row reports the row it currently shows.
                        CustomOptionClickListener.OnOptionItemClick(_items[viewHolder.Position].Option);
                    };
                view.Tag = viewHolder;
            }

            // Updated on every bind, because the single handler attached at inflation depends on
            // it.
            viewHolder.Position = position;
            viewHolder.Option.Text = _items[position].Text;

            return view;
        }

        public override int Count
        {
            get { return _items.Count(); }
        }
    }

    /// <summary>
    /// Inherits Java.Lang.Object so it can be stored in View.Tag.
    /// </summary>
    class ImageOptionsAdapterViewHolder : Java.Lang.Object
    {
        public Button Option { get; set; }
        public int Position { get; set; }
    }
}
