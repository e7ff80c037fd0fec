/*
 * A draggable, rotatable arrow dial: a circle image centered in a relative layout, with an arrow
 * image at its bottom. Init measures both drawables, sizes the layout and its children, and sets
 * the rotation pivot. OnTouch then either rotates the whole view when the circle is dragged or
 * moves the view with the finger for touches elsewhere. It raises ItemTouched with this view's Id
 * for every touch event.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CommunicateApp.Droid.UI.Custom
{
    public class RotaryArrowView : RelativeLayout, View.IOnTouchListener
    {
        public event EventHandler<int> ItemTouched;

        private ImageView _arrowImageView;
        private ImageView _rotorImageView;
        private int _arrowHeight;
        private int _arrowWidth;
        private int _circleHeight;
        private int _circleWidth;
        private BitmapFactory.Options _options;
        private float _offsetX;
        private float _offsetY;
        private float _scale;

        public RotaryArrowView(Context context)
            : base(context)
        {
            Init(context);
        }

        public RotaryArrowView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init(context);
        }

        public RotaryArrowView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Init(context);
        }

        public void Init(Context c)
        {
            _arrowImageView = new ImageView(c);
            _arrowImageView.Id = 222;
            _arrowImageView.SetImageResource(Resource.Drawable.rotaryarrow_arrow);

            _options = new BitmapFactory.Options();
            // A bounds-only decode fills in the image size without allocating pixels.
            _options.InJustDecodeBounds = true;
            BitmapFactory.DecodeResource(c.Resources, Resource.Drawable.rotaryarrow_arrow, _options);

            // Sizes scale by target density over source density and are rounded. For example, 100
            // px at density 160 on a 320 target gives 200.
            _scale = (float)_options.InTargetDensity / _options.InDensity;
            _arrowHeight = (int)(_options.OutHeight * _scale + 0.5f);
            _arrowWidth = (int)(_options.OutWidth * _scale + 0.5f);

            BitmapFactory.DecodeResource(c.Resources, Resource.Drawable.rotaryarrow_circle, _options);
            _scale = (float) _options.InTargetDensity/_options.InDensity;
            _circleHeight = (int) (_options.OutHeight*_scale + 0.5f);
            _circleWidth = (int) (_options.OutWidth*_scale + 0.5f);

            // The whole view is sized to the circle.
            LayoutParameters = new LayoutParams(_circleWidth, _circleHeight);

            _rotorImageView = new ImageView(c);
            _rotorImageView.Id = 111;
            _rotorImageView.SetImageResource(Resource.Drawable.rotaryarrow_circle);
            var circleLP = new RelativeLayout.LayoutParams(_circleWidth, _circleHeight);
            circleLP.AddRule(LayoutRules.CenterInParent);
            AddView(_rotorImageView, circleLP);

            var arrowLP = new RelativeLayout.LayoutParams(_arrowWidth, _arrowHeight);
            arrowLP.AddRule(LayoutRules.AlignParentBottom);
            arrowLP.AddRule(LayoutRules.CenterHorizontal);
            arrowLP.BottomMargin = _arrowWidth/4;
            AddView(_arrowImageView, arrowLP);

            PivotX = _circleWidth/2;
            // The pivot sits circleWidth/2 above the bottom edge. A 200x300 circle gives a pivot
            // of (100, 200), so rotation turns about that point.
            PivotY = _circleHeight - _circleWidth/2;

            _rotorImageView.SetOnTouchListener(this);
            _arrowImageView.SetOnTouchListener(this);
            SetOnTouchListener(this);
        }

        public void ShowCircle()
        {
            _rotorImageView.Visibility = ViewStates.Visible;
        }

        public void HideCircle()
        {
            _rotorImageView.Visibility = ViewStates.Gone;
        }

        public double GetAngleFromPoint(MotionEvent e)
        {
            if (e.RawX > GetX() + Width/2)
            {
                // The angle is measured clockwise from straight up around the view's center, in
                // degrees. Points right of center give 0 to 180, and a point level with the center
                // gives 90.
                return Math.Atan2(e.RawX - (GetX() + Width/2), GetY() + Height/2 - e.RawY)*180/Math.PI;
            }
            // The left side mirrors the right and is subtracted from 360, so a point level with
            // the center gives 270.
            return 360 - Math.Atan2(GetX() + Width/2 - e.RawX, GetY() + Height/2 - e.RawY)*180/Math.PI;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            if (ItemTouched != null)
            {
                ItemTouched(this, Id);
            }
            // Child Ids 111 and 222 tell a circle touch apart from other touches. Circle touches
            // only rotate, and only on Move.
            if (v.Id == _rotorImageView.Id)
            {
                var action = e.Action;
                if (action == MotionEventActions.Move)
                {
                    Rotation = (float) GetAngleFromPoint(e);
                }
                return true;
            }
            switch (e.Action)
            {
                case MotionEventActions.Down:
                {
                    // Down stores the gap between the view position and the finger. Move then
                    // keeps the view at the same offset under the finger instead of jumping.
                    _offsetX = GetX() - e.RawX;
                    _offsetY = GetY() - e.RawY;
                    break;
                }
                case MotionEventActions.Move:
                {
                    SetX(e.RawX + _offsetX);
                    SetY(e.RawY + _offsetY);
                    break;
                }
            }
            return true;
        }
    }
}
