// Stand-in for the AndroidX libraries the app names: RecyclerView (a holder is made and bound per item when the adapter
// is set or notified), AppCompat/CardView/ConstraintLayout/DrawerLayout/SwipeRefreshLayout/ViewPager widgets, and the
// Core/Preference/Transitions helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int ScrollStateIdle = 0;
        public const int Horizontal = 0;
        public const int Vertical = 1;

        private Adapter _adapter;
        private LayoutManager _layout;
        private List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();

        private readonly Observer _observer;

        public RecyclerView(Context context) : base(context) { _observer = new Observer(this); }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { _observer = new Observer(this); }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

        /// <summary>Rebinds the list when its adapter's data changes (one item alone when only it changed).</summary>
        private sealed class Observer : AdapterDataObserver
        {
            private readonly RecyclerView _view;
            public Observer(RecyclerView view) { _view = view; }
            public override void OnChanged() => _view.Rebind();
            public override void OnItemRangeChanged(int positionStart, int itemCount)
            {
                if (itemCount == 1) _view.RebindItem(positionStart, null);
                else _view.Rebind();
            }
            public override void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload)
            {
                if (itemCount == 1) _view.RebindItem(positionStart, payload == null ? null : new List<Java.Lang.Object> { payload });
                else _view.Rebind();
            }
            public override void OnItemRangeInserted(int positionStart, int itemCount) => _view.Rebind();
            public override void OnItemRangeRemoved(int positionStart, int itemCount) => _view.Rebind();
            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) => _view.Rebind();
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged(positionStart, itemCount);
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) { }
        }

        internal override int? StackOrientation => (_layout as LinearLayoutManager)?.Orientation ?? 1;
        private int ScrollState { get; set; }

        public Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.UnregisterAdapterDataObserver(_observer);
            _adapter = adapter;
            _adapter?.RegisterAdapterDataObserver(_observer);
            Rebind();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (_layout != null) _layout.RecyclerView = this;
            Rebind();
        }

        /// <summary>
        /// The animator is ignored in this stub, unlike RecyclerView, which uses it to animate item
        /// changes.
        /// </summary>
        public void SetItemAnimator(ItemAnimator animator) { }
        /// <summary>
        /// Decorations are only stored here: their offsets and OnDraw are never called, unlike
        /// RecyclerView, which applies both.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        public void ScrollToPosition(int position)
        {
            if (_layout != null) _layout.FirstPosition = Math.Max(0, Math.Min(position, (_adapter?.ItemCount ?? 1) - 1));
            foreach (var l in _scrollListeners.ToList()) l.OnScrolled(this, 0, 0);
        }

        public void SmoothScrollToPosition(int position)
        {
            // The state goes to 2 and back to idle at once, with no animation, unlike
            // RecyclerView, which settles over time before turning idle.
            SetScrollState(2);
            ScrollToPosition(position);
            SetScrollState(ScrollStateIdle);
        }

        internal SnapHelper Snap { get; set; }
        private bool Pages => _layout is LinearLayoutManager { Orientation: Horizontal } && Snap is PagerSnapHelper;
        private float _downX, _lastX;

        /// <summary>The page a paging list (horizontal, with a PagerSnapHelper) shows, from 0; null for other lists.</summary>
        public int? CurrentPage => Pages ? ((LinearLayoutManager)_layout).FindFirstVisibleItemPosition() : null;

        /// <summary>A paging list takes a drag from its items once it passes the touch slop sideways.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down) _downX = _lastX = e.RawX;
            return Pages && e.ActionMasked == MotionEventActions.Move && Math.Abs(e.RawX - _downX) > TouchSlop;
        }

        /// <summary>A paging list scrolls with a sideways drag (dragging); on release its snap settles on the next page (a drag to the left) or the previous one, then it is idle.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Pages) return base.OnTouchEvent(e);
            if (OnInterceptTouchEvent(e) && ScrollState != 1) SetScrollState(1);
            if (e.ActionMasked == MotionEventActions.Move && ScrollState == 1)
            {
                foreach (var l in _scrollListeners.ToList()) l.OnScrolled(this, (int)(_lastX - e.RawX), 0);
                _lastX = e.RawX;
            }
            if (e.ActionMasked == MotionEventActions.Up && ScrollState == 1) SmoothScrollToPosition(_layout.FirstPosition + (e.RawX < _downX ? 1 : -1));
            return true;
        }

        private void SetScrollState(int state)
        {
            ScrollState = state;
            foreach (var l in _scrollListeners.ToList()) l.OnScrollStateChanged(this, state);
        }

        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;
        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

        /// <summary>The holders now bound, in adapter order.</summary>
        public IReadOnlyList<ViewHolder> BoundHolders => _holders;

        /// <summary>Binds a holder per item: holders of the same view type are reused, others created.</summary>
        internal void Rebind()
        {
            var old = _holders;
            _holders = new List<ViewHolder>();
            RemoveAllViews();
            if (_adapter == null || _layout == null)
            {
                foreach (var h in old) h.Unbind();
                return;
            }
            // Every item is created and bound at once, unlike RecyclerView, which binds only the
            // items its layout pass shows and recycles them on scroll.
            var count = _adapter.ItemCount;
            for (var i = 0; i < count; i++)
            {
                var type = _adapter.GetItemViewType(i);
                var holder = old.FirstOrDefault(h => h.ItemViewType == type);
                if (holder != null) old.Remove(holder);
                else
                {
                    holder = _adapter.OnCreateViewHolder(this, type) ?? throw new Java.Lang.IllegalStateException("OnCreateViewHolder returned null");
                    holder.ItemViewType = type;
                }
                holder.Position = i;
                holder.Owner = this;
                if (holder.ItemView.Parent is ViewGroup p) p.RemoveView(holder.ItemView);
                _adapter.BindViewHolder(holder, i, null);
                AddView(holder.ItemView);
                _holders.Add(holder);
            }
        }

        internal void RebindItem(int position, IList<Java.Lang.Object> payloads)
        {
            var holder = FindViewHolderForAdapterPosition(position);
            if (holder == null || _adapter.GetItemViewType(position) != holder.ItemViewType) { Rebind(); return; }
            _adapter.BindViewHolder(holder, position, payloads);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public bool HasStableIds { get; set; }

            internal void BindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
                => OnBindViewHolder(holder, position, payloads ?? new List<Java.Lang.Object>());

            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);

            private void Tell(Action<AdapterDataObserver> change) { foreach (var o in _observers.ToList()) change(o); }

            public void NotifyDataSetChanged() => Tell(o => o.OnChanged());
            public void NotifyItemChanged(int position) => Tell(o => o.OnItemRangeChanged(position, 1));
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Tell(o => o.OnItemRangeChanged(position, 1, payload));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Tell(o => o.OnItemRangeChanged(positionStart, itemCount));
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Tell(o => o.OnItemRangeChanged(positionStart, itemCount, payload));
            public void NotifyItemInserted(int position) => Tell(o => o.OnItemRangeInserted(position, 1));
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Tell(o => o.OnItemRangeInserted(positionStart, itemCount));
            public void NotifyItemRemoved(int position) => Tell(o => o.OnItemRangeRemoved(position, 1));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Tell(o => o.OnItemRangeRemoved(positionStart, itemCount));
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public View ItemView { get; }
            internal int Position { get; set; } = NoPosition;
            internal RecyclerView Owner { get; set; }
            public int AdapterPosition => Position;
            public int ItemViewType { get; internal set; }
            internal void Unbind() { Position = NoPosition; Owner = null; }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }
            internal int FirstPosition { get; set; }
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
        }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object { }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        /// <summary>
        /// reverseLayout is ignored in this stub, unlike LinearLayoutManager, which lays the items
        /// out from the end.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; }

        public int Orientation { get; set; }

        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : Math.Min(FirstPosition, ItemCount - 1);
        /// <summary>
        /// Every item counts as visible here, so this is always the last item, unlike
        /// LinearLayoutManager, which returns the last item on screen.
        /// </summary>
        public int FindLastVisibleItemPosition() => ItemCount - 1;
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// Nothing is drawn between items in this stub, unlike DividerItemDecoration, which draws
        /// its drawable as a divider.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation) { Orientation = orientation; }
        public int Orientation { get; }
        public Drawable Drawable { get; set; }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator { }

    /// <summary>Snaps scrolled items into place; a list with a PagerSnapHelper pages by a sideways drag (RecyclerView.OnTouchEvent).</summary>
    public abstract class SnapHelper : RecyclerView.OnScrollListener
    {
        /// <summary>
        /// Only the RecyclerView is recorded; no fling or scroll snapping runs, unlike the library
        /// helpers. LinearSnapHelper does nothing at all here.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView) { if (recyclerView != null) recyclerView.Snap = this; }
    }

    public class LinearSnapHelper : SnapHelper { }
    public class PagerSnapHelper : SnapHelper { }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public float Radius { get; set; }
        public ColorStateList CardBackgroundColor { get; set; }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ConstraintLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
        }
    }

    /// <summary>Constraints between views by id; ApplyTo keeps them on the layout (nothing is laid out).</summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public const int Left = 1, Right = 2, Top = 3, Bottom = 4, Baseline = 5, Start = 6, End = 7;

        private readonly List<(int StartId, int StartSide, int EndId, int EndSide, int Margin)> _connections = new List<(int, int, int, int, int)>();

        public IReadOnlyList<(int StartId, int StartSide, int EndId, int EndSide, int Margin)> Connections => _connections;

        /// <summary>
        /// Copies nothing in this stub, unlike ConstraintSet, which reads the constraints of each
        /// child of the layout.
        /// </summary>
        public void Clone(ConstraintLayout constraintLayout) { }
        public void Clone(ConstraintSet set) => _connections.AddRange(set._connections);
        public void Connect(int startId, int startSide, int endId, int endSide) => Connect(startId, startSide, endId, endSide, 0);
        public void Connect(int startId, int startSide, int endId, int endSide, int margin)
        {
            _connections.RemoveAll(c => c.StartId == startId && c.StartSide == startSide);
            _connections.Add((startId, startSide, endId, endSide, margin));
        }
        public void Clear(int viewId) => _connections.RemoveAll(c => c.StartId == viewId);
        public void Clear(int viewId, int anchor) => _connections.RemoveAll(c => c.StartId == viewId && c.StartSide == anchor);
        /// <summary>
        /// Nothing reaches the layout in this stub, unlike ConstraintSet, which sets the stored
        /// constraints on the layout's children.
        /// </summary>
        public void ApplyTo(ConstraintLayout constraintLayout) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public Behavior Behavior { get; set; }
        }

        public abstract class Behavior : Java.Lang.Object { }
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>A layout with side drawers: the drawer children open and close.</summary>
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;

        private readonly HashSet<View> _open = new HashSet<View>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        private int LockMode { get; set; }
        public bool IsOpen => _open.Count > 0;

        private View Drawer => Enumerable.Range(1, Math.Max(0, ChildCount - 1)).Select(GetChildAt).LastOrDefault() ?? GetChildAt(0);

        public void Open() => OpenDrawer(Drawer);
        public void Close() { foreach (var d in _open.ToList()) CloseDrawer(d); }
        public void OpenDrawer(View drawerView)
        {
            // A drawer locked closed refuses even a programmatic open here, unlike DrawerLayout,
            // which lets the app open it in code. Opening only records the view and shows or
            // animates nothing.
            if (drawerView == null || LockMode == LockModeLockedClosed || !_open.Add(drawerView)) return;
        }
        /// <summary>
        /// The gravity is ignored in this stub: it opens the last child after the first, unlike
        /// DrawerLayout, which opens the drawer on that side.
        /// </summary>
        public void OpenDrawer(int gravity) => Open();
        public void CloseDrawer(View drawerView)
        {
            if (drawerView == null || !_open.Remove(drawerView)) return;
        }
        public void CloseDrawer(int gravity) => Close();
        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);
        public bool IsDrawerOpen(int drawerGravity) => IsOpen;
        public void SetDrawerLockMode(int lockMode)
        {
            LockMode = lockMode;
            if (lockMode == LockModeLockedClosed) Close();
        }

    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler Refresh;
        public bool Refreshing { get; set; }
        /// <summary>
        /// The colours are ignored in this stub, unlike SwipeRefreshLayout, which uses them for its
        /// progress spinner.
        /// </summary>
        public void SetColorSchemeResources(params int[] colorResIds) { }

        /// <summary>The start's pull-down (stubs/Device `pull`): refreshing starts and the Refresh listeners run.</summary>
        public void PullToRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionNone = -2;

        internal ViewPager Pager { get; set; }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            => throw new Java.Lang.RuntimeException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            => throw new Java.Lang.RuntimeException("Required method destroyItem was not overridden");
        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;
        public virtual void NotifyDataSetChanged() => Pager?.DataSetChanged();
    }

    /// <summary>Pages of an adapter; the current page's view is the one shown.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _current;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        /// <summary>
        /// Values below 1 are kept as given here, unlike ViewPager, which raises them to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        private float _downX;

        /// <summary>A page fills the pager.</summary>
        protected override LayoutParams GenerateDefaultLayoutParams() => GenerateLayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

        /// <summary>The pager takes a drag from its page once it passes the touch slop sideways.</summary>
        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down) _downX = e.RawX;
            return e.ActionMasked == MotionEventActions.Move && Math.Abs(e.RawX - _downX) > TouchSlop;
        }

        /// <summary>A horizontal drag past the touch slop turns to the next page (to the left) or the previous one.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            OnInterceptTouchEvent(e);
            if (e.ActionMasked == MotionEventActions.Up && Math.Abs(e.RawX - _downX) > TouchSlop) SetCurrentItem(_current + (e.RawX < _downX ? 1 : -1), true);
            return true;
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    foreach (var p in _items) _adapter.DestroyItem(this, p.Key, p.Value);
                    _adapter.Pager = null;
                }
                _items.Clear();
                _adapter = value;
                if (_adapter != null) _adapter.Pager = this;
                _current = 0;
                Populate();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, false);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // An out-of-range item is ignored here, unlike ViewPager, which clamps it to the first
            // or last page. smoothScroll is ignored, so the page never animates.
            if (_adapter == null || item < 0 || item >= _adapter.Count || item == _current) return;
            _current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        private readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();

        internal void DataSetChanged()
        {
            foreach (var p in _items.ToList())
            {
                // Only pages that report PositionNone or now lie past the end are dropped. A page
                // whose position changed keeps its old key, unlike ViewPager, which moves it.
                var newPosition = _adapter.GetItemPosition(p.Value);
                if (newPosition == PagerAdapter.PositionNone || p.Key >= _adapter.Count)
                {
                    _adapter.DestroyItem(this, p.Key, p.Value);
                    _items.Remove(p.Key);
                }
            }
            if (_current >= _adapter.Count) _current = Math.Max(0, _adapter.Count - 1);
            Populate();
        }

        /// <summary>Makes the current page and the pages within OffscreenPageLimit of it; drops the others; shows the current one.</summary>
        internal void Populate()
        {
            if (_adapter == null) return;
            var from = Math.Max(0, _current - OffscreenPageLimit);
            var to = Math.Min(_adapter.Count - 1, _current + OffscreenPageLimit);
            foreach (var p in _items.Where(p => p.Key < from || p.Key > to).ToList())
            {
                _adapter.DestroyItem(this, p.Key, p.Value);
                _items.Remove(p.Key);
            }
            for (var i = from; i <= to; i++)
                if (!_items.ContainsKey(i)) _items[i] = _adapter.InstantiateItem(this, i);
            _items.TryGetValue(_current, out var current);
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                // Pages other than the current one are hidden with Gone in this stub, unlike
                // ViewPager, which lays them out side by side off screen.
                child.Visibility = current != null && _adapter.IsViewFromObject(child, current) ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }
    }
}

