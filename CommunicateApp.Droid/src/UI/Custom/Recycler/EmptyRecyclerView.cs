/*
 * Shows either the list or a separate empty view, by the adapter's item count. An inner observer
 * is registered on whichever adapter is set and rechecks the count when items change, are inserted
 * or are removed. The empty view and the adapter can be set in either order, since both setters
 * run the check.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace CommunicateApp.Droid.UI.Custom.Recycler
{
    /// <summary>
    /// A list that shows its empty view instead of itself while its adapter has no items.
    /// </summary>
    public class EmptyRecyclerView : RecyclerView
    {
        private View _emptyView;
        private readonly EmptyObserver _observer;

        public EmptyRecyclerView(Context context) : this(context, null)
        {
        }

        public EmptyRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public EmptyRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _observer = new EmptyObserver(this);
        }

        /// <summary>
        /// The runtime's handle constructor also builds the observer, so SetAdapter never registers
        /// a null one.
        /// </summary>
        public EmptyRecyclerView(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            _observer = new EmptyObserver(this);
        }

        public void SetEmptyView(View emptyView)
        {
            _emptyView = emptyView;
            // Checks at once, so an adapter set earlier is reflected straight away.
            CheckIfEmpty();
        }

        public override void SetAdapter(Adapter adapter)
        {
            // Unregisters from the old adapter first, so that adapter can no longer toggle
            // visibility after it is replaced.
            GetAdapter()?.UnregisterAdapterDataObserver(_observer);
            base.SetAdapter(adapter);
            adapter?.RegisterAdapterDataObserver(_observer);
            CheckIfEmpty();
        }

        private void CheckIfEmpty()
        {
            // Does nothing until both an empty view and an adapter exist.
            if (_emptyView == null || GetAdapter() == null)
                return;

            var empty = GetAdapter().ItemCount == 0;
            _emptyView.Visibility = empty ? ViewStates.Visible : ViewStates.Gone;
            // The list and the empty view always take opposite visibility.
            Visibility = empty ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Only these three notifications recheck; range changes and moves leave the item count as
        /// it was.
        /// </summary>
        private class EmptyObserver : AdapterDataObserver
        {
            private readonly EmptyRecyclerView _recyclerView;

            public EmptyObserver(EmptyRecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
            }

            public override void OnChanged() => _recyclerView.CheckIfEmpty();

            public override void OnItemRangeInserted(int positionStart, int itemCount) => _recyclerView.CheckIfEmpty();

            public override void OnItemRangeRemoved(int positionStart, int itemCount) => _recyclerView.CheckIfEmpty();
        }
    }
}
