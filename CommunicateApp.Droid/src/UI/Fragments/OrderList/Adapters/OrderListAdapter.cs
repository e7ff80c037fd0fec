/*
 * Backs the order list RecyclerView with cases from CaseManager, showing the full list sorted
 * newest-modified first or a search-filtered subset. It tracks one selected order and at most one
 * open swipe row. Adds, updates, removals, refreshes, clears and filtering each hold one static
 * semaphore around the list change and its notification, so they run one at a time across all
 * instances. Each row shows patient, case type, date, unread dot, a status icon and a
 * first-attachment thumbnail loaded asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidSwipeLayout;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Java.Util;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.Droid.Shared.Storage.Extensions;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Models;
using LanlaZa.Mobile.Managers.Models.Case;

namespace CommunicateApp.Droid.UI.Fragments.OrderList.Adapters
{
    public class OrderListAdapter : RecyclerView.Adapter
    {

        // single concurrency for table view update 
        private static readonly SemaphoreSlim _semaphoreSlimTableViewUpdate = new SemaphoreSlim(1, 1);

        private List<Case> _orders = new List<Case>();
        /// <summary>
        /// Null when no search is active; once set, Orders reads this filtered list instead of
        /// _orders.
        /// </summary>
        private List<Case> _filteredOrders;
        /// <summary>
        /// Id of the row drawn with the selection overlay; empty or null means none.
        /// </summary>
        private string _selectedOrderId = string.Empty;

        public event Action<string, bool> OrderItemSelected;
        /// <summary>
        /// The row whose swipe layout was last opened, kept so opening or tapping another row can
        /// close it.
        /// </summary>
        OrderViewHolder _previouslySwipedItem;

        public IOnOrderUpdates OnOrderUpdates;

        List<Case> Orders
        {
            get => _filteredOrders ?? _orders;
        }

        public OrderListAdapter(Fragment parentFragment) : base()
        {
            _orders = CaseManager.Instance.Cases;
        }

        // Used to create list from content in cache
        public void Refresh()
        {
            _semaphoreSlimTableViewUpdate.Wait();
            // Re-reads CaseManager's list, replacing any sorted copy held in _orders; an active
            // filter stays, since _filteredOrders is untouched.
            _orders = CaseManager.Instance.Cases;
            NotifyDataSetChanged();
            _semaphoreSlimTableViewUpdate.Release();
        }

        public void Clear()
        {
            _semaphoreSlimTableViewUpdate.Wait();
            // Empties whatever list _orders refers to; after any sort that is the adapter's own
            // copy.
            _orders.Clear();
            _filteredOrders = null;
            _selectedOrderId = String.Empty;
            NotifyDataSetChanged();
            _semaphoreSlimTableViewUpdate.Release();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int position)
        {
            return new OrderViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.OrderItemLayout, parent, attachToRoot: false), OnClick, OnSwiped, ConfirmAction);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // position indexes Orders, so with a search active it refers to the filtered list.
            var order = Orders[position];
            var orderHolder = (OrderViewHolder)holder;
            orderHolder.Order = order;

            // The overlay is set both ways on every bind because recycled holders keep the
            // visibility from their previous case.
            if (_selectedOrderId == order.Id)
            {
                orderHolder.SelectedView.Visibility = ViewStates.Visible;
            }
            else
            {
                orderHolder.SelectedView.Visibility = ViewStates.Gone;
            }

            UpdateStatus(orderHolder.StateImageView, order.State, order.Status, order.Initiator(UserManager.Instance.User.AccountID), orderHolder.RejectedView);

            // Loaded without awaiting; a late load for a holder since rebound to another case is
            // dropped.
            _ = SetOrderThumbnail(orderHolder, order);
        }

        public void ItemChanged(string caseId)
        {
            // FindIndex gives -1 for an unknown id, which the range check turns into a no-op.
            var pos = Orders.FindIndex((o) => o.Id == caseId);
            if (pos >= 0 && pos < Orders.Count)
            {
                NotifyItemChanged(pos);
            }
        }

        private int ItemInserted(string caseId)
        {
            // Returns -1 without notifying when the id is not in Orders, for example when an
            // active search excludes it.
            var pos = Orders.FindIndex((o) => o.Id == caseId);
            if (pos >= 0 && pos < Orders.Count)
            {
                NotifyItemInserted(pos);
            }
            return pos;
        }

        // Add order and return position for item added
        public int AddOrder(Case @case)
        {
            _semaphoreSlimTableViewUpdate.Wait();
            _orders.Add(@case);
            // Example: with cases modified at times 5 and 3, adding one at 4 sorts to 5, 4, 3 and
            // returns position 1.
            SortOrdersByModifiedDate();
            var position = ItemInserted(@case.Id);
            _semaphoreSlimTableViewUpdate.Release();
            return position;
        }

        // Update existing order and return position for row updated. Return position < 0 if Case is not in list
        public int UpdateOrder(Case @case)
        {
            _semaphoreSlimTableViewUpdate.Wait();
            int position = -1;
            var pos = Orders.FindIndex((Case c) => c.Id == @case.Id);
            if (pos >= 0 && pos < Orders.Count)
            {
                // Replace the entry in place, then re-sort so a newer Modified value moves the
                // case toward the top.
                Orders[pos] = @case;
                SortOrdersByModifiedDate();
                position = Orders.FindIndex((Case c) => c.Id == @case.Id);
                // Example: a case at position 2 whose Modified becomes the newest lands at 0; the
                // positions differ, so the whole list is rebound instead of one row.
                if (position == pos)
                {
                    NotifyItemChanged(pos);
                }
                else
                {
                    // To prevent invalid view type toggle exception in recycler view reusing, we must call                     
                    NotifyDataSetChanged();
                }
            }
            _semaphoreSlimTableViewUpdate.Release();
            return position;
        }

        public void RemoveOrder(string caseId)
        {
            _semaphoreSlimTableViewUpdate.Wait();
            var pos = Orders.FindIndex((Case c) => c.Id == caseId);
            if (pos >= 0 && pos < Orders.Count)
            {
                // Removes from whichever list Orders returns: the filtered list while searching,
                // otherwise _orders.
                Orders.RemoveAt(pos);
                NotifyItemRemoved(pos);
            }
            _semaphoreSlimTableViewUpdate.Release();
        }

        public void SelectOrderCell(string caseId)
        {
            // Positions are found before and after the id change so the old row loses its overlay
            // and the new one gains it; selecting the same case again rebinds that row twice.
            var oldPos = Orders.FindIndex((Case c) => c.Id == _selectedOrderId);
            _selectedOrderId = caseId;
            var newPos = Orders.FindIndex((Case c) => c.Id == _selectedOrderId);
            if (oldPos >= 0 && oldPos < Orders.Count)
            {
                NotifyItemChanged(oldPos);
            }
            if (newPos >= 0 && newPos < Orders.Count)
            {
                NotifyItemChanged(newPos);
            }
        }

        public void DeselectOrderCell()
        {
            // The id is cleared only when the selected case is in Orders; if a search hides it,
            // the selection stays.
            var oldPos = Orders.FindIndex((Case c) => c.Id == _selectedOrderId);
            if (oldPos >= 0 && oldPos < Orders.Count)
            {
                _selectedOrderId = null;
                NotifyItemChanged(oldPos);
            }
        }

        public override int ItemCount => Orders.Count;

        /// <summary>
        /// Picks the icon from the status, from whether the current user initiated it and, for
        /// Pending only, from whether the case is Designing. The rejected overlay is hidden first
        /// and shown again only for Rejected. Example: Pending, initiated by someone else, in
        /// Designing gives ic_status_pending_designing_other; any unlisted status gets
        /// ic_status_pending.
        /// </summary>
        public void UpdateStatus(ImageView StateImageView, State state, Status status, StatusInitiator initiator, View RejectedView)
        {
            RejectedView.Visibility = ViewStates.Gone;
            switch (status)
            {
                case Status.Pending:
                    if (initiator == StatusInitiator.Current)
                    {
                        if (state == State.Designing)
                        {
                            StateImageView.SetImageResource(Resource.Drawable.ic_status_pending_designing);
                        }
                        else
                        {
                            StateImageView.SetImageResource(Resource.Drawable.ic_status_pending);
                        }
                    }
                    else
                    {
                        if (state == State.Designing)
                        {
                            StateImageView.SetImageResource(Resource.Drawable.ic_status_pending_designing_other);
                        }
                        else
                        {
                            StateImageView.SetImageResource(Resource.Drawable.ic_status_pending_other);
                        }
                    }
                    break;

                case Status.Accepted:
                    if (initiator == StatusInitiator.Current)
                    {
                        StateImageView.SetImageResource(Resource.Drawable.ic_status_accepted_me);
                    }
                    else
                    {
                        StateImageView.SetImageResource(Resource.Drawable.ic_status_accepted_other);
                    }
                    break;

                case Status.Rejected:
                    RejectedView.Visibility = ViewStates.Visible;
                    if (initiator == StatusInitiator.Current)
                    {
                        StateImageView.SetImageResource(Resource.Drawable.ic_status_rejected_me);
                    }
                    else
                    {
                        StateImageView.SetImageResource(Resource.Drawable.ic_status_rejected_other);
                    }
                    break;

                default:
                    StateImageView.SetImageResource(Resource.Drawable.ic_status_pending);
                    break;
            }
        }

        public void FilterOrderList(string searchString)
        {
            _semaphoreSlimTableViewUpdate.Wait();
            // An empty search drops the filter and reloads _orders from CaseManager.
            if (searchString.Count() == 0)
            {
                _orders = CaseManager.Instance.Cases;
                _filteredOrders = null;
            }
            else
            {
                List<Case> allOrders = CaseManager.Instance.Cases;
                List<Case> tempOrders = new List<Case>();
                foreach (Case order in allOrders)
                {
                    // Case-insensitive substring match on patient name, case number, material or,
                    // when present, case type id; for example "ab" matches a patient named Abel.
                    if (order.PatientName.ToLower().Contains(searchString.ToLower()) ||
                        order.CaseNumber.ToLower().Contains(searchString.ToLower()) ||
                        order.Material.ToLower().Contains(searchString.ToLower()) ||
                        (order.CaseTypeID != null && order.CaseTypeID.ToLower().Contains(searchString.ToLower())))
                    {
                        tempOrders.Add(order);
                    }
                }
                _filteredOrders = tempOrders;
            }
            NotifyDataSetChanged();
            _semaphoreSlimTableViewUpdate.Release();
        }

        private void SortOrdersByModifiedDate()
        {
            // OrderByDescending plus ToList builds a new list, so after a sort _orders no longer
            // refers to the list CaseManager.Cases returned; cases with equal Modified keep their
            // previous relative order.
            _orders = _orders.OrderByDescending(o => o.Modified).ToList();
        }

        private void OnClick(int position)
        {
            // AdapterPosition is RecyclerView's NO_POSITION (-1) while a row is being laid out or
            // removed, so such clicks are ignored.
            if (position < 0 || position >= Orders.Count)
            {
                return;
            }
            OrderItemSelected?.Invoke(Orders[position].Id, arg2: false);
            // Tapping any row also closes the row left swiped open, if any.
            _previouslySwipedItem?.SwipeLayout.Close();
            _previouslySwipedItem = null;
        }

        private void OnSwiped(OrderViewHolder item)
        {
            // Only one row stays swiped open: opening a row closes the previously recorded one and
            // records the new holder.
            _previouslySwipedItem?.SwipeLayout.Close(true);
            _previouslySwipedItem = item;
        }

        private async Task SetOrderThumbnail(OrderViewHolder holder, Case @case)
        {
            var orderId = @case.Id;

            // No attachments: clear both the image and its Tag so a recycled holder shows no stale
            // thumbnail.
            if (@case.AttachmentInfo.Count == 0)
            {
                holder.OrderImageView.SetImageBitmap(null);
                holder.OrderImageView.Tag = null;
                return;
            }

            // Only the first attachment is used as the thumbnail.
            AttachmentInfo first = @case.AttachmentInfo.First();

            Bitmap bitmap = await CaseManager.Instance.ImageCache().CaseListImageAsync(first);
            if (holder.Order.Id != orderId)
            {
                return;
            }
            if (bitmap != null)
            {
                holder.OrderImageView.SetImageBitmap(bitmap);
                // Tag gets the case id only when a bitmap is shown; the null-bitmap branch leaves
                // any earlier Tag as it was.
                holder.OrderImageView.Tag = orderId;
            }
            else
            {
                holder.OrderImageView.SetImageBitmap(null);
            }
        }

        private void ConfirmAction(Case @case)
        {
            // The case is hidden in CaseManager even when it is not in Orders; OnOrderUpdates is
            // called only when the row was found and removed, and must be set by then.
            CaseManager.Instance.HideOrder(@case.Id);
            int pos = Orders.IndexOf(@case);
            if (pos >= 0 && pos < Orders.Count)
            {
                Orders.Remove(@case);
                NotifyItemRemoved(pos);
                OnOrderUpdates.OrderWasRemoved(@case.Id);
            }
        }

        /// <summary>
        /// Holds the views of one order row; assigning Order fills the texts, date and unread dot,
        /// while the adapter sets the overlays, status icon and thumbnail.
        /// </summary>
        class OrderViewHolder : RecyclerView.ViewHolder
        {
            Case _order;

            public AndroidSwipeLayout.SwipeLayout SwipeLayout { get; private set; }

            public View RejectedView { get; private set; }

            public View SelectedView { get; private set; }

            public Case Order
            {
                get
                {
                    return _order;
                }
                set
                {
                    _order = value;
                    // The details line is hidden rather than shown empty when the case has no type
                    // id.
                    if (String.IsNullOrEmpty(_order.CaseTypeID))
                    {
                        DetailsTextView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        DetailsTextView.Visibility = ViewStates.Visible;
                    }
                    NameTextView.Text = _order.PatientName;
                    DetailsTextView.Text = _order.CaseTypeID;
                    ModifiedTextView.Text = DateTimeHelper.GetDMYDate(Locale.Default.Language, _order.Modified);
                    // Read cases use Invisible, not Gone, so the dot keeps its space and the row
                    // layout does not shift.
                    DotUnreadIndicatorImageView.Visibility = _order.IsRead ? ViewStates.Invisible : ViewStates.Visible;
                }
            }

            public ImageView StateImageView { get; private set; }
            public RelativeLayout DataContainer { get; private set; }
            public ImageView OrderImageView { get; private set; }

            ImageView DotUnreadIndicatorImageView { get; set; }
            TextView NameTextView { get; set; }
            TextView DetailsTextView { get; set; }
            TextView ModifiedTextView { get; set; }

            Button ConfirmButton { get; set; }

            public OrderViewHolder(View itemView, Action<int> onClick, Action<OrderViewHolder> onSwiped, Action<Case> confirmAction) : base(itemView)
            {
                SwipeLayout = itemView.FindViewById<AndroidSwipeLayout.SwipeLayout>(Resource.Id.SwipeLayout);
                DataContainer = itemView.FindViewById<RelativeLayout>(Resource.Id.orderItemDatacontainer);
                OrderImageView = itemView.FindViewById<ImageView>(Resource.Id.orderItemOrderImage);
                DotUnreadIndicatorImageView = itemView.FindViewById<ImageView>(Resource.Id.orderItemDotIndicatorImage);
                StateImageView = itemView.FindViewById<ImageView>(Resource.Id.orderItemState);
                NameTextView = itemView.FindViewById<TextView>(Resource.Id.orderItemNameTextLabel);
                DetailsTextView = itemView.FindViewById<TextView>(Resource.Id.orderItemDetailsTextLabel);
                ModifiedTextView = itemView.FindViewById<TextView>(Resource.Id.orderItemDateLabel);
                RejectedView = itemView.FindViewById<View>(Resource.Id.orderItemRejectedOverlay);
                SelectedView = itemView.FindViewById<View>(Resource.Id.orderItemSelectedOverlay);
                ConfirmButton = itemView.FindViewById<Button>(Resource.Id.ConfirmButton);
                SwipeLayout.ClickToClose = true;

                // The handlers read AdapterPosition and _order at click time, so they follow this
                // recycled holder's current binding rather than values from construction.
                SwipeLayout.SurfaceView.Click += (sender, e) => onClick(AdapterPosition);
                SwipeLayout.Opening += (sender, e) => onSwiped(this);
                ConfirmButton.Click += (sender, e) => confirmAction(_order);
            }
        }
    }
}
