// Stand-in for Android.Widget: widgets keep what is set on them (text, checked, progress, images) and raise their events
// (Click, TextChanged, CheckedChange, ProgressChanged, ItemClick); list views make a row per adapter item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum ToastLength { Short = 0, Long = 1 }

    public enum LayoutRules
    {
        LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7,
        AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12,
        CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15, StartOf = 16, EndOf = 17, AlignStart = 18,
        AlignEnd = 19, AlignParentStart = 20, AlignParentEnd = 21,
    }

    public class TextView : View
    {
        private string _text = string.Empty;
        private readonly List<ITextWatcher> _watchers = new List<ITextWatcher>();

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        /// <summary>Setting the text tells the text watchers and raises the text-change events.</summary>
        public virtual string Text
        {
            get => _text;
            set
            {
                var old = _text;
                var text = value ?? string.Empty;
                foreach (var w in _watchers.ToList()) w.BeforeTextChanged(new Java.Lang.String(old), 0, old.Length, text.Length);
                _text = text;
                TextFormatted = null;
                MarkLayoutDirty();
                foreach (var w in _watchers.ToList()) w.OnTextChanged(new Java.Lang.String(text), 0, old.Length, text.Length);
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, old.Length, text.Length));
                var editable = new SpannableStringBuilder(text);
                foreach (var w in _watchers.ToList()) w.AfterTextChanged(editable);
            }
        }

        private Java.Lang.ICharSequence TextFormatted { get; set; }
        public string Hint { get; set; }
        public float TextSize { get; set; } = 28f;
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        internal int CurrentTextColor { get; private set; } = Color.Black.ToArgb();
        private int MaxLines { get; set; } = int.MaxValue;
        private int MaxWidth { get; set; }
        private int LineCount => Math.Max(1, _text.Split('\n').Length);
        private bool IsSingleLine { get; set; }

        public void SetText(string text, BufferType type) => Text = text;
        public void SetText(int resid) => Text = Context.Resources.GetString(resid);
        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            Text = text?.ToString();
            TextFormatted = text;
        }
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        /// <summary>
        /// Only the list's default colour is kept, so the text never changes colour with pressed,
        /// focused or disabled state; Android keeps the whole state list.
        /// </summary>
        public void SetTextColor(ColorStateList colors) => CurrentTextColor = colors.DefaultColor;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension(unit, size, Context.Resources.DisplayMetrics);
        /// <summary>
        /// The style argument is ignored here, so only the typeface is kept; Android also applies
        /// the requested bold or italic style, faking it when the typeface lacks it.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetMaxWidth(int maxPixels) => MaxWidth = maxPixels;
        public void SetWidth(int pixels) { MinimumWidth = pixels; MaxWidth = pixels; }
        public void SetSingleLine() => SetSingleLine(true);
        /// <summary>
        /// Passing false here leaves MaxLines as it was, so a view set to single line keeps a
        /// one-line limit; Android's setSingleLine(false) lifts the line limit again.
        /// </summary>
        public void SetSingleLine(bool singleLine) { IsSingleLine = singleLine; if (singleLine) MaxLines = 1; }
        /// <summary>
        /// The body is empty, so no size, colour or typeface from the style resource reaches the
        /// view; Android applies the text appearance style's attributes.
        /// </summary>
        internal void SetTextAppearance(int resId) { }
        public void AddTextChangedListener(ITextWatcher watcher) => _watchers.Add(watcher);
        public virtual bool OnKeyPreIme([GeneratedEnum] Keycode keyCode, KeyEvent e) => false;

        internal override int DesiredWidth => (int)(_text.Split('\n').Max(l => l.Length) * TextSize * 0.55f) + PaddingLeft + PaddingRight;
        internal override int DesiredHeight => Math.Max(base.DesiredHeight, (int)(LineCount * TextSize * 1.2f) + PaddingTop + PaddingBottom);

        public override string ToString() => base.ToString() + " \"" + _text + "\"";

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public void Toggle() => Checked = !Checked;

        /// <summary>A tap toggles the button, then the click listeners run.</summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // This always reports the click as handled; Android's CompoundButton returns whatever
            // the base performClick returned, which is false when no click listener is set.
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Switch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class ImageView : View
    {
        private Drawable _drawable;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable => _drawable;
        public Matrix ImageMatrix { get; set; } = new Matrix();
        private ScaleType ScaleTypeValue { get; set; }
        private ColorFilter ColorFilter { get; set; }

        public virtual void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
        public virtual void SetImageDrawable(Drawable drawable) { _drawable = drawable; Invalidate(); }
        public virtual void SetImageResource(int resId) => SetImageDrawable(resId == 0 ? null : Context.Resources.GetDrawable(resId, null));
        public void SetScaleType(ScaleType scaleType) => ScaleTypeValue = scaleType;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);

        internal override int DesiredWidth => Math.Max(base.DesiredWidth, _drawable?.IntrinsicWidth ?? 0);
        internal override int DesiredHeight => Math.Max(base.DesiredHeight, _drawable?.IntrinsicHeight ?? 0);

        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string _name;
            private ScaleType(string name) { _name = name; }
            /// <summary>
            /// CenterCrop is the only scale type this stub offers; Android also defines the others,
            /// such as FitCenter, CenterInside and FitXy.
            /// </summary>
            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");
            public override string ToString() => _name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; }
        protected ImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual int Progress
        {
            get => _progress;
            set
            {
                SetProgress(value, false);
            }
        }

        internal void SetProgress(int value, bool fromUser)
        {
            var p = Math.Max(Min, Math.Min(Max, value));
            if (p == _progress) return;
            _progress = p;
            OnProgressChanged(p, fromUser);
        }

        internal int Max { get; set; } = 100;
        internal int Min { get; set; }
        public Drawable IndeterminateDrawable { get; set; } = new Drawable();
        public Drawable ProgressDrawable { get; set; } = new Drawable();

        internal virtual void OnProgressChanged(int progress, bool fromUser) { }
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public SeekBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        private Drawable _thumb;
        public int ThumbOffset { get; set; }
        public void SetThumb(Drawable thumb) => _thumb = thumb;

        internal override void OnProgressChanged(int progress, bool fromUser)
            => ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));

        /// <summary>The thumb follows the finger along the bar: the progress where it touches, from the user.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            var bar = new Rect();
            GetGlobalVisibleRect(bar);
            var width = bar.Width() - PaddingLeft - PaddingRight;
            // Any touch action sets the progress here, including down and up, from the raw x
            // position across the padded bar, with no thumb offset. For example, a bar 200 pixels
            // wide with no padding, Min 0 and Max 100, touched 50 pixels from its left edge, gives
            // 25.
            if (Enabled && width > 0) SetProgress(Min + (int)Math.Round((e.RawX - bar.Left - PaddingLeft) * (Max - Min) / width), true);
            return true;
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }
        internal override int? StackOrientation => (int)Orientation;
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected RelativeLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        /// <summary>The parent-alignment, centring and below/above/left-of/right-of rules.</summary>
        internal override (int Left, int Top) Place(View child, int width, int height, int ml, int mt, int mr, int mb)
        {
            if (!(child.LayoutParameters is LayoutParams p)) return base.Place(child, width, height, ml, mt, mr, mb);
            int cw = child.MeasuredWidth, ch = child.MeasuredHeight;
            var left = PaddingLeft + ml;
            var top = PaddingTop + mt;
            View Anchor(LayoutRules rule) => p.GetRule(rule) is int id && id > 0 ? Sibling(id) : null;
            if (Anchor(LayoutRules.RightOf) is View ro) left = ro.Right + ml;
            if (Anchor(LayoutRules.LeftOf) is View lo) left = lo.Left - mr - cw;
            if (Anchor(LayoutRules.Below) is View be) top = be.Bottom + mt;
            if (Anchor(LayoutRules.Above) is View ab) top = ab.Top - mb - ch;
            if (p.GetRule(LayoutRules.AlignParentRight) != 0 || p.GetRule(LayoutRules.AlignParentEnd) != 0) left = width - PaddingRight - mr - cw;
            if (p.GetRule(LayoutRules.AlignParentBottom) != 0) top = height - PaddingBottom - mb - ch;
            if (p.GetRule(LayoutRules.CenterInParent) != 0 || p.GetRule(LayoutRules.CenterHorizontal) != 0) left = (width - cw) / 2;
            if (p.GetRule(LayoutRules.CenterInParent) != 0 || p.GetRule(LayoutRules.CenterVertical) != 0) top = (height - ch) / 2;
            // Only the sibling rules RightOf, LeftOf, Below and Above and the parent rules handled
            // above move the child. AlignLeft, AlignTop, AlignRight, AlignBottom, AlignBaseline,
            // StartOf, EndOf, AlignStart and AlignEnd are ignored here, while Android's
            // RelativeLayout applies them.
            return (left, top);
        }

        private View Sibling(int id)
        {
            for (var i = 0; i < ChildCount; i++)
                if (GetChildAt(i).Id == id) return GetChildAt(i);
            return null;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            private readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { CopyRules(source); }
            public LayoutParams(MarginLayoutParams source) : base(source) { CopyRules(source); }
            public LayoutParams(LayoutParams source) : base(source) { CopyRules(source); }

            private void CopyRules(ViewGroup.LayoutParams source)
            {
                if (source is LayoutParams r) foreach (var p in r._rules) _rules[p.Key] = p.Value;
            }

            public void AddRule(LayoutRules verb) => _rules[verb] = -1;
            public void AddRule(LayoutRules verb, int subject) => _rules[verb] = subject;
            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);
            internal int GetRule(LayoutRules verb) => _rules.TryGetValue(verb, out var v) ? v : 0;
        }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }
        public AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>
        /// Every child row counts as visible here, so the first is always 0 and the last is the
        /// child count less one; Android reports only the rows actually on screen, which change
        /// with scrolling.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => ChildCount - 1;

        private MotionEvent _down;

        /// <summary>The list takes the touches its rows don't: a tap (no drag past the touch slop) is on the row under it.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down) _down = e;
            if (e.ActionMasked != MotionEventActions.Up || _down == null || Math.Abs(e.RawX - _down.RawX) + Math.Abs(e.RawY - _down.RawY) > TouchSlop) return true;
            var rect = new Rect();
            for (var i = 0; i < ChildCount; i++)
                if (GetChildAt(i).GetGlobalVisibleRect(rect) && rect.Contains((int)e.RawX, (int)e.RawY)) TapRow(GetChildAt(i));
            return true;
        }

        /// <summary>A tap on one of the rows (its own click listeners had none to take it).</summary>
        internal virtual bool TapRow(View row)
        {
            var position = 0;
            while (position < ChildCount && GetChildAt(position) != row) position++;
            // The row's index among the children is passed as its id here; Android's lists pass
            // the adapter's GetItemId for that position instead.
            return PerformItemClick(row, position, position);
        }

        internal bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public interface IListAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Database.DataSetObserver observer);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        private readonly List<Database.DataSetObserver> _observers = new List<Database.DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool HasStableIds => false;

        public void RegisterDataSetObserver(Database.DataSetObserver observer) => _observers.Add(observer);
        public void UnregisterDataSetObserver(Database.DataSetObserver observer) => _observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToList()) o.OnChanged(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => null;
    }

    /// <summary>A list that makes a row for every item of its adapter (after its header views).</summary>
    public class ListView : AdapterView
    {
        internal override int? StackOrientation => 1;

        private IListAdapter _adapter;
        private readonly List<View> _headers = new List<View>();
        private readonly Observer _observer;

        public ListView(Context context) : base(context) { _observer = new Observer(this); }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { _observer = new Observer(this); }

        public Drawable Divider { get; set; }

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                Populate();
            }
        }

        public void AddHeaderView(View v) { _headers.Add(v); Populate(); }

        private float _lastY;
        private int _scrollY;

        /// <summary>
        /// A drag down at the top pulls the list past it (OverScrollBy as a touch); on release it springs back to 0 in
        /// steps (OverScrollBy as a fling). Rows take taps as in any list.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Move && !CanScrollVertically(-1))
                OverScrollBy(0, (int)(_lastY - e.RawY), 0, _scrollY, 0, 0, 0, 0, true);
            else if (e.ActionMasked == MotionEventActions.Up)
                for (var frame = 0; frame < 100 && _scrollY < 0; frame++) OverScrollBy(0, Math.Min(-_scrollY, 20), 0, _scrollY, 0, 0, 0, 0, false);
            _lastY = e.RawY;
            return base.OnTouchEvent(e);
        }

        protected override void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY)
        {
            if (scrollY == _scrollY) return;
            OnScrollChanged(scrollX, scrollY, scrollX, _scrollY);
            _scrollY = scrollY;
        }

        /// <summary>The start's pull past the top (stubs/Device `overscroll`): a drag down by the pixels, then the release.</summary>
        public void Overscroll(int pixels)
        {
            var rect = new Rect();
            GetGlobalVisibleRect(rect);
            var time = System.Environment.TickCount64;
            DispatchTouchEvent(MotionEvent.Obtain(time, time, MotionEventActions.Down, rect.CenterX(), rect.Top, 0));
            for (var step = 1; step <= 10; step++)
                DispatchTouchEvent(MotionEvent.Obtain(time, time + step * 16, MotionEventActions.Move, rect.CenterX(), rect.Top + pixels * step / 10, 0));
            DispatchTouchEvent(MotionEvent.Obtain(time, time + 176, MotionEventActions.Up, rect.CenterX(), rect.Top + pixels, 0));
        }

        internal override bool TapRow(View row)
        {
            var index = 0;
            while (index < ChildCount && GetChildAt(index) != row) index++;
            var position = index - _headers.Count;
            return PerformItemClick(row, index, position >= 0 && _adapter != null ? _adapter.GetItemId(position) : -1);
        }

        internal void Populate()
        {
            var old = Enumerable.Range(0, ChildCount).Select(GetChildAt).Where(c => !_headers.Contains(c)).ToList();
            RemoveAllViews();
            foreach (var h in _headers) AddView(h);
            if (_adapter == null) return;
            // A row is made at once for every adapter item, and the old row at the same index is
            // passed back as the reused view. Android's ListView only creates the rows that fit on
            // screen and makes more as the list scrolls.
            for (var i = 0; i < _adapter.Count; i++)
            {
                var row = _adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (row.Parent is ViewGroup p) p.RemoveView(row);
                var position = i;
                AddView(row);
            }
        }

        private sealed class Observer : Database.DataSetObserver
        {
            private readonly ListView _list;
            public Observer(ListView list) { _list = list; }
            public override void OnChanged() => _list.Populate();
        }
    }

    public class Toast : Java.Lang.Object
    {
        private static readonly List<Toast> ShownToasts = new List<Toast>();

        public Toast(Context context) { Context = context; }

        /// <summary>Toasts shown so far, most recent last (for the start to print).</summary>
        public static IReadOnlyList<Toast> Shown { get { lock (ShownToasts) return ShownToasts.ToList(); } }

        public Context Context { get; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }
        private bool IsCancelled { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context) { Text = text, Duration = duration };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        /// <summary>
        /// The body is empty, so gravity and offsets have no effect; Android uses them to position
        /// the toast on screen.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        /// <summary>
        /// Nothing is displayed here; the toast is only added to Shown. On Android the toast
        /// appears on screen for its duration.
        /// </summary>
        public void Show() { lock (ShownToasts) ShownToasts.Add(this); }
        /// <summary>
        /// Cancelling only sets a flag here and leaves the toast in Shown; Android hides a toast
        /// that is showing, or drops one that is still queued.
        /// </summary>
        public void Cancel() => IsCancelled = true;
    }

    /// <summary>A list of groups with children: a row per group, and the child rows of the expanded groups.</summary>
    public class ExpandableListView : ListView
    {
        private IExpandableListAdapter _expandableAdapter;
        private readonly HashSet<int> _expanded = new HashSet<int>();
        private readonly Observer _groupsObserver;

        public ExpandableListView(Context context) : base(context) { _groupsObserver = new Observer(this); }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { _groupsObserver = new Observer(this); }
        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { _groupsObserver = new Observer(this); }
        protected ExpandableListView(IntPtr javaReference, JniHandleOwnership transfer) : this((Context)null) { }

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            _expandableAdapter?.UnregisterDataSetObserver(_groupsObserver);
            _expandableAdapter = adapter;
            _expandableAdapter?.RegisterDataSetObserver(_groupsObserver);
            Rebuild();
        }

        /// <summary>
        /// The body is empty, so no indicator is drawn or kept; Android draws the given drawable
        /// beside each group row to show whether it is expanded.
        /// </summary>
        public void SetGroupIndicator(Drawable groupIndicator) { }

        private void Rebuild()
        {
            RemoveAllViews();
            _groupRows.Clear();
            if (_expandableAdapter == null) return;
            for (var g = 0; g < _expandableAdapter.GroupCount; g++)
            {
                // Null is always passed as the view to reuse, so the adapter builds every row anew
                // on each rebuild; Android's ExpandableListView passes recycled rows when it has
                // them.
                AddRow(_expandableAdapter.GetGroupView(g, _expanded.Contains(g), null, this), g);
                if (!_expanded.Contains(g)) continue;
                var count = _expandableAdapter.GetChildrenCount(g);
                for (var c = 0; c < count; c++)
                    AddRow(_expandableAdapter.GetChildView(g, c, c == count - 1, null, this));
            }
        }

        private readonly Dictionary<View, int> _groupRows = new Dictionary<View, int>();

        private void AddRow(View row, int group = -1)
        {
            if (row.Parent is ViewGroup p) p.RemoveView(row);
            AddView(row);
            if (group >= 0) _groupRows[row] = group;
        }

        /// <summary>A tap on a group row expands or collapses the group.</summary>
        internal override bool TapRow(View row)
        {
            // A tap on a child row is not handled here and raises no event. A tap on a group only
            // toggles whether it is expanded, with no group-click event; Android raises GroupClick
            // and ChildClick before doing so.
            if (!_groupRows.TryGetValue(row, out var group)) return false;
            if (!_expanded.Remove(group)) _expanded.Add(group);
            Rebuild();
            return true;
        }

        private sealed class Observer : Database.DataSetObserver
        {
            private readonly ExpandableListView _list;
            public Observer(ExpandableListView list) { _list = list; }
            public override void OnChanged() => _list.Rebuild();
        }

    }

    public interface IExpandableListAdapter : IJavaObject
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
        void RegisterDataSetObserver(Database.DataSetObserver observer);
        void UnregisterDataSetObserver(Database.DataSetObserver observer);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        private readonly List<Database.DataSetObserver> _observers = new List<Database.DataSetObserver>();

        protected BaseExpandableListAdapter() { }
        protected BaseExpandableListAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);

        public void RegisterDataSetObserver(Database.DataSetObserver observer) => _observers.Add(observer);
        public void UnregisterDataSetObserver(Database.DataSetObserver observer) => _observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToList()) o.OnChanged(); }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}
