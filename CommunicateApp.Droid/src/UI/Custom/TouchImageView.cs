/*
 * Zooms an image with a pinch gesture by setting the view's own ScaleX and ScaleY. A
 * ScaleGestureDetector receives every touch, and its listener multiplies the current scale and
 * clamps it to the range 1 to MaxScale. AnimateClose resets the scale and animates back to 1.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CommunicateApp.Droid.UI.Custom
{
    /// <summary>
    /// An image that zooms with two fingers, between its fitted size and four times that.
    /// </summary>
    public class TouchImageView : ImageView
    {
        /// <summary>
        /// Upper limit of the zoom, as a multiple of the unzoomed size.
        /// </summary>
        private const float MaxScale = 4f;
        private ScaleGestureDetector _scaleDetector;
        /// <summary>
        /// 1 means unzoomed; IsZoomed compares against it.
        /// </summary>
        private float _scale = 1f;

        public TouchImageView(Context context) : base(context)
        {
            Initialize(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public TouchImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// This constructor builds no detector; OnTouchEvent's null check lets touches pass without
        /// zooming.
        /// </summary>
        public TouchImageView(System.IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        private void Initialize(Context context)
        {
            _scaleDetector = new ScaleGestureDetector(context, new ScaleListener(this));
        }

        public bool IsZoomed() => _scale > 1f;

        /// <summary>
        /// Zooms back to the fitted size.
        /// </summary>
        public void AnimateClose()
        {
            _scale = 1f;
            // _scale is reset before the 300 ms animation, so IsZoomed reports false at once, not
            // when the animation ends.
            Animate().ScaleX(1f).ScaleY(1f).SetDuration(300).Start();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            _scaleDetector?.OnTouchEvent(e);
            // Always claims the touch so later events of the same gesture keep arriving.
            return true;
        }

        private class ScaleListener : ScaleGestureDetector.SimpleOnScaleGestureListener
        {
            private readonly TouchImageView _view;

            public ScaleListener(TouchImageView view)
            {
                _view = view;
            }

            public override bool OnScale(ScaleGestureDetector detector)
            {
                // Multiplies the running scale and clamps it. For example, 3 × 1.5 = 4.5 becomes
                // 4, and 1 × 0.8 stays at 1.
                _view._scale = System.Math.Clamp(_view._scale * detector.ScaleFactor, 1f, MaxScale);
                _view.ScaleX = _view._scale;
                _view.ScaleY = _view._scale;
                return true;
            }
        }
    }
}
