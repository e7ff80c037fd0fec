// Stand-in for Android.Views: View and ViewGroup keep what is set on them and raise their events; Window holds the
// activity's content; ViewTreeObserver runs its global-layout listeners when a screen is resumed or changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public enum MeasureSpecMode { Unspecified = 0, AtMost = -2147483648, Exactly = 1073741824 }


    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1,
        Center = 17, Start = 8388611, End = 8388613, FillVertical = 112, FillHorizontal = 7, Fill = 119,
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustUnspecified = 0,
        AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 0x2, NotFocusable = 0x8, NotTouchable = 0x10, KeepScreenOn = 0x80, LayoutNoLimits = 0x200,
        Fullscreen = 0x400, ForceNotFullscreen = 0x800, Secure = 0x2000, TranslucentStatus = 0x4000000,
        TranslucentNavigation = 0x8000000, DrawsSystemBarBackgrounds = int.MinValue,
    }


    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, PointerDown = 5, PointerUp = 6, Mask = 255,
        Pointer1Down = 5, Pointer2Down = 261, Pointer1Up = 6, Pointer2Up = 262,
    }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public enum Keycode { Unknown = 0, Back = 4, Enter = 66, Del = 67, Search = 84 }

    public interface IViewParent : IJavaObject { }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class View : Java.Lang.Object
    {
        /// <summary>How far a finger may move (pixels) and still tap; a move past it is a drag.</summary>
        internal const int TouchSlop = 16;

        private static int _nextGeneratedId = 1;
        private ViewStates _visibility = ViewStates.Visible;
        private IOnClickListener _clickListener;
        private IOnTouchListener _touchListener;
        private IOnApplyWindowInsetsListener _insetsListener;
        private int _left, _top, _right, _bottom;
        private bool _sizeSet;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static Property X { get; } = new FloatViewProperty("x", v => v.GetX(), (v, f) => v.SetX(f));
        public static Property Y { get; } = new FloatViewProperty("y", v => v.GetY(), (v, f) => v.SetY(f));
        public static Property ScaleXs { get; } = new FloatViewProperty("scaleX", v => v.ScaleX, (v, f) => v.ScaleX = f);
        public static Property ScaleYs { get; } = new FloatViewProperty("scaleY", v => v.ScaleY, (v, f) => v.ScaleY = f);

        public Context Context { get; }
        public Resources Resources => Context?.Resources;
        public virtual int Id { get; set; } = -1;
        public Java.Lang.Object Tag { get; set; }

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value) return;
                _visibility = value;
                MarkLayoutDirty();
                if (value == ViewStates.Visible) TextureView.Frame();
            }
        }

        public virtual bool Enabled { get; set; } = true;
        public virtual bool Selected { get; set; }
        public bool Clickable { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        private bool IsFocused { get; set; }
        public bool HasFocus => IsFocused;
        /// <summary>
        /// Unlike Android, where a view with no window above it is never shown, a visible view here
        /// counts as shown even when detached; only its own visibility and its parents' are
        /// checked.
        /// </summary>
        public bool IsShown
        {
            get
            {
                for (var v = this; v != null; v = v.Parent as View)
                    if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }
        internal bool IsAttachedToWindow => RootView is Window.DecorViewFrame;

        public float Alpha { get; set; } = 1f;
        public float Elevation { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }

        public float GetX() => Left + TranslationX;
        public float GetY() => Top + TranslationY;
        public void SetX(float x) => TranslationX = x - Left;
        public void SetY(float y) => TranslationY = y - Top;

        /// <summary>
        /// Reading a position or size first lays out a dirty window (see EnsureLaidOut); Android
        /// returns the values of the last layout pass and never lays out on a read.
        /// </summary>
        public int Left { get { EnsureLaidOut(); return _left; } }
        public int Top { get { EnsureLaidOut(); return _top; } }
        public int Right { get { EnsureLaidOut(); return _right; } }
        public int Bottom { get { EnsureLaidOut(); return _bottom; } }
        public int Width { get { EnsureLaidOut(); return _right - _left; } }
        public int Height { get { EnsureLaidOut(); return _bottom - _top; } }
        public int MeasuredWidth { get { EnsureLaidOut(); return _measuredWidth; } }
        public int MeasuredHeight { get { EnsureLaidOut(); return _measuredHeight; } }
        internal int _measuredWidth, _measuredHeight;

        /// <summary>A change that can move or resize views: the window lays its tree out again before sizes are next read.</summary>
        internal void MarkLayoutDirty()
        {
            if (RootView is Window.DecorViewFrame decor) decor.Dirty = true;
            TextureView.Relayout();
        }

        private void EnsureLaidOut()
        {
            var v = this;
            while (v.Parent is View p) v = p;
            if (v is Window.DecorViewFrame decor && decor.Dirty && !decor.InLayout) decor.LayOut();
        }
        internal int MinimumWidth { get; set; }
        internal int MinimumHeight { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom;
        }

        private ViewGroup.LayoutParams _layoutParameters;

        public virtual ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParameters;
            set { _layoutParameters = value; MarkLayoutDirty(); }
        }
        public IViewParent Parent { get; internal set; }
        public View RootView
        {
            get
            {
                var v = this;
                while (v.Parent is View p) v = p;
                return v;
            }
        }

        public virtual Drawable Background { get; set; }
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Context.Resources.GetDrawable(resid, null);
        public void SetBackgroundDrawable(Drawable background) => Background = background;

        public Android.Views.Animations.Animation Animation { get; private set; }
        private ViewTreeObserver _observer;

        /// <summary>The observer of the view's tree (the window's once the view is in one; listeners added before move to it).</summary>
        public ViewTreeObserver ViewTreeObserver => RootView.Observer;

        internal ViewTreeObserver Observer => _observer ??= new ViewTreeObserver();

        internal void MoveObserverTo(View newRoot)
        {
            if (_observer == null || newRoot == this) return;
            newRoot.Observer.Merge(_observer);
            _observer = null;
        }
        /// <summary>
        /// Each read makes a new IBinder here, so two reads do not give the same object, while
        /// Android returns one token for every view of a window.
        /// </summary>
        public IBinder WindowToken => IsAttachedToWindow ? new IBinder() : null;
        public event EventHandler ViewAttachedToWindow;
        public event EventHandler ViewDetachedFromWindow;
        /// <summary>Tells this view and the views under it that they were attached to or detached from a window.</summary>
        internal virtual void DispatchWindowAttach(bool attached) => (attached ? ViewAttachedToWindow : ViewDetachedFromWindow)?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Each view owns a Handler from construction; Android's Handler property gives null until
        /// the view is attached, and then the window's handler.
        /// </summary>
        public Handler Handler { get; } = new Handler();

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        public void SetOnClickListener(IOnClickListener l) { _clickListener = l; Clickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) => _touchListener = l;
        public void SetOnApplyWindowInsetsListener(IOnApplyWindowInsetsListener listener) => _insetsListener = listener;
        internal bool HasOnClickListeners => Click != null || _clickListener != null;

        /// <summary>Calls the click listeners (as a tap on the view does).</summary>
        public virtual bool PerformClick()
        {
            Android.OS.Handler.Enter();
            try
            {
                var handled = false;
                if (_clickListener != null) { _clickListener.OnClick(this); handled = true; }
                if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
                // Android's PerformClick never reaches an adapter's item-click handling; here a
                // row with no click listeners of its own is handed to its AdapterView's TapRow.
                if (!handled && Parent is Widget.AdapterView list) handled = list.TapRow(this);
                return handled;
            }
            finally { Android.OS.Handler.Exit(); }
        }

        /// <summary>Hands a touch to the touch listeners, then to OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            Android.OS.Handler.Enter();
            try { return DispatchToSelf(e); }
            finally { Android.OS.Handler.Exit(); }
        }

        internal bool DispatchToSelf(MotionEvent e)
        {
            if (_touchListener != null && Enabled && _touchListener.OnTouch(this, e)) return true;
            if (Touch != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>
        /// The start's finger on the view (stubs/Device): the gesture goes to the view, or while it takes no down, to its
        /// nearest parent that does (that parent's own handling, as when none of its children under the finger took it).
        /// </summary>
        public static void PlayGesture(View view, params MotionEvent[] gesture)
        {
            Android.OS.Handler.Enter();
            try
            {
                var target = view;
                var taken = view.DispatchTouchEvent(gesture[0]);
                while (!taken && (target = target.Parent as View) != null) taken = target.DispatchToSelf(gesture[0]);
                foreach (var e in gesture.Skip(1))
                    if (target == view) view.DispatchTouchEvent(e);
                    else target?.DispatchToSelf(e);
            }
            finally { Android.OS.Handler.Exit(); }
        }

        /// <summary>A clickable view takes the touch (a disabled one without acting); its up is a click.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            var clickable = Clickable || HasOnClickListeners;
            // Any up on an enabled clickable view clicks here, wherever the finger went since the
            // down; Android clicks only while the view is still pressed and the up falls within
            // it.
            if (e.Action == MotionEventActions.Up && Enabled && clickable) PerformClick();
            return clickable;
        }

        /// <summary>
        /// Focus is taken with no check that the view is focusable, enabled or shown, and a view
        /// that held focus before keeps it, unlike Android, where a window has one focused view.
        /// </summary>
        public bool RequestFocus()
        {
            if (IsFocused) return true;
            IsFocused = true;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, true));
            return true;
        }

        public virtual void ClearFocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, false));
        }

        public virtual bool CanScrollVertically(int direction) => false;
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        /// <summary>Scrolls by the delta, kept within the range and the overscroll allowed past each end; true when it was clamped.</summary>
        protected virtual bool OverScrollBy(int deltaX, int deltaY, int scrollX, int scrollY, int scrollRangeX, int scrollRangeY, int maxOverScrollX, int maxOverScrollY, bool isTouchEvent)
        {
            // Only the vertical axis is clamped here: scrollX passes on unchanged and is never
            // reported clamped, and the over-scroll mode is ignored, while Android clamps both
            // axes. Example: scrollY 90, deltaY 30, range 100, overscroll 0 gives min(120, 100) =
            // 100, so OnOverScrolled gets 100 with clampedY true.
            var newY = Math.Max(-maxOverScrollY, Math.Min(scrollY + deltaY, scrollRangeY + maxOverScrollY));
            OnOverScrolled(scrollX, newY, false, newY != scrollY + deltaY);
            return newY != scrollY + deltaY;
        }

        protected virtual void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY) { }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
        protected internal virtual View FindViewTraversal(int id) => id == Id && id != -1 ? this : null;

        /// <summary>
        /// Android's GenerateViewId counts up from 1 and stays below 0x01000000; here the counter
        /// is incremented before use and ORed with 0x0A000000, so the first call returns
        /// 0x0A000002.
        /// </summary>
        public static int GenerateViewId() => Interlocked.Increment(ref _nextGeneratedId) | 0x0A000000;

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public bool Post(Action action) => Handler.Post(action);
        public bool PostDelayed(Action action, long delayMillis) => Handler.PostDelayed(action, delayMillis);

        public virtual void Invalidate() { }
        public void BringToFront() => (Parent as ViewGroup)?.BringChildToFront(this);
        public void SetLayerType(LayerType layerType, Paint paint) => LayerType = layerType;
        public LayerType LayerType { get; private set; }

        /// <summary>
        /// Only OnDraw runs; Android's Draw also paints the background and, for a group, draws the
        /// children.
        /// </summary>
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);
        protected virtual void OnDraw(Canvas canvas) { }

        /// <summary>
        /// Android's Measure skips OnMeasure when the specs are unchanged and throws if OnMeasure
        /// sets no measured size; here OnMeasure always runs and nothing is checked.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(GetDefaultSize(Math.Max(MinimumWidth, DesiredWidth), widthMeasureSpec),
                GetDefaultSize(Math.Max(MinimumHeight, DesiredHeight), heightMeasureSpec));

        /// <summary>The size the view's content asks for (text, children), for measuring.</summary>
        internal virtual int DesiredWidth => PaddingLeft + PaddingRight;
        internal virtual int DesiredHeight => PaddingTop + PaddingBottom;

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            _measuredWidth = measuredWidth;
            _measuredHeight = measuredHeight;
        }

        internal static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            var specSize = MeasureSpec.GetSize(measureSpec);
            // Android's GetDefaultSize gives the spec size for AtMost as well as Exactly; here
            // AtMost takes the smaller of the two, so wrap_content shrinks to its content.
            // Example: size 120 under AtMost 400 gives 120 here and 400 on Android.
            return mode == MeasureSpecMode.Exactly ? specSize : mode == MeasureSpecMode.AtMost ? Math.Min(size, specSize) : size;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != _left || t != _top || r != _right || b != _bottom;
            int ow = Width, oh = Height;
            _left = l; _top = t; _right = r; _bottom = b;
            _sizeSet = true;
            if (changed && (ow != Width || oh != Height)) OnSizeChanged(Width, Height, ow, oh);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        public bool GetGlobalVisibleRect(Rect r)
        {
            var (x, y) = LocationOnScreen();
            // The rectangle is the view's full box at the summed X and Y of it and its parents,
            // not clipped by the parents and ignoring their scroll, while Android's is clipped to
            // what the ancestors show.
            r.Set(x, y, x + Width, y + Height);
            return IsShown && Width > 0 && Height > 0;
        }

        public bool GetGlobalVisibleRect(Rect r, Point globalOffset)
        {
            var shown = GetGlobalVisibleRect(r);
            globalOffset?.Set(r.Left, r.Top);
            return shown;
        }

        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var m = Context.Resources.DisplayMetrics;
            // The whole display is reported; Android leaves out the area under the status bar and
            // the soft keyboard.
            outRect.Set(0, 0, m.WidthPixels, m.HeightPixels);
        }

        private (int, int) LocationOnScreen()
        {
            float x = 0, y = 0;
            for (var v = this; v != null; v = v.Parent as View) { x += v.GetX(); y += v.GetY(); }
            return ((int)x, (int)y);
        }

        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation?.RunOn(this);
        }

        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

        public override string ToString()
        {
            var name = Id != -1 && Context != null && ResourceTable.TryName(Id, out _, out var n) ? n : Id.ToString();
            return GetType().Name + "#" + name;
        }

        public interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public interface IOnApplyWindowInsetsListener : IJavaObject { WindowInsets OnApplyWindowInsets(View v, WindowInsets insets); }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
            public bool Handled { get; set; }
            public bool HasFocus { get; }
        }

        /// <summary>Raised by scrolling, which views here don't do.</summary>
        public class ScrollChangeEventArgs : EventArgs { }

        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, [GeneratedEnum] MeasureSpecMode mode) => (size & 0x3FFFFFFF) | (int)mode;
            internal static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            internal static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
        }

        private sealed class FloatViewProperty : Property
        {
            private readonly Func<View, float> _get;
            private readonly Action<View, float> _set;
            public FloatViewProperty(string name, Func<View, float> get, Action<View, float> set) : base(null, name) { _get = get; _set = set; }
            public override Java.Lang.Object Get(Java.Lang.Object @object) => _get((View)@object);
            public override void Set(Java.Lang.Object @object, Java.Lang.Object value) => _set((View)@object, Convert.ToSingle(value.ToNet()));
        }
    }

    public sealed class IBinder : Java.Lang.Object { }

    /// <summary>
    /// Unlike Android, where ViewGroup is abstract and measuring and placing children is left to
    /// subclasses, this class measures and places them itself, as a stack or laid over each other.
    /// </summary>
    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => _children.Count;
        private bool ClipChildren { get; set; } = true;
        private bool ClipToPadding { get; set; } = true;
        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public void AddView(View child, int width, int height) => AddView(child, -1, GenerateLayoutParams(width, height));
        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = Convert(@params);
            child.Parent = this;
            // An index past the end appends here; Android's AddView throws
            // IndexOutOfBoundsException for it and appends only for a negative index.
            if (index < 0 || index > _children.Count) _children.Add(child);
            else _children.Insert(index, child);
            child.MoveObserverTo(RootView);
            if (child.IsAttachedToWindow) child.DispatchWindowAttach(true);
            MarkLayoutDirty();
            TextureView.Frame();
        }

        public virtual void RemoveView(View view)
        {
            if (!_children.Remove(view)) return;
            if (IsAttachedToWindow) view.DispatchWindowAttach(false);
            view.Parent = null;
            MarkLayoutDirty();
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in _children.ToList()) RemoveView(c);
        }

        internal override void DispatchWindowAttach(bool attached)
        {
            base.DispatchWindowAttach(attached);
            foreach (var c in _children.ToList()) c.DispatchWindowAttach(attached);
        }

        internal void BringChildToFront(View child)
        {
            // Only the child order changes, which decides the touch order and the stack order;
            // Android's BringChildToFront also requests a new layout and a redraw.
            if (_children.Remove(child)) _children.Add(child);
        }

        private View _touchTarget;

        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;

        /// <summary>
        /// A touch goes to the child under it that takes the down (the last drawn first), unless the group intercepts it
        /// (the child then gets a cancel and the group the rest); with no such child, to the group itself.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            Android.OS.Handler.Enter();
            try
            {
                if (e.ActionMasked == MotionEventActions.Down)
                {
                    _touchTarget = null;
                    var rect = new Rect();
                    var intercepted = OnInterceptTouchEvent(e);
                    for (var i = ChildCount - 1; i >= 0 && _touchTarget == null && !intercepted; i--)
                        if (GetChildAt(i).Visibility == ViewStates.Visible && GetChildAt(i).GetGlobalVisibleRect(rect) && rect.Contains((int)e.RawX, (int)e.RawY)
                            && GetChildAt(i).DispatchTouchEvent(e)) _touchTarget = GetChildAt(i);
                }
                else if (_touchTarget != null && OnInterceptTouchEvent(e))
                {
                    _touchTarget.DispatchTouchEvent(MotionEvent.Obtain(e.EventTime, MotionEventActions.Cancel, new[] { e.RawX }, new[] { e.RawY }));
                    _touchTarget = null;
                    return true;
                }
                if (_touchTarget == null) return DispatchToSelf(e);
                // The event reaches the child unchanged, so its GetX and GetY read the raw screen
                // point; Android offsets the event into each child's own coordinates.
                var handled = _touchTarget.DispatchTouchEvent(e);
                if (e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel) _touchTarget = null;
                return handled;
            }
            finally { Android.OS.Handler.Exit(); }
        }

        protected internal override View FindViewTraversal(int id)
        {
            if (id == Id && id != -1) return this;
            foreach (var c in _children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }

        /// <summary>Children stacked in a row (0) or column (1), or laid over each other (null).</summary>
        internal virtual int? StackOrientation => null;

        private IEnumerable<View> Shown => _children.Where(c => c.Visibility != ViewStates.Gone);

        private static (int L, int T, int R, int B) Margins(View c)
            => c.LayoutParameters is MarginLayoutParams m ? (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin) : (0, 0, 0, 0);

        private static int ChildSpec(int size, int available)
            => size >= 0 ? MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly)
                : MeasureSpec.MakeMeasureSpec(Math.Max(0, available), size == LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);

        /// <summary>Measures the children (match_parent fills, wrap_content asks its content; a stack shares the space in order).</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var availW = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            var availH = MeasureSpec.GetSize(heightMeasureSpec) - PaddingTop - PaddingBottom;
            int usedW = 0, usedH = 0, maxW = 0, maxH = 0;
            foreach (var c in Shown)
            {
                var (ml, mt, mr, mb) = Margins(c);
                var lp = c.LayoutParameters ?? GenerateDefaultLayoutParams();
                var w = StackOrientation == 0 ? availW - usedW : availW;
                var h = StackOrientation == 1 ? availH - usedH : availH;
                c.Measure(ChildSpec(lp.Width, w - ml - mr), ChildSpec(lp.Height, h - mt - mb));
                var cw = c._measuredWidth + ml + mr;
                var ch = c._measuredHeight + mt + mb;
                usedW += cw; usedH += ch;
                maxW = Math.Max(maxW, cw); maxH = Math.Max(maxH, ch);
            }
            var desiredW = (StackOrientation == 0 ? usedW : maxW) + PaddingLeft + PaddingRight;
            var desiredH = (StackOrientation == 1 ? usedH : maxH) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(GetDefaultSize(Math.Max(MinimumWidth, Math.Max(desiredW, DesiredWidthOwn)), widthMeasureSpec),
                GetDefaultSize(Math.Max(MinimumHeight, Math.Max(desiredH, DesiredHeightOwn)), heightMeasureSpec));
        }

        internal virtual int DesiredWidthOwn => PaddingLeft + PaddingRight;
        internal virtual int DesiredHeightOwn => PaddingTop + PaddingBottom;

        /// <summary>Places the children: one after another in a stack, else at the top left (or where gravity/rules put them).</summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int width = r - l, height = b - t;
            int x = PaddingLeft, y = PaddingTop;
            foreach (var c in Shown)
            {
                var (ml, mt, mr, mb) = Margins(c);
                int cw = c._measuredWidth, ch = c._measuredHeight;
                int left, top;
                if (StackOrientation == 0) { left = x + ml; top = PaddingTop + mt; x = left + cw + mr; }
                else if (StackOrientation == 1) { left = PaddingLeft + ml; top = y + mt; y = top + ch + mb; }
                else (left, top) = Place(c, width, height, ml, mt, mr, mb);
                c.Layout(left, top, left + cw, top + ch);
            }
        }

        internal virtual (int Left, int Top) Place(View child, int width, int height, int ml, int mt, int mr, int mb)
        {
            var gravity = child.LayoutParameters is Widget.FrameLayout.LayoutParams f ? f.Gravity : GravityFlags.NoGravity;
            int cw = child._measuredWidth, ch = child._measuredHeight;
            // Centering halves the whole width and ignores padding and margins, where Android's
            // FrameLayout centers within the padding and shifts by the margins. Example: width
            // 300, left padding 40, no right padding, child 100 gives left 100 here and 120 on
            // Android.
            var left = (gravity & GravityFlags.Right) == GravityFlags.Right && (gravity & GravityFlags.Left) != GravityFlags.Left ? width - PaddingRight - mr - cw
                : (gravity & GravityFlags.CenterHorizontal) != 0 && (gravity & GravityFlags.Left) != GravityFlags.Left ? (width - cw) / 2 : PaddingLeft + ml;
            var top = (gravity & GravityFlags.Bottom) == GravityFlags.Bottom ? height - PaddingBottom - mb - ch
                : (gravity & GravityFlags.CenterVertical) != 0 ? (height - ch) / 2 : PaddingTop + mt;
            return (left, top);
        }

        /// <summary>The layout params this group gives a child of the given size (a subclass's own LayoutParams type).</summary>
        internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);
        protected virtual LayoutParams GenerateDefaultLayoutParams() => GenerateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal LayoutParams Convert(LayoutParams p)
        {
            if (p == null) return GenerateDefaultLayoutParams();
            var wanted = GenerateLayoutParams(p.Width, p.Height);
            return wanted.GetType().IsInstanceOfType(p) ? p : wanted.CopyFrom(p);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }

            public int Width { get; set; }
            public int Height { get; set; }

            internal virtual LayoutParams CopyFrom(LayoutParams source)
            {
                Width = source.Width; Height = source.Height;
                return this;
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { CopyFrom(source); }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }

            internal override LayoutParams CopyFrom(LayoutParams source)
            {
                base.CopyFrom(source);
                if (source is MarginLayoutParams m && !ReferenceEquals(m, this))
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
                return this;
            }
        }
    }


    /// <summary>Global-layout listeners of a view tree; they run when a screen is resumed or a fragment transaction is committed.</summary>
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();
        private readonly List<EventHandler> _handlers = new List<EventHandler>();

        public bool IsAlive => true;

        public event EventHandler GlobalLayout
        {
            add { lock (_listeners) _handlers.Add(value); }
            remove { lock (_listeners) _handlers.Remove(value); }
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) { lock (_listeners) _listeners.Add(listener); }
        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) { lock (_listeners) _listeners.Remove(victim); }

        internal void Merge(ViewTreeObserver other)
        {
            lock (_listeners)
            {
                _listeners.AddRange(other._listeners);
                _handlers.AddRange(other._handlers);
            }
        }

        internal void DispatchOnGlobalLayout()
        {
            IOnGlobalLayoutListener[] listeners;
            EventHandler[] handlers;
            lock (_listeners)
            {
                listeners = _listeners.ToArray();
                handlers = _handlers.ToArray();
            }
            foreach (var l in listeners) l.OnGlobalLayout();
            foreach (var h in handlers) h(this, EventArgs.Empty);
        }

        public interface IOnGlobalLayoutListener : IJavaObject { void OnGlobalLayout(); }
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null) { }
        protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    /// <summary>The window of an activity or dialog: a decor frame holding the content (android:id/content).</summary>
    public class Window : Java.Lang.Object
    {
        private DecorViewFrame _decor;

        public Window(Context context) { Context = context; }

        public Context Context { get; }
        public View DecorView => Decor;
        internal ViewGroup ContentParent => (ViewGroup)Decor.GetChildAt(0);
        private DecorViewFrame Decor
        {
            get
            {
                if (_decor != null) return _decor;
                _decor = new DecorViewFrame(Context, this);
                _decor.AddView(new Widget.FrameLayout(Context) { Id = Android.Resource.Id.Content },
                    new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                return _decor;
            }
        }

        internal WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
                internal SoftInput SoftInputMode { get; private set; }
        internal Color StatusBarColor { get; private set; }
        internal Drawable BackgroundDrawable { get; private set; }
        internal GravityFlags Gravity { get; private set; }

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void SetStatusBarColor(Color color) => StatusBarColor = color;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; Decor.Dirty = true; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
        public void SetBackgroundDrawableResource(int resId) => BackgroundDrawable = new Drawable { ResourceId = resId };
        public void SetWindowAnimations(int resId) { }
        public View FindViewById(int id) => Decor.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)Decor.FindViewById(id);

        internal sealed class DecorViewFrame : Widget.FrameLayout
        {
            private readonly Window _window;
            public DecorViewFrame(Context context, Window window) : base(context) { _window = window; Dirty = true; }
            public bool Dirty;
            public bool InLayout;

            /// <summary>Measures and places the window's views on the screen (or at the window's set size).</summary>
            public void LayOut()
            {
                InLayout = true;
                try
                {
                    Dirty = false;
                    var m = Context.Resources.DisplayMetrics;
                    // A width or height of 0 or below, WrapContent included, takes the display's
                    // size, where Android sizes a WrapContent window to its content.
                    var w = _window.Attributes.Width > 0 ? _window.Attributes.Width : m.WidthPixels;
                    var h = _window.Attributes.Height > 0 ? _window.Attributes.Height : m.HeightPixels;
                    Measure(MeasureSpec.MakeMeasureSpec(w, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(h, MeasureSpecMode.Exactly));
                    Layout(0, 0, w, h);
                }
                finally { InLayout = false; }
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        internal WindowManagerFlags Flags { get; set; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetSize(Point outSize)
        {
            var m = new DisplayMetrics();
            outSize.Set(m.WidthPixels, m.HeightPixels);
        }

        /// <summary>
        /// Android's real size also counts the system bars; here it is the same as GetSize.
        /// </summary>
        public void GetRealSize(Point outSize) => GetSize(outSize);
    }


    public class WindowInsets : Java.Lang.Object
    {
        public WindowInsets(int top, int bottom) { SystemWindowInsetTop = top; SystemWindowInsetBottom = bottom; }
        public int SystemWindowInsetTop { get; }
        public int SystemWindowInsetBottom { get; }
    }

    /// <summary>A touch at a point (the start builds these for taps).</summary>
    public class MotionEvent : Java.Lang.Object
    {
        private readonly float[] _xs, _ys;

        private MotionEvent(MotionEventActions action, float[] xs, float[] ys, long time)
        {
            Action = action; _xs = xs; _ys = ys; EventTime = time;
        }

        /// <summary>
        /// downTime and metaState are not kept.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
            => new MotionEvent(action, new[] { x }, new[] { y }, eventTime);

        /// <summary>A touch of several fingers at once (the start's pinch), one x and y per finger.</summary>
        public static MotionEvent Obtain(long eventTime, MotionEventActions action, float[] xs, float[] ys)
            => new MotionEvent(action, xs, ys, eventTime);

        public MotionEventActions Action { get; }
        public long EventTime { get; }
        public MotionEventActions ActionMasked => (MotionEventActions)((int)Action & 0xff);
        public int PointerCount => _xs.Length;
        public int HistorySize => 0;
        public float RawX => _xs[0];
        public float RawY => _ys[0];
        public float GetX() => _xs[0];
        public float GetY() => _ys[0];
        public float GetX(int pointerIndex) => _xs[pointerIndex];
        public float GetY(int pointerIndex) => _ys[pointerIndex];
        public float GetHistoricalX(int pos) => _xs[0];
        public float GetHistoricalY(int pos) => _ys[0];
        public float GetHistoricalX(int pointerIndex, int pos) => _xs[pointerIndex];
        public float GetHistoricalY(int pointerIndex, int pos) => _ys[pointerIndex];
        public void Recycle() { }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        /// <summary>
        /// Android starts a ViewPropertyAnimator by itself on the next frame even without Start;
        /// here the values reach the view only when Start runs, and Cancel drops them.
        /// </summary>
        private readonly List<Action> _changes = new List<Action>();

        internal ViewPropertyAnimator(View view) { _view = view; }

        public ViewPropertyAnimator TranslationX(float value) { _changes.Add(() => _view.TranslationX = value); return this; }
        public ViewPropertyAnimator TranslationY(float value) { _changes.Add(() => _view.TranslationY = value); return this; }
        public ViewPropertyAnimator X(float value) { _changes.Add(() => _view.SetX(value)); return this; }
        public ViewPropertyAnimator Y(float value) { _changes.Add(() => _view.SetY(value)); return this; }
        public ViewPropertyAnimator Alpha(float value) { _changes.Add(() => _view.Alpha = value); return this; }
        public ViewPropertyAnimator ScaleX(float value) { _changes.Add(() => _view.ScaleX = value); return this; }
        public ViewPropertyAnimator ScaleY(float value) { _changes.Add(() => _view.ScaleY = value); return this; }
        public ViewPropertyAnimator Rotation(float value) { _changes.Add(() => _view.Rotation = value); return this; }
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetInterpolator(ITimeInterpolator interpolator) => this;

        /// <summary>Animations end at once: the view takes the final values.</summary>
        public void Start()
        {
            foreach (var c in _changes) c();
            _changes.Clear();
        }

        public void Cancel() => _changes.Clear();
    }

    public interface ITimeInterpolator : IJavaObject { }

    /// <summary>Calls the frame callback once per posted frame, at once (like Handler.Post).</summary>
    public sealed class Choreographer : Java.Lang.Object
    {
        private Choreographer() { }
        public static Choreographer Instance { get; } = new Choreographer();

        public void PostFrameCallback(IFrameCallback callback) => callback.DoFrame(DateTime.UtcNow.Ticks * 100);

        public interface IFrameCallback : IJavaObject { void DoFrame(long frameTimeNanos); }
    }

    /// <summary>
    /// Recognises taps, double taps and drags as Android does: a touch that stays within the touch slop is a tap, confirmed
    /// once no second tap follows within the double-tap timeout; a second tap within it is a double tap; a move past the
    /// slop is a scroll and no tap.
    /// </summary>
    public class GestureDetector : Java.Lang.Object
    {
        private const int DoubleTapTimeout = 300;
        private readonly IOnGestureListener _listener;
        private readonly IOnDoubleTapListener _doubleTapListener;
        private MotionEvent _down, _last, _previousUp;
        private bool _inTapRegion, _doubleTapping, _stillDown, _deferConfirm, _confirmPending;
        private int _downs;

        public GestureDetector(Context context, IOnGestureListener listener) : this(listener) { }
        public GestureDetector(IOnGestureListener listener) { _listener = listener; _doubleTapListener = listener as IOnDoubleTapListener; }

        /// <summary>
        /// OnShowPress, OnLongPress and OnFling are never called by this detector, while Android's
        /// raises them for a held press and a fast release.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            var handled = false;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    var hadTap = _confirmPending;
                    _confirmPending = false;
                    var down = ++_downs;
                    // A second down counts as a double tap on time alone; Android also needs it
                    // near the first tap (within the double-tap slop) and at least a minimal time
                    // after the first up.
                    if (_doubleTapListener != null && hadTap && _down != null && _previousUp != null && e.EventTime - _previousUp.EventTime <= DoubleTapTimeout)
                    {
                        _doubleTapping = true;
                        handled |= _doubleTapListener.OnDoubleTap(_down);
                        handled |= _doubleTapListener.OnDoubleTapEvent(e);
                    }
                    else if (_doubleTapListener != null)
                    {
                        _confirmPending = true;
                        new Android.OS.Handler().PostDelayed(() => Confirm(down), DoubleTapTimeout);
                    }
                    _down = _last = e;
                    _inTapRegion = _stillDown = true;
                    _deferConfirm = false;
                    return handled | _listener.OnDown(e);
                case MotionEventActions.Move when _down != null:
                    if (_doubleTapping) return _doubleTapListener.OnDoubleTapEvent(e);
                    float dx = e.GetX() - _down.GetX(), dy = e.GetY() - _down.GetY();
                    if (_inTapRegion && dx * dx + dy * dy > View.TouchSlop * View.TouchSlop) { _inTapRegion = false; _confirmPending = false; }
                    if (!_inTapRegion) handled = _listener.OnScroll(_down, e, _last.GetX() - e.GetX(), _last.GetY() - e.GetY());
                    _last = e;
                    return handled;
                case MotionEventActions.Up when _down != null:
                    _stillDown = false;
                    if (_doubleTapping) handled = _doubleTapListener.OnDoubleTapEvent(e);
                    else if (_inTapRegion)
                    {
                        handled = _listener.OnSingleTapUp(e);
                        if (_deferConfirm) handled |= _doubleTapListener.OnSingleTapConfirmed(e);
                    }
                    _doubleTapping = _deferConfirm = false;
                    _previousUp = e;
                    return handled;
            }
            return false;
        }

        /// <summary>The double-tap timeout has passed without a second tap: the tap is confirmed (at its up if still down).</summary>
        private void Confirm(int down)
        {
            if (down != _downs || !_confirmPending) return;
            _confirmPending = false;
            if (_stillDown) _deferConfirm = true;
            else _doubleTapListener.OnSingleTapConfirmed(_down);
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnDoubleTap(MotionEvent e);
            bool OnDoubleTapEvent(MotionEvent e);
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnDoubleTapEvent(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    /// <summary>Two-finger scaling: the span between the first two pointers, relative to the previous event's.</summary>
    public class ScaleGestureDetector : Java.Lang.Object
    {
        private readonly IOnScaleGestureListener _listener;
        private float _previousSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener) { _listener = listener; }

        public float ScaleFactor { get; private set; } = 1f;
        private bool IsInProgress { get; set; }

        public bool OnTouchEvent(MotionEvent e)
        {
            var ending = e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel
                || e.ActionMasked == MotionEventActions.PointerUp || e.PointerCount < 2;
            if (ending)
            {
                if (IsInProgress) { IsInProgress = false; _listener.OnScaleEnd(this); }
                return true;
            }
            float dx = e.GetX(1) - e.GetX(0), dy = e.GetY(1) - e.GetY(0);
            var span = (float)Math.Sqrt(dx * dx + dy * dy);
            // OnScaleBegin comes with the first event that has two pointers, whatever their span;
            // Android averages the span over all pointers around their focus and waits for a
            // minimum span before starting.
            if (!IsInProgress)
            {
                _previousSpan = span;
                ScaleFactor = 1f;
                IsInProgress = _listener.OnScaleBegin(this);
                return true;
            }
            ScaleFactor = _previousSpan > 0 ? span / _previousSpan : 1f;
            if (_listener.OnScale(this)) _previousSpan = span;
            return true;
        }

        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }

    /// <summary>
    /// A view showing a SurfaceTexture; the texture is made at once and the listener told it is available once the current
    /// work returns, and told of each later change of the view's size after the layout that made it.
    /// </summary>
    public class TextureView : View
    {
        private ISurfaceTextureListener _listener;
        private (int Width, int Height) _surfaceSize;

        public TextureView(Context context) : base(context) { }
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextureView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public SurfaceTexture SurfaceTexture { get; private set; }
        /// <summary>
        /// A new blank bitmap, at least 1 by 1 pixels, is made on each read; Android's returns a
        /// copy of what the texture shows.
        /// </summary>
        public Bitmap Bitmap => Bitmap.CreateBitmap(Math.Max(1, Width), Math.Max(1, Height), Bitmap.Config.Argb8888);
        public void SetOpaque(bool opaque) { }

        public ISurfaceTextureListener SurfaceTextureListener
        {
            get => _listener;
            set
            {
                _listener = value;
                if (value == null || SurfaceTexture != null) return;
                lock (Waiting) Waiting.Add(this);
                Frame();
            }
        }

        private static readonly List<TextureView> Waiting = new List<TextureView>();
        private static readonly List<TextureView> Surfaced = new List<TextureView>();
        private static bool _relayoutPending;

        private (int Width, int Height) Size => (Math.Max(1, Width), Math.Max(1, Height));

        /// <summary>
        /// As on a device, a view's surface comes with the first frame that draws it: after the current work (a
        /// transaction, a resume), once the view is shown in a window.
        /// </summary>
        internal static void Frame()
        {
            lock (Waiting) if (Waiting.Count == 0) return;
            if (!Android.OS.Handler.AfterCurrentWork(Draw)) Draw();
        }

        /// <summary>A change of the layout: while a surface is shown, the next frame (after the current work) lays the window out.</summary>
        internal static void Relayout()
        {
            lock (Waiting)
            {
                if (Surfaced.Count == 0 || _relayoutPending) return;
                _relayoutPending = Android.OS.Handler.AfterCurrentWork(Draw);
            }
        }

        private static void Draw()
        {
            List<TextureView> drawn, surfaced;
            lock (Waiting)
            {
                _relayoutPending = false;
                drawn = Waiting.Where(v => v.IsShown && v.IsAttachedToWindow).ToList();
                Waiting.RemoveAll(drawn.Contains);
                // A detached view leaves the list without OnSurfaceTextureDestroyed, which Android
                // calls when the view leaves its window; OnSurfaceTextureUpdated is never called
                // either.
                Surfaced.RemoveAll(v => !v.IsAttachedToWindow);
                surfaced = Surfaced.ToList();
                Surfaced.AddRange(drawn);
            }
            foreach (var view in surfaced.Where(v => v.IsShown && v.Size != v._surfaceSize))
            {
                var (width, height) = view._surfaceSize = view.Size;
                view._listener?.OnSurfaceTextureSizeChanged(view.SurfaceTexture, width, height);
            }
            foreach (var view in drawn)
            {
                var (width, height) = view._surfaceSize = view.Size;
                view._listener?.OnSurfaceTextureAvailable(view.SurfaceTexture = new SurfaceTexture(0), width, height);
            }
        }

        public interface ISurfaceTextureListener : IJavaObject
        {
            void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height);
            bool OnSurfaceTextureDestroyed(SurfaceTexture surface);
            void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height);
            void OnSurfaceTextureUpdated(SurfaceTexture surface);
        }
    }
}
