/*
 * Stores a dot count and an active index, redraws whenever either changes, and paints one shared
 * drawable once per dot in OnDraw.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace LanlaZa.Mobile.Droid.Shared.Custom
{
    /// <summary>
    /// A row of dots, one per page, the active one drawn opaque and the rest faded.
    /// </summary>
    public class PageIndicator : View
    {
        private int _activeDot;
        private int _dotCount;

        public PageIndicator(Context context) : base(context)
        {
        }

        public PageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PageIndicator(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public PageIndicator(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public int ActiveDot
        {
            get => _activeDot;
            set
            {
                _activeDot = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Write-only; Update sets it together with ActiveDot and triggers a single redraw.
        /// </summary>
        public int DotCount
        {
            set
            {
                _dotCount = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Pixel gap between dots; changing it does not trigger a redraw by itself.
        /// </summary>
        public int DotSpacing { get; set; }

        public Drawable DotDrawable { get; set; }

        public void Update(int count, int active)
        {
            _dotCount = count;
            _activeDot = active;
            Invalidate();
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (DotDrawable == null)
                return;

            // Each dot is a square as tall as the view: with Height 20 and DotSpacing 10, dots
            // start at x = 0, 30 and 60.
            var size = Height;
            for (var i = 0; i < _dotCount; i++)
            {
                var left = i * (size + DotSpacing);
                DotDrawable.SetBounds(left, 0, left + size, size);
                // The one drawable is reused, so its bounds and alpha are reset for every dot; an
                // ActiveDot outside 0 to count minus 1 leaves all dots faded.
                DotDrawable.Alpha = i == _activeDot ? 255 : 80;
                DotDrawable.Draw(canvas);
            }
        }
    }
}
