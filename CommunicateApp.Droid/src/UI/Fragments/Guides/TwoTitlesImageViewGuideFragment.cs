/*
 * Shows one guide page: a title, a description, an image inside a card, an optional up or down
 * arrow label over the image, and optional labels to the left of the image. Callers set Title,
 * Description, Image, GuideArrow and LeftDescriptionType before the view is created, because
 * OnViewCreated reads them. Arrow visibility and text are set straight away. Arrow placement and
 * the left labels are posted to run after layout, because every position is a fraction of the card
 * or image size, and those sizes are zero before layout. The number in GuideArrow.Item2 picks both
 * the arrow string and the placement formula.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;

namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public class TwoTitlesImageViewGuideFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Which arrow label is shown; None hides both.
        /// </summary>
        public enum GuideArrowType { Up, Down, None }
        
        private AppCompatTextView _tvUpArrow;
        private AppCompatTextView _tvDownArrow;
        private ImageView _ivGuide;
        /// <summary>
        /// Parent of the image view, taken in OnViewCreated. Its Left, Top, Width and Height anchor
        /// every computed margin, and its own parent must be a RelativeLayout.
        /// </summary>
        private CardView _cardImageGuide;

        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Drawable resource id passed to GetDrawable.
        /// </summary>
        public int Image { get; set; }

        /// <summary>
        /// Item1 selects which arrow view is visible. Item2 is a guide code from 100 to 106 that
        /// selects the arrow text and its placement; 0 means no placement.
        /// </summary>
        public (GuideArrowType, int) GuideArrow = (GuideArrowType.None, 0);
        /// <summary>
        /// Chooses which set of labels SetLeftDescriptionTexts adds to the left of the image; None
        /// adds nothing.
        /// </summary>
        public LeftDescriptionType LeftDescriptionType = LeftDescriptionType.None;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.guide_two_title_image_view, container, false);
        }

        public override void OnViewCreated(View inflatedView, Bundle savedInstanceState)
        {
            base.OnViewCreated(inflatedView, savedInstanceState);

            TextView tvTitle = inflatedView.FindViewById<TextView>(Resource.Id.tvTitle);
            TextView tvDescription = inflatedView.FindViewById<TextView>(Resource.Id.tvDescription);
            _ivGuide = inflatedView.FindViewById<ImageView>(Resource.Id.ivGuideImage);
            _tvUpArrow = inflatedView.FindViewById<AppCompatTextView>(Resource.Id.tvGuideUpArrow);
            _tvDownArrow = inflatedView.FindViewById<AppCompatTextView>(Resource.Id.tvGuideDownArrow);
            // The cast requires the image view to sit directly inside a CardView in the layout.
            _cardImageGuide = (CardView)_ivGuide.Parent;

            tvTitle.Text = Title;
            tvDescription.Text = Description;
            // Uses only GuideArrow, so it can run before layout, unlike the posted steps below.
            SetArrowTextViewVisibilityAndText();
            _ivGuide.SetImageDrawable(Activity.GetDrawable(Image));
            
            // Both posted actions run after the pending layout pass, when the card, image and
            // arrow views have real sizes. If they ran directly here, all widths and heights would
            // still be 0, and every margin would collapse to the card's offsets.
            _ivGuide.Post(() => { SetTextViewPosition(); });
            ((RelativeLayout)_cardImageGuide.Parent).Post(SetLeftDescriptionTexts);
        }

        /// <summary>
        /// Shows at most one of the two arrow views and gives it the string for the current guide
        /// code.
        /// </summary>
        private void SetArrowTextViewVisibilityAndText()
        {
            switch (GuideArrow.Item1)
            {
                case GuideArrowType.None: // None - all should be invisible
                    _tvUpArrow.Visibility = ViewStates.Gone;
                    _tvDownArrow.Visibility = ViewStates.Gone;
                    break;
                case GuideArrowType.Up: // Up
                    _tvUpArrow.Visibility = ViewStates.Visible;
                    _tvDownArrow.Visibility = ViewStates.Gone;
                    // Text is set only while the fragment has a context; otherwise the arrow keeps
                    // whatever text it already had.
                    if (Context != null)
                        _tvUpArrow.Text = Context.Resources.GetString(GetStringResourceFromGuideCase(GuideArrow.Item2));
                    break;
                case GuideArrowType.Down: // Down
                    _tvUpArrow.Visibility = ViewStates.Gone;
                    _tvDownArrow.Visibility = ViewStates.Visible;
                    if (Context != null)
                        _tvDownArrow.Text = Context.Resources.GetString(GetStringResourceFromGuideCase(GuideArrow.Item2));
                    break;
            }
        }

        /// <summary>
        /// Maps a guide code to a string resource id; codes outside 100 to 106 give 0.
        /// </summary>
        private int GetStringResourceFromGuideCase(int guideCase)
        {
            switch (guideCase)
            {
                case 100:
                    return Resource.String.demo_guide_1_drawings_circle; // drawings 3d
                case 101:
                    return Resource.String.demo_guide_1_alter_occ; // occlusal
                case 102:
                    return Resource.String.demo_guide_1_alter_ang; // angular
                case 103:
                    return Resource.String.demo_guide_1_depth_bot; // depth
                case 104:
                    return Resource.String.demo_guide_2_head; // head
                case 105:
                    return Resource.String.demo_guide_2_chestUp; // chest
                case 106:
                    return Resource.String.demo_guide_2_rotate;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Moves the visible arrow label by rewriting its RelativeLayout margins. Each case places
        /// the label at fixed fractions of the card or image size, usually minus half the arrow's
        /// own width so the label is centered on that point.
        /// </summary>
        private void SetTextViewPosition()
        {
            if (GuideArrow.Item2 == 0) return; // 0 means None, there is no position to set

            switch (GuideArrow.Item2)
            {
                case 100: // drawings 3d
                    {
                        // Example with a 1000 by 800 card: X is 70 and Y is 288 + 20 = 308, so the
                        // label's top lands 308 px below the card's top.
                        var XcoordPercent = (int)(0.07 * _cardImageGuide.Width);
                        var YcoordPercent = (int)(0.36 * _cardImageGuide.Height) + 20;
                        var layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        layoutParams.TopMargin = _cardImageGuide.Top + YcoordPercent;
                        // 150 dp in pixels, for example 300 px at density 2. The label is centered
                        // on X by subtracting half of this, so 70 - 150 = -80 from the card and
                        // image left edges.
                        var width = (int)(150f * Context.Resources.DisplayMetrics.Density);
                        layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + XcoordPercent - (width / 2);
                        layoutParams.Width = width;
                        // With one preset size, auto-size has only that size to choose from. The
                        // unit 0 means pixels, which is what GetDimension returns.
                        AndroidX.Core.Widget.TextViewCompat.SetAutoSizeTextTypeUniformWithPresetSizes(_tvUpArrow, new[] { (int)Resources.GetDimension(Resource.Dimension.demo_guide_1_circle_2) }, 0);
                        // Assigning a copy of the edited params back makes the view lay itself out
                        // again with the new margins.
                        _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
                case 101: // occlusal
                    {
                        var layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        var paddingTop = _tvUpArrow.PaddingTop;
                        // Keeps the top padding, sets 20 px side padding and clears the bottom
                        // padding.
                        _tvUpArrow.SetPadding(20, paddingTop, 20, 0);
                        // Center of a span that starts at 13% and is 32% wide: 13% + 16% = 29% of
                        // the image width, for example 130 + 160 = 290 px for a 1000 px image.
                        var XcoordPercent = (int)(0.13 * _ivGuide.Width) + ((int)(0.32f * _ivGuide.Width) / 2);
                        layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + XcoordPercent - (_tvUpArrow.Width / 2);
                        var YcoordPercent = (int)(0.80 * _ivGuide.Height) + 20;
                        layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + YcoordPercent;
                        _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
                case 102: // angular
                    {
                        var layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        var XcoordPercent = (int)(0.32f * _ivGuide.Width) / 2;
                        var paddingTop = _tvUpArrow.PaddingTop;
                        _tvUpArrow.SetPadding(20, paddingTop, 20, 0);
                        // Centers the label at 55% + 16% = 71% of the image width, which is 710 px
                        // for a 1000 px image, and puts its top 20 px below 80% of the image
                        // height.
                        layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(0.55 * _ivGuide.Width) + XcoordPercent - (_tvUpArrow.Width / 2);
                        var YcoordPercent = (int)(0.80 * _ivGuide.Height) + 20;
                        layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + YcoordPercent;
                        _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
                case 103: // depth
                    {
                        var layoutParams = (RelativeLayout.LayoutParams)_tvDownArrow.LayoutParameters;
                        // The down label is centered at 10.5% + 40% = 50.5% of the card width, for
                        // example 105 + 400 = 505 px on a 1000 px card.
                        layoutParams.LeftMargin =
                            _cardImageGuide.Left +
                            (int)(0.105 * _cardImageGuide.Width)
                            + (int)(0.40f * _cardImageGuide.Width)
                            - (_tvDownArrow.Width / 2);
                        // Places the label's bottom edge 20 px above the line at 89% of the image
                        // height.
                        layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(0.89 * _ivGuide.Height) - _tvDownArrow.Height - 20;
                        _tvDownArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
                case 104: // head
                    {
                        var moveBy = 10;
                        // Extra horizontal shift of about 6.1% of the image width, 61 px for a
                        // 1000 px image, added to the 53% center.
                        var widthOfLeftDescription = 0.06111111f * _ivGuide.Width;
                        var layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.18) + moveBy;
                        // For a 1000 px image the label is centered at 530 + 61 = 591 px from the
                        // image's left edge; its top is at 18% of the image height plus 10 px.
                        layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width * 0.53) - (_tvUpArrow.Width / 2) + (int)widthOfLeftDescription;
                        _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
                case 105: // chest
                    {
                        var layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        var moveBy = 10;
                        var widthOfLeftDescription = 0.06111111f * _ivGuide.Width;
                        layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.18) + moveBy;
                        // Same as the head case but centered at 68% of the width, which gives 680
                        // + 61 = 741 px for a 1000 px image.
                        layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width * 0.68) - (_tvUpArrow.Width / 2) + (int)widthOfLeftDescription;
                        _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
                case 106: // rotate
                    {
                        var layoutParams = (RelativeLayout.LayoutParams)_tvDownArrow.LayoutParameters;
                        // One sixth of the image width; half of it, 83 px on a 1000 px image, is
                        // added to the 77% point.
                        var widthOfLeftDownDescription = 0.16666667f * _ivGuide.Width;
                        layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                        // Puts the down label's bottom 10 px above 87% of the image height.
                        layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.87) - _tvDownArrow.Height - 10;
                        // Center at 770 + 83 = 853 px for a 1000 px image.
                        layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width * 0.77) + (int)(widthOfLeftDownDescription / 2) - (_tvDownArrow.Width / 2);
                        _tvDownArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds the left labels in code and adds them to the card's RelativeLayout parent. Each
        /// label is right-aligned 20 px left of the image's left edge and placed vertically at a
        /// fraction of the card height.
        /// </summary>
        private void SetLeftDescriptionTexts()
        {
            var density = Context.Resources.DisplayMetrics.Density;
            var parentViewRelative = (RelativeLayout)_cardImageGuide.Parent;

            switch (LeftDescriptionType)
            {
                // Five labels stacked at 30%, 39%, 47.5%, 56% and 64% of the card height.
                case LeftDescriptionType.Drawings:
                    {
                        var title = new TextView(Context);
                        title.SetText(Resource.String.guide_1_actions);
                        title.SetTextColor(Color.White);
                        title.Elevation = 30;
                        title.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        title.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
                        var firstAction = new TextView(Context);
                        firstAction.SetText(Resource.String.demo_guide_1_action_1);
                        firstAction.SetTextColor(Color.White);
                        firstAction.Elevation = 30;
                        firstAction.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        firstAction.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
                        var secondAction = new TextView(Context);
                        secondAction.SetText(Resource.String.demo_guide_1_action_2);
                        secondAction.SetTextColor(Color.White);
                        secondAction.Elevation = 30;
                        secondAction.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        secondAction.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
                        var thirdAction = new TextView(Context);
                        thirdAction.SetText(Resource.String.demo_guide_1_action_3);
                        thirdAction.SetTextColor(Color.White);
                        thirdAction.Elevation = 30;
                        thirdAction.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        thirdAction.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
                        var description = new TextView(Context);
                        description.SetText(Resource.String.demo_guide_1_compare_and_adjust);
                        description.SetTextColor(Color.White);
                        description.Elevation = 30;
                        description.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        description.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

                        // Measuring before AddView gives each label a MeasuredWidth now, capped at
                        // the screen width and with no height limit; the right-alignment below
                        // needs that width.
                        int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(Context.Resources.DisplayMetrics.WidthPixels, MeasureSpecMode.AtMost);
                        int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                        title.Measure(widthMeasureSpec, heightMeasureSpec);
                        firstAction.Measure(widthMeasureSpec, heightMeasureSpec);
                        secondAction.Measure(widthMeasureSpec, heightMeasureSpec);
                        thirdAction.Measure(widthMeasureSpec, heightMeasureSpec);
                        description.Measure(widthMeasureSpec, heightMeasureSpec);

                        var layoutParamsTitle = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsTitle.TopMargin = _cardImageGuide.Top + (int)(0.3 * _cardImageGuide.Height);
                        // Example: card left 200, image left 0 and a title 120 px wide give 200 +
                        // 0 - 120 - 20 = 60, so the title ends 20 px before the image.
                        layoutParamsTitle.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - title.MeasuredWidth - 20;
                        parentViewRelative.AddView(title, layoutParamsTitle);

                        var layoutParamsFirstAction = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsFirstAction.TopMargin = _cardImageGuide.Top + (int)(0.39 * _cardImageGuide.Height);
                        layoutParamsFirstAction.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - firstAction.MeasuredWidth - 20;
                        parentViewRelative.AddView(firstAction, layoutParamsFirstAction);

                        var layoutParamsSecondAction = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsSecondAction.TopMargin = _cardImageGuide.Top + (int)(0.475 * _cardImageGuide.Height);
                        layoutParamsSecondAction.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - secondAction.MeasuredWidth - 20;
                        parentViewRelative.AddView(secondAction, layoutParamsSecondAction);

                        var layoutParamsThirdAction = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsThirdAction.TopMargin = _cardImageGuide.Top + (int)(0.56 * _cardImageGuide.Height);
                        layoutParamsThirdAction.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - thirdAction.MeasuredWidth - 20;
                        parentViewRelative.AddView(thirdAction, layoutParamsThirdAction);

                        // The closing description gets a fixed 70 dp width instead of its measured
                        // width, so longer text wraps inside that column.
                        var width = (int)(70f * Context.Resources.DisplayMetrics.Density);

                        var layoutParamsDescription = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsDescription.Width = width;
                        layoutParamsDescription.TopMargin = _cardImageGuide.Top + (int)(0.64 * _cardImageGuide.Height);
                        layoutParamsDescription.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - width - 20;
                        // Right gravity keeps each wrapped line flush against the image side of
                        // the column.
                        description.Gravity = GravityFlags.Right;
                        parentViewRelative.AddView(description, layoutParamsDescription);
                        break;
                    }
                // Two labels of fixed 80 dp width, vertically centered on 44% and 56% of the card
                // height by subtracting half their measured height.
                case LeftDescriptionType.Arrows:
                    {
                        var drawingsTitle = new TextView(Context);
                        drawingsTitle.SetText(Resource.String.demo_guide_2_drawings);
                        drawingsTitle.SetTextColor(Color.White);
                        drawingsTitle.Elevation = 30;
                        drawingsTitle.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        drawingsTitle.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

                        var imagesTitle = new TextView(Context);
                        imagesTitle.SetText(Resource.String.demo_guide_2_images);
                        imagesTitle.SetTextColor(Color.White);
                        imagesTitle.Elevation = 30;
                        imagesTitle.SetTextSize(Android.Util.ComplexUnitType.Px, Resources.GetDimension(Resource.Dimension.demo_guide_1_left_text));
                        imagesTitle.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

                        int widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(Context.Resources.DisplayMetrics.WidthPixels, MeasureSpecMode.AtMost);
                        int heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(Context.Resources.DisplayMetrics.HeightPixels, MeasureSpecMode.AtMost);
                        drawingsTitle.Measure(widthMeasureSpec, heightMeasureSpec);
                        imagesTitle.Measure(widthMeasureSpec, heightMeasureSpec);

                        int width = (int)(80f * Context.Resources.DisplayMetrics.Density);

                        var layoutParamsTitle = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsTitle.TopMargin = _cardImageGuide.Top + (int)(0.44 * _cardImageGuide.Height) - drawingsTitle.MeasuredHeight / 2;
                        layoutParamsTitle.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - width - 20;
                        layoutParamsTitle.Width = width;
                        parentViewRelative.AddView(drawingsTitle, layoutParamsTitle);

                        var layoutParamsDescription = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                        layoutParamsDescription.TopMargin = _cardImageGuide.Top + (int)(0.56 * _cardImageGuide.Height) - imagesTitle.MeasuredHeight / 2;
                        layoutParamsDescription.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - width - 20;
                        layoutParamsDescription.Width = width;
                        parentViewRelative.AddView(imagesTitle, layoutParamsDescription);

                        // Right gravity aligns the text inside each 80 dp column toward the image.
                        drawingsTitle.Gravity = GravityFlags.Right;
                        imagesTitle.Gravity = GravityFlags.Right;
                        break;
                    }
            }
        }
    }
}
