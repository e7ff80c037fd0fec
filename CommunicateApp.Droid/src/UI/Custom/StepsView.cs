/*
 * Builds a horizontal row of step markers joined by divider lines, showing progress through
 * MaxSteps steps. Its settings come from StepsView styled attributes or from the MaxSteps,
 * CurrentStep and StepType setters. Every setter rebuilds all child views through InitViews. In
 * that rebuild, each step's color depends on whether its number is before, equal to, or after
 * CurrentStep.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using View = Android.Views.View;

namespace CommunicateApp.Droid.UI.Custom
{
    public class StepsView : LinearLayout
    {
        private Color _emptyColor;
        private Color _disabledColor;
        private Color _successColor;
        private Color _unsuccessColor;

        /// <summary>
        /// Steps are numbered from 1. A CurrentStep of 0 leaves every step drawn in the disabled
        /// color and unselected.
        /// </summary>
        private int _maxSteps;
        private int _currentStep;
        private StepType _stepType;

        public StepsView(Context context) : this(context, null)
        {
        }

        /// <summary>
        /// InitColors runs first because InitViews reads the color fields. InitAttributes calls the
        /// three setters, and each setter triggers its own rebuild before the final InitViews call.
        /// </summary>
        public StepsView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
            InitColors();
            InitAttributes(attrs);
            InitViews();
        }

        public StepsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// This constructor rebuilds the children without first calling InitColors or
        /// InitAttributes.
        /// </summary>
        public StepsView(IntPtr intPtr, Android.Runtime.JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
            InitViews();
        }

        public int MaxSteps
        {
            get
            {
                return _maxSteps;
            }

            set
            {
                _maxSteps = value;
                InitViews();
            }
        }

        public int CurrentStep
        {
            get
            {
                return _currentStep;
            }

            set
            {
                _currentStep = value;
                InitViews();
            }
        }

        public StepType StepType
        {
            get
            {
                return _stepType;
            }

            set
            {
                _stepType = value;
                InitViews();
            }
        }

        private void InitColors()
        {
            _emptyColor = new Color(Context.GetColor(Resource.Color.white));
            _disabledColor = new Color(Context.GetColor(Resource.Color.trim_line_gray));
            _successColor = new Color(Context.GetColor(Resource.Color.leaf_teal));
            _unsuccessColor = new Color(Context.GetColor(Resource.Color.cell_invalid_scanning));
        }

        private void InitAttributes(IAttributeSet attrs)
        {
            if (attrs != null)
            {
                var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.StepsView, 0, 0);

                MaxSteps = a.GetInt(Resource.Styleable.StepsView_maxSteps, 0);
                CurrentStep = a.GetInt(Resource.Styleable.StepsView_currentStep, 0);
                StepType = (StepType)a.GetInt(Resource.Styleable.StepsView_stepType, 0);

                a.Recycle();
            }
        }

        private void InitViews()
        {
            SetBackgroundColor(Color.Transparent);

            // Because attachToRoot is true, Inflate returns this view itself. RemoveAllViews then
            // clears the previous rebuild's children, so the markers are not added twice.
            var root = (LinearLayout)LayoutInflater.From(Context).Inflate(Resource.Layout.steps_view_layout, this, true);
            root.RemoveAllViews();

            // For example, with MaxSteps 4, CurrentStep 3 and Unsuccessful: steps 1 and 2 get the
            // success color, step 3 gets the unsuccessful color, and step 4 is disabled. Steps 1
            // to 3 are selected.
            for (int i = 1; i <= MaxSteps; i++)
            {
                var color = _emptyColor;
                if (i < CurrentStep)
                {
                    color = _successColor;
                }
                else if (i == CurrentStep)
                {
                    color = GetColorByType(StepType);
                }
                else
                {
                    color = _disabledColor;
                }

                // A divider goes before every step except the first. It takes the color of the
                // step it leads into, so the line up to the current step matches that step.
                if (i != 1)
                {
                    var divider = CreateDividerView();
                    divider.SetBackgroundColor(color);

                    root.AddView(divider);
                }

                var view = CreateRadioView();
                view.SelectedColor = color;
                // Completed steps and the current step show the inner dot. Later steps show only
                // the disabled ring.
                view.IsSelected = i <= CurrentStep;

                root.AddView(view);
            }
        }

        private StepView CreateRadioView()
        {
            // The marker is square, with width and height read from the same dimension resource,
            // and is centered vertically in the row.
            var layoutParams = new LinearLayout.LayoutParams((int)Context.Resources.GetDimension(Resource.Dimension.broune), (int)Context.Resources.GetDimension(Resource.Dimension.broune));
            layoutParams.Gravity = GravityFlags.CenterVertical;

            // OuterWidth 1 draws a thin ring. The default InnerWidth of 2 then leaves a white gap
            // before the dot. The unselected color stays disabled because InitViews only replaces
            // SelectedColor.
            return new StepView(Context)
            {
                LayoutParameters = layoutParams,
                OuterWidth = 1,
                SelectedColor = _disabledColor,
                UnselectedColor = _disabledColor
            };
        }

        private Color GetColorByType(StepType type)
        {
            Color result;

            switch (type)
            {
                case StepType.Empty:
                    result = _emptyColor;
                    break;

                case StepType.Disabled:
                    result = _disabledColor;
                    break;

                case StepType.Successful:
                    result = _successColor;
                    break;

                case StepType.Unsuccessful:
                    result = _unsuccessColor;
                    break;

                default:
                    // Any integer not matched below, such as a stepType attribute value of 4 cast
                    // to StepType, ends up here and makes the rebuild throw.
                    throw new NotSupportedException($"Unsupported Type: {type}");
            }

            return result;
        }

        private View CreateDividerView()
        {
            // The divider's width and height come from dimension resources. Equal left and right
            // margins space it from the markers on both sides.
            var layoutParams = new LinearLayout.LayoutParams((int)Context.Resources.GetDimension(2131165761),
                (int)Context.Resources.GetDimension(Resource.Dimension.cobblestone));
            layoutParams.Gravity = GravityFlags.CenterVertical;
            layoutParams.LeftMargin = (int)Context.Resources.GetDimension(Resource.Dimension.fysh);
            layoutParams.RightMargin = (int)Context.Resources.GetDimension(Resource.Dimension.fysh);

            return new View(Context) { LayoutParameters = layoutParams };
        }
    }

    /// <summary>
    /// The numeric values match the integers read from the stepType attribute and cast in
    /// InitAttributes.
    /// </summary>
    public enum StepType
    {
        [Description("Empty")]
        Empty = 0,

        [Description("Disabled")]
        Disabled = 1,

        [Description("Successful")]
        Successful = 2,

        [Description("Unsuccessful")]
        Unsuccessful = 3
    }
}