namespace AndroidX.Core.Widget
{
    public static class TextViewCompat
    {
        public static void SetTextAppearance(TextView textView, int resId) => textView.SetTextAppearance(resId);
        /// <summary>
        /// Does nothing in this stub, unlike TextViewCompat, which turns on uniform auto-sizing
        /// with the given sizes.
        /// </summary>
        public static void SetAutoSizeTextTypeUniformWithPresetSizes(TextView textView, int[] presetSizes, int unit) { }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.GetColor(id);
        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id, context.Theme);
        public static Drawable GetDrawable(Context context, int id) => context.GetDrawable(id);
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public static class PermissionChecker
    {
        public static int CheckSelfPermission(Context context, string permission) => (int)context.CheckSelfPermission(permission);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>Files are handed out by their own file: address here.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
            => activity.RequestPermissions(permissions, requestCode);

        public interface IOnRequestPermissionsResultCallback : IJavaObject
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults);
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        private readonly Context _context;
        private NotificationManagerCompat(Context context) { _context = context; }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(context);
        public bool AreNotificationsEnabled() => (_context.GetSystemService(Context.NotificationService) as Android.App.NotificationManager)?.AreNotificationsEnabled() ?? true;
    }
}

namespace AndroidX.Core.View
{
    public static class ViewCompat
    {
        public static WindowInsetsCompat GetRootWindowInsets(Android.Views.View view) => view.IsAttachedToWindow ? new WindowInsetsCompat() : null;
    }

