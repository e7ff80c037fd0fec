/*
 * Draws a two-segment switch: two titles and a toggle view inside a constraint layout, with one
 * button over them that flips the selection. A click sets ItemIndexSelected to the other index and
 * then raises ValueChanged; setting the index from code moves the toggle without raising the
 * event. The text size and typeface properties store the value and push it to both titles at once.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using CommunicateApp.Droid.Common;

namespace CommunicateApp.Droid.UI.Custom
{
    public class CustomStepper : RelativeLayout
    {
        public event Action ValueChanged;

        private TextView? _title1;
        private TextView? _title2;
        private View? _toggle;
        private Button? _buttonSegment;
        private ConstraintLayout? _toggleContainer;
        /// <summary>
        /// 0 puts the toggle at the left segment; any other value puts it at the right.
        /// </summary>
        private int _itemIndexSelected;
        private float _textSize;
        private Typeface? _typeface;

        public CustomStepper( Context context ) : this( context, null ) { }

        public CustomStepper( Context context, IAttributeSet attributeSet ) : this( context, attributeSet, 0 ) { }

        public CustomStepper( Context context, IAttributeSet attrs, int defStyle ) : base( context, attrs, defStyle )
        {
            InitViews();
        }

        public CustomStepper( nint intPtr, JniHandleOwnership jniHandleOwnership ) : base( intPtr, jniHandleOwnership )
        {
            InitViews();
        }

        public string? TitleSegment1
        {
            get => _title1!.Text;
            set => _title1!.Text = value;
        }

        public string? TitleSegment2
        {
            get => _title2!.Text;
            set => _title2!.Text = value;
        }

        public int ItemIndexSelected
        {
            get => _itemIndexSelected;
            set
            {
                _itemIndexSelected = value;
                MoveToggle();
            }
        }

        /// <summary>
        /// Passed to TextView.TextSize, which Android reads in scaled pixels.
        /// </summary>
        public float TextSize
        {
            get => _textSize;
            set
            {
                _textSize = value;
                UpdateTextSize();
            }
        }

        public Typeface? Typeface
        {
            get => _typeface;
            set
            {
                _typeface = value;
                UpdateTypeface();
            }
        }

        private void UpdateTypeface()
        {
            _title1!.SetTypeface(Typeface, TypefaceStyle.Normal);
            _title2!.SetTypeface(Typeface, TypefaceStyle.Normal);
        }

        private void UpdateTextSize()
        {
            _title1!.TextSize = TextSize;
            _title2!.TextSize = TextSize;
        }

        /// <summary>
        /// Called from every constructor path, so the title and toggle fields are set before any
        /// property can be used.
        /// </summary>
        private void InitViews()
        {
            SetBackgroundColor(Color.Transparent);
            var view = LayoutInflater.From(Context)!.Inflate(R.Layout.UI_CustomStepper, this, true);
            _title1 = view.FindViewById<TextView>(R.Id.title1);
            _title2 = view.FindViewById<TextView>(R.Id.title2);
            _toggle = view.FindViewById<View>(Resource.Id.toggle);
            _buttonSegment = view.FindViewById<Button>(R.Id.buttonSegment);
            _toggleContainer = view.FindViewById<ConstraintLayout>(R.Id.toggleContainer);
            _buttonSegment.Click += ButtonSegment_Click;
        }

        private void ButtonSegment_Click( object? sender, EventArgs e )
        {
            // Flips between 0 and 1; a value other than 0 that was set from code becomes 0 on the
            // next click.
            ItemIndexSelected = ItemIndexSelected == 0 ? 1 : 0;
            ValueChanged?.Invoke();
        }

        /// <summary>
        /// Rebuilds the container's constraints. Clone copies the current ones, the toggle's
        /// opposite horizontal anchor is cleared so it is not pulled both ways, its edge is joined
        /// to the matching container edge, and ApplyTo writes the set back.
        /// </summary>
        private void MoveToggle()
        {
            ConstraintSet constraintSet = new ConstraintSet();
            constraintSet.Clone(_toggleContainer);
            // For example, index 0 clears the right anchor and pins the toggle's left edge to the
            // container's left edge with no margin.
            if ( ItemIndexSelected == 0 )
            {
                constraintSet.Clear(R.Id.toggle,ConstraintSet.Right);
                constraintSet.Connect(R.Id.toggle,ConstraintSet.Left,R.Id.toggleContainer,ConstraintSet.Left,0);
            }
            else
            {
                constraintSet.Clear(R.Id.toggle,ConstraintSet.Left);
                constraintSet.Connect(R.Id.toggle,ConstraintSet.Right,R.Id.toggleContainer,ConstraintSet.Right,0);
            }
            
            constraintSet.ApplyTo(_toggleContainer);
        }
    }
}
