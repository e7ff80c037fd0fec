/*
 * Draws one circular step marker. Whenever the view is drawn, it paints a filled disc, a white
 * disc inside it, and, if the marker is selected, a smaller filled dot in the selected color.
 * Every public property setter stores its value and calls Invalidate, so any change triggers a
 * redraw. When the view is inflated from XML, its two colors can come from RadioView styled
 * attributes.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Content.Res;
using Microsoft.Maui.Devices;

namespace CommunicateApp.Droid.UI.Custom
{
    public class StepView : View
    {
        private bool _isSelected;
        /// <summary>
        /// One Paint object is reused for every circle; Draw resets its color and flags each time,
        /// so no state from an earlier draw carries over.
        /// </summary>
        private Paint _paint = new Paint();

        private Color _selectedColor;
        private Color _unselectedColor;
        /// <summary>
        /// Both widths are multiplied by the display density in Draw, so a value of 1 shrinks a
        /// circle's radius by one density unit rather than by one pixel.
        /// </summary>
        private float _outerWidth = 2f;
        private float _innerWidth = 2f;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                Invalidate();
            }
        }

        public float OuterWidth
        {
            get
            {
                return _outerWidth;
            }

            set
            {
                _outerWidth = value;
                Invalidate();
            }
        }

        public float InnerWidth
        {
            get
            {
                return _innerWidth;
            }

            set
            {
                _innerWidth = value;
                Invalidate();
            }
        }

        public Color SelectedColor
        {
            get
            {
                return _selectedColor;
            }

            set
            {
                _selectedColor = value;
                Invalidate();
            }
        }

        public Color UnselectedColor
        {
            get
            {
                return _unselectedColor;
            }

            set
            {
                _unselectedColor = value;
                Invalidate();
            }
        }

        public StepView(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// The three-argument constructor only calls the base, so attribute reading happens here.
        /// The one-argument constructor passes null, which makes InitAttributes do nothing.
        /// </summary>
        public StepView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
            InitAttributes(attrs);
            Invalidate();
        }

        public StepView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public StepView(IntPtr intPtr, Android.Runtime.JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
        }

        private void InitAttributes(IAttributeSet attrs)
        {
            if (attrs != null)
            {
                // The TypedArray is recycled after reading, so it must not be used after Recycle
                // is called.
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.RadioView, 0, 0);

                // When the XML omits an attribute, both colors fall back to the same resource
                // color.
                SelectedColor = a.GetColor(Resource.Styleable.RadioView_selectedColor, Context.GetColor(Resource.Color.polished_granite));
                UnselectedColor = a.GetColor(Resource.Styleable.RadioView_unselectedColor, Context.GetColor(Resource.Color.polished_granite));

                a.Recycle();
            }
        }

        /// <summary>
        /// Circles are drawn from largest to smallest, each painted over the last: the outer disc
        /// in the state color, then the white disc, then, if selected, the selected dot.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            _paint.Color = IsSelected ? SelectedColor : UnselectedColor;
            _paint.StrokeWidth = OuterWidth;
            _paint.AntiAlias = true;
            _paint.Dither = true;

            var radius = GetRadius();
            var centerX = Width / 2f;
            var centerY = Height / 2f;

            canvas.DrawCircle(centerX, centerY, radius, _paint);

            // For example, with a 40×30 view the radius is 15; at density 2 with OuterWidth 1, the
            // white disc has radius 13, leaving a 2-pixel colored ring.
            var radius1 = (float)(radius - OuterWidth * DeviceDisplay.MainDisplayInfo.Density);

            _paint.Color = Color.White;
            canvas.DrawCircle(centerX, centerY, radius1, _paint);

            if (IsSelected)
            {
                // With InnerWidth 2 at density 2 and radius 15, the dot's radius is 11, so a
                // 2-pixel white gap shows between the ring and the dot.
                var radius2 = (float)(radius - InnerWidth * DeviceDisplay.MainDisplayInfo.Density);

                _paint.Color = SelectedColor;
                canvas.DrawCircle(centerX, centerY, radius2, _paint);
            }
        }

        private float GetRadius()
        {
            // The smaller half-dimension is used so the circle fits inside a non-square view.
            return Math.Min(Width / 2f, Height / 2f);
        }
    }
}
