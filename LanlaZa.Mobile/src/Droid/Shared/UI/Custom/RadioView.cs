/*
 * Keeps one selection flag, redraws when it changes, and paints a black circle centred in the
 * view, filled or outlined according to that flag.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace LanlaZa.Mobile.Droid.Shared.UI.Custom
{
    /// <summary>
    /// A round check mark: a filled circle when selected, a ring when not.
    /// </summary>
    public class RadioView : View
    {
        private bool _isSelected;

        public RadioView(Context context) : base(context)
        {
        }

        public RadioView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RadioView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public RadioView(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // Half the shorter side, less one pixel, keeps the circle inside the view: a 40x30
            // view gives a circle of radius 14 centred at (20, 15).
            var radius = System.Math.Min(Width, Height) / 2f;
            // A new paint is created for each draw and disposed when OnDraw returns.
            using var paint = new Paint { AntiAlias = true, Color = Color.Black };
            paint.SetStyle(_isSelected ? Paint.Style.Fill : Paint.Style.Stroke);
            canvas.DrawCircle(Width / 2f, Height / 2f, radius - 1, paint);
        }
    }
}