    /// <summary>System bar insets: a 24dp status bar and a 48dp navigation bar at density 2.</summary>
    public class WindowInsetsCompat : Java.Lang.Object
    {
        /// <summary>
        /// typeMask is ignored, so every inset type gives the same values, unlike
        /// WindowInsetsCompat.
        /// </summary>
        public AndroidX.Core.Graphics.Insets GetInsets(int typeMask) => new AndroidX.Core.Graphics.Insets(0, 48, 0, 96);

        public static class Type
        {
            public static int SystemBars() => 7;
        }
    }
}

namespace AndroidX.Core.Graphics
{
    public sealed class Insets : Java.Lang.Object
    {
        public Insets(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace AndroidX.Transitions
{
    public static class TransitionManager
    {
        /// <summary>
        /// Does nothing in this stub, unlike TransitionManager, which animates the scene root's
        /// next layout changes.
        /// </summary>
        public static void BeginDelayedTransition(ViewGroup sceneRoot) { }
    }
}

namespace AndroidX.VectorDrawable.Graphics.Drawable
{
    public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
    {
        private VectorDrawableCompat(int resId) { ResourceId = resId; }

        public static VectorDrawableCompat Create(Resources res, int resId, Resources.Theme theme)
        {
            // The loaded drawable is discarded and the returned object keeps only the id, unlike
            // VectorDrawableCompat, which inflates and draws the vector.
            res.GetDrawable(resId, theme);
            return new VectorDrawableCompat(resId);
        }
    }
}
