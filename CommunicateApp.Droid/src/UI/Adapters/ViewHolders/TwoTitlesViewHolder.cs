/*
 * Binds a guide page row: the title, description and image come from a GuideModel, and an arrow
 * caption plus optional side captions are laid over the image. Callers set GuideArrow and
 * DescriptionType and then assign Guide, whose setter runs Update. Update sets the texts and the
 * arrow visibility at once, then posts two steps that need laid-out sizes. SetTextViewPosition
 * moves the arrow caption to fractions of the image size. SetLeftDescriptionTexts creates
 * TextViews left of the image inside the card's RelativeLayout parent and tracks them, so a
 * recycled holder removes them before adding new ones.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class TwoTitlesViewHolder : RecyclerView.ViewHolder
    {
        public TextView TitleTextView { get; private set; }
        public TextView DescriptionTextView { get; private set; }
        private AppCompatTextView _tvUpArrow, _tvDownArrow;
        private ImageView _ivGuide;
        private CardView _cardImageGuide;
        private GuideModel _guide;
        /// <summary>
        /// The captions built by SetLeftDescriptionTexts are added to the card's parent layout;
        /// this list lets the next bind find and remove them.
        /// </summary>
        private readonly List<View> _leftDescriptionViews = new List<View>();
        /// <summary>
        /// Write-only. Assigning it runs Update immediately, which reads GuideArrow and
        /// DescriptionType, so set both first. The posted steps read them again when they run, not
        /// when they are posted.
        /// </summary>
        public GuideModel Guide
        {
            set
            {
                _guide = value;
                Update(_guide);
            }
        }
        /// <summary>
        /// Item1 chooses which arrow caption is shown. Item2 is a case number: 101 to 106 select a
        /// caption text and a position. 0 keeps the layout's own caption text and position.
        /// </summary>
        public (GuideArrowType, int) GuideArrow = (GuideArrowType.None, 0);
        /// <summary>
        /// Chooses which set of side captions SetLeftDescriptionTexts builds. None builds nothing
        /// but still clears the captions from the previous bind.
        /// </summary>
        public LeftDescriptionType DescriptionType = LeftDescriptionType.None;

        public TwoTitlesViewHolder(View itemView) : base(itemView)
        {
			Initialize();
		}

        public void Initialize()
        {
			TitleTextView = ItemView.FindViewById<TextView>(Resource.Id.tvTitle);
			DescriptionTextView = ItemView.FindViewById<TextView>(Resource.Id.tvDescription);
			_ivGuide = ItemView.FindViewById<ImageView>(Resource.Id.icGuide);
			_tvUpArrow = ItemView.FindViewById<AppCompatTextView>(Resource.Id.tvUpArrow);
			_tvDownArrow = ItemView.FindViewById<AppCompatTextView>(Resource.Id.tvDownArrow);
			// The layout must nest icGuide directly inside a CardView, and that card inside a
			// RelativeLayout, because Update and SetLeftDescriptionTexts cast both parents.
			_cardImageGuide = (CardView)_ivGuide.Parent;
		}

		/// <summary>
		/// Texts, image and arrow visibility are set right away. The positioning steps are posted
		/// to run later on the UI thread, once the image and card have real Width, Height, Left and
		/// Top values rather than zeros.
		/// </summary>
		private void Update(GuideModel guide)
        {
			TitleTextView.Text = guide.Title;
			DescriptionTextView.Text = guide.Description;
			SetArrowTextViewVisibilityAndText();
			_ivGuide.SetImageDrawable(guide.Drawable);
			_ivGuide.Post(() =>
			{
				// Runs after the image view is laid out, since every margin here is a fraction of
				// its size.
				SetTextViewPosition();
			});
			((RelativeLayout)_cardImageGuide.Parent).Post(() =>
			{
				// Posted on the card's parent, the layout the side captions are added to.
				SetLeftDescriptionTexts();
			});
		}

		/// <summary>
		/// Shows at most one of the two arrow captions, based on Item1. The text is replaced only
		/// when Item2 is not 0 (both Intro members are 0); otherwise the caption keeps the text it
		/// already has.
		/// </summary>
		private void SetArrowTextViewVisibilityAndText()
        {
            switch (GuideArrow.Item1)
            {
                case GuideArrowType.None:
                    _tvUpArrow.Visibility = _tvDownArrow.Visibility = ViewStates.Gone;
                    break;
                case GuideArrowType.Up:
                    _tvUpArrow.Visibility = ViewStates.Visible;
                    _tvDownArrow.Visibility = ViewStates.Gone;
                    // The tuple comparison checks both items, so inside the Up case this is true
                    // exactly when Item2 is not 0.
                    if(GuideArrow != (GuideArrowType.Up, (int)GuidePageImageFlow.Intro))
                        _tvUpArrow.Text = ItemView.Resources.GetString(GetStringResourceFromGuideCase(GuideArrow.Item2));
                    break;
                case GuideArrowType.Down:
                    _tvUpArrow.Visibility = ViewStates.Gone;
                    _tvDownArrow.Visibility = ViewStates.Visible;
                    if (GuideArrow != (GuideArrowType.Down, (int)GuidePageImageFlow.Intro))
                        _tvDownArrow.Text = ItemView.Resources.GetString(GetStringResourceFromGuideCase(GuideArrow.Item2));
                    break;
            }
        }

        public enum GuideArrowType
		{
            Up,
            Down,
            None
		}
        /// <summary>
        /// Intro is 0 here and in GuidePageThreeDView, so comparing Item2 with either Intro is the
        /// same as testing for 0.
        /// </summary>
        public enum GuidePageImageFlow
        {
            Intro,
            AreaOfInterest,
            Drawings,
            Arrows,
            Validate,
            WriteComment
        }
        public enum GuidePageThreeDView
        {
            Intro,
            Sliders,
            Colors,
            Background,
            TakeScreenshot
        }
        public enum LeftDescriptionType
        {
            Drawings,
            Arrows,
			None
        }

        /// <summary>
        /// Maps the Item2 case number to a string resource id. 101 gives the aoi tag, 102 drawings,
        /// 103 arrows, 104 validate, 105 comment, 106 the 3D sliders tag. Any other value gives 0.
        /// </summary>
        private int GetStringResourceFromGuideCase(int guideCase)
        {
            switch (guideCase)
            {
                case 101:
                    return Resource.String.guide_page_image_flow_flow_aoi_tag;
                case 102:
                    return Resource.String.guide_page_image_flow_flow_drawings_tag;
                case 103:
                    return Resource.String.guide_page_image_flow_flow_arrows_tag;
                case 104:
                    return Resource.String.guide_page_image_flow_flow_validate_tag;
                case 105:
                    return Resource.String.guide_page_image_flow_flow_comment_tag;
                case 106:
                    return Resource.String.guide_page_three_d_view_3d_sliders_tag;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Places the arrow caption by rewriting its RelativeLayout margins from the card's and
        /// image's positions inside their parent, so the caption follows the image size. Each case
        /// centres the caption horizontally on a fraction of the image width by subtracting half
        /// the caption width. Cases 101, 102, 104 and 105 move _tvUpArrow; 103 and 106 move
        /// _tvDownArrow.
        /// </summary>
        private void SetTextViewPosition()
        {
            // Both Intro members are 0, so this single test returns early when Item2 is 0.
            if(GuideArrow.Item2 == (int)GuidePageThreeDView.Intro || GuideArrow.Item2 == (int)GuidePageImageFlow.Intro)
                return;
            switch (GuideArrow.Item2)
            {
                case 101:
                    // Keeps the current top padding, sets 20px side padding and zero bottom
                    // padding before the width is used for centring.
                    int tvPaddingTop = _tvUpArrow.PaddingTop;
                    _tvUpArrow.SetPadding(20, tvPaddingTop, 20, 0);
                    // For an image 1000px wide: 130 + 320/2 = 290, so the caption is centred 290px
                    // right of the image's left edge. Its top sits 20px below 80% of the image
                    // height; for a height of 800 that is 660px below the image top.
                    int leftSpacing = (int)(_ivGuide.Width * 0.13) + ((int)(_ivGuide.Width * 0.32f) / 2);
                    var layoutParamsAoi = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                    layoutParamsAoi.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + leftSpacing - (_tvUpArrow.Width / 2);
                    layoutParamsAoi.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.80) + 20;
                    // A new LayoutParams copied from the edited one is assigned; setting
                    // LayoutParameters requests a layout, so the new margins take effect.
                    _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParamsAoi);
                    break;
                case 102:
                    layoutParamsAoi = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                    // For width 1000: 550 + 320/2 = 710, so the caption is centred 710px from the
                    // image's left edge, at the same height as case 101.
                    int drawingsLeftSpacing = (int)(_ivGuide.Width * 0.32f) / 2;
					int tvDrawingsPaddingTop = _tvUpArrow.PaddingTop;
					_tvUpArrow.SetPadding(20, tvDrawingsPaddingTop, 20, 0);
					layoutParamsAoi.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width * 0.55) + drawingsLeftSpacing - (_tvUpArrow.Width / 2);
                    layoutParamsAoi.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.80) + 20;
                    _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParamsAoi);
                    break;
                case 103:
                    var layoutParams = (RelativeLayout.LayoutParams)_tvDownArrow.LayoutParameters;
                    // Uses the card width: for 1000 the centre is 105 + 400 = 505. Subtracting the
                    // caption height puts its bottom 20px above the point at 89% of the image
                    // height.
                    layoutParams.LeftMargin = _cardImageGuide.Left + (int)(_cardImageGuide.Width * 0.105) + (int)(_cardImageGuide.Width * 0.4f) - (_tvDownArrow.Width / 2);
                    layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.89) - _tvDownArrow.Height - 20;
                    _tvDownArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                    break;
                case 104:
                    int topSpacing = 10;
                    // An extra offset of about 0.061 of the image width. For width 1000 it is 61,
                    // so the centre lands at 530 + 61 = 591px, with the top 10px below 18% of the
                    // height.
                    float leftMargin = _ivGuide.Width * 0.06111111f;
                    layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                    layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.18) + topSpacing;
                    layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width * 0.53) - (_tvUpArrow.Width / 2) + (int)leftMargin;
                    _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                    break;
                case 105:
                    topSpacing = 10;
                    // Same as case 104, but the centre is at 68%: for width 1000, 680 + 61 =
                    // 741px.
                    leftMargin = _ivGuide.Width * 0.06111111f;
                    layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                    layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.18) + topSpacing;
                    layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width * 0.68) - (_tvUpArrow.Width / 2) + (int)leftMargin;
                    _tvUpArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                    break;
                case 106:
                    // For width 1000, leftMargin is 166, halved to 83, so the centre lands at 770
                    // + 83 = 853px. The result is applied to _tvDownArrow, and that view's size
                    // drives the offsets.
                    leftMargin = _ivGuide.Width * 0.16666667f;
                    layoutParams = (RelativeLayout.LayoutParams)_tvUpArrow.LayoutParameters;
                    layoutParams.TopMargin = _cardImageGuide.Top + _ivGuide.Top + (int)(_ivGuide.Height * 0.87) - _tvDownArrow.Height - 10;
                    layoutParams.LeftMargin = _cardImageGuide.Left + _ivGuide.Left + (int)(_ivGuide.Width*0.77) + (int)(leftMargin/2) - _tvDownArrow.Width / 2;
                    _tvDownArrow.LayoutParameters = new RelativeLayout.LayoutParams(layoutParams);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Rebuilds the side captions. It first detaches the views added on the last bind and
        /// clears the list, then creates new TextViews for DescriptionType. Each caption is
        /// measured before it is added, so its width is known when right-aligning it 20px left of
        /// the image.
        /// </summary>
        private void SetLeftDescriptionTexts()
        {
            var parent = _cardImageGuide.Parent as RelativeLayout;
            foreach (var view in _leftDescriptionViews)
                (view.Parent as ViewGroup)?.RemoveView(view);
            _leftDescriptionViews.Clear();
            switch (DescriptionType)
            {
                case LeftDescriptionType.Drawings:
                    // Every caption is styled the same way: white serif text at the 14sp dimension
                    // in pixels. Elevation 30 draws them above siblings with a lower elevation.
                    TextView tvFirstDrawingDescription = new TextView(ItemView.Context);
                    tvFirstDrawingDescription.SetText(Resource.String.guide_page_image_flow_left_drawings_first);
                    tvFirstDrawingDescription.SetTextColor(Color.White);
                    tvFirstDrawingDescription.Elevation = 30;
                    tvFirstDrawingDescription.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
                    tvFirstDrawingDescription.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

                    TextView tvSecondDrawingDescription = new TextView(ItemView.Context);
                    tvSecondDrawingDescription.SetText(Resource.String.guide_page_image_flow_left_drawings_second);
                    tvSecondDrawingDescription.SetTextColor(Color.White);
					tvSecondDrawingDescription.Elevation = 30;
					tvSecondDrawingDescription.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
					tvSecondDrawingDescription.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

					TextView tvThirdDrawingDescription = new TextView(ItemView.Context);
					tvThirdDrawingDescription.SetText(Resource.String.guide_page_image_flow_left_drawings_third);
					tvThirdDrawingDescription.SetTextColor(Color.White);
					tvThirdDrawingDescription.Elevation = 30;
					tvThirdDrawingDescription.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
					tvThirdDrawingDescription.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

					TextView tvFourthDrawingDescription = new TextView(ItemView.Context);
					tvFourthDrawingDescription.SetText(Resource.String.guide_page_image_flow_left_drawings_fourth);
					tvFourthDrawingDescription.SetTextColor(Color.White);
					tvFourthDrawingDescription.Elevation = 30;
					tvFourthDrawingDescription.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
					tvFourthDrawingDescription.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

					TextView tvFifthDrawingDescription = new TextView(ItemView.Context);
					tvFifthDrawingDescription.SetText(Resource.String.guide_page_image_flow_left_drawings_fifth);
					tvFifthDrawingDescription.SetTextColor(Color.White);
					tvFifthDrawingDescription.Elevation = 30;
					tvFifthDrawingDescription.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
					tvFifthDrawingDescription.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

					parent = (RelativeLayout)_cardImageGuide.Parent;
                    // AtMost the screen width lets a long caption wrap at that width; the
                    // Unspecified height lets it take its full height.
                    int widthSpec = View.MeasureSpec.MakeMeasureSpec(ItemView.Resources.DisplayMetrics.WidthPixels, MeasureSpecMode.AtMost);
                    int heightSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

                    tvFirstDrawingDescription.Measure(widthSpec, heightSpec);
                    tvSecondDrawingDescription.Measure(widthSpec, heightSpec);
                    tvThirdDrawingDescription.Measure(widthSpec, heightSpec);
                    tvFourthDrawingDescription.Measure(widthSpec, heightSpec);
                    tvFifthDrawingDescription.Measure(widthSpec, heightSpec);
                    
                    var layoutParamsDescription = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    // Rows sit at 30, 39, 47.5, 56 and 64% of the card height. For a card with top
                    // 100 and height 1000, this first row's top is 400.
                    int topMargin = _cardImageGuide.Top + (int)(_cardImageGuide.Height * 0.30);
					// Ends the caption 20px left of the image's left edge. For card.Left 300,
					// image Left 0 and a measured width of 200, the margin is 80.
					int leftMargin = _cardImageGuide.Left + _ivGuide.Left - tvFirstDrawingDescription.MeasuredWidth - 20;
					layoutParamsDescription.TopMargin = topMargin;
					layoutParamsDescription.LeftMargin = leftMargin;
					parent.AddView(tvFirstDrawingDescription, layoutParamsDescription);

                    layoutParamsDescription = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    topMargin = _cardImageGuide.Top + (int)(_cardImageGuide.Height * 0.39);
                    leftMargin = _cardImageGuide.Left + _ivGuide.Left - tvSecondDrawingDescription.MeasuredWidth - 20;
                    layoutParamsDescription.TopMargin = topMargin;
                    layoutParamsDescription.LeftMargin = leftMargin;
                    parent.AddView(tvSecondDrawingDescription, layoutParamsDescription);

                    layoutParamsDescription = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                    topMargin = _cardImageGuide.Top + (int)(_cardImageGuide.Height * 0.475);
                    leftMargin = _cardImageGuide.Left + _ivGuide.Left - tvThirdDrawingDescription.MeasuredWidth - 20;
                    layoutParamsDescription.TopMargin = topMargin;
                    layoutParamsDescription.LeftMargin = leftMargin;
                    parent.AddView(tvThirdDrawingDescription, layoutParamsDescription);

					layoutParamsDescription = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
					topMargin = _cardImageGuide.Top + (int)(_cardImageGuide.Height * 0.56);
					leftMargin = _cardImageGuide.Left + _ivGuide.Left - tvFourthDrawingDescription.MeasuredWidth - 20;
					layoutParamsDescription.TopMargin = topMargin;
					layoutParamsDescription.LeftMargin = leftMargin;
					parent.AddView(tvFourthDrawingDescription, layoutParamsDescription);

                    // The fifth caption gets a fixed width of 70dp (140px at density 2), so it
                    // wraps inside that width. Right gravity keeps each line ending at the same
                    // edge as the captions above.
                    int tvWidth = (int)(70 * ItemView.Resources.DisplayMetrics.Density);
					layoutParamsDescription = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
					topMargin = _cardImageGuide.Top + (int)(_cardImageGuide.Height * 0.64);
					leftMargin = _cardImageGuide.Left + _ivGuide.Left - tvWidth - 20;
                    layoutParamsDescription.Width = tvWidth;
					layoutParamsDescription.TopMargin = topMargin;
					layoutParamsDescription.LeftMargin = leftMargin;
                    tvFifthDrawingDescription.Gravity = GravityFlags.Right;
					parent.AddView(tvFifthDrawingDescription, layoutParamsDescription);
					// Tracked so the next call removes them.
					_leftDescriptionViews.AddRange(new View[] { tvFirstDrawingDescription, tvSecondDrawingDescription, tvThirdDrawingDescription, tvFourthDrawingDescription, tvFifthDrawingDescription });

					break;
                case LeftDescriptionType.Arrows:
                    // Two captions centred vertically on 44% and 56% of the card height, each 80dp
                    // wide and ending 20px left of the image.
                    TextView tvLeftArrowsTextViewUp = new TextView(ItemView.Context);
                    tvLeftArrowsTextViewUp.SetText(Resource.String.guide_page_image_flow_left_arrows_up);
                    tvLeftArrowsTextViewUp.SetTextColor(Color.White);
                    tvLeftArrowsTextViewUp.Elevation = 30;
                    tvLeftArrowsTextViewUp.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
                    tvLeftArrowsTextViewUp.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

                    TextView tvLeftArrowsTextViewDown = new TextView(ItemView.Context);
					tvLeftArrowsTextViewDown.SetText(Resource.String.guide_page_image_flow_left_arrows);
					tvLeftArrowsTextViewDown.SetTextColor(Color.White);
					tvLeftArrowsTextViewDown.Elevation = 30;
					tvLeftArrowsTextViewDown.SetTextSize(Android.Util.ComplexUnitType.Px, ItemView.Resources.GetDimension(Resource.Dimension.dimen_14_sp));
					tvLeftArrowsTextViewDown.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);

					// Here the height is also capped, at the screen height; the measured heights
					// are only used to centre each caption on its line.
					widthSpec = View.MeasureSpec.MakeMeasureSpec(ItemView.Resources.DisplayMetrics.WidthPixels, MeasureSpecMode.AtMost);
					heightSpec = View.MeasureSpec.MakeMeasureSpec(ItemView.Resources.DisplayMetrics.HeightPixels, MeasureSpecMode.AtMost);
					tvLeftArrowsTextViewUp.Measure(widthSpec, heightSpec);
					tvLeftArrowsTextViewDown.Measure(widthSpec, heightSpec);

                    // 80dp, for example 240px at density 3.
                    int tvWidthArrows = (int)(80 * ItemView.Resources.DisplayMetrics.Density);

                    var layoutParamsArrows = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
					// For a card with top 0 and height 1000 and a measured height of 60: 440 - 30
					// = 410.
					topMargin = _cardImageGuide.Top +  (int)(_cardImageGuide.Height * 0.44) - (tvLeftArrowsTextViewUp.MeasuredHeight / 2);
					leftMargin = _cardImageGuide.Left + _ivGuide.Left - tvWidthArrows - 20;
                    layoutParamsArrows.Width = tvWidthArrows;
					layoutParamsArrows.TopMargin = topMargin;
					layoutParamsArrows.LeftMargin = leftMargin;
					parent.AddView(tvLeftArrowsTextViewUp, layoutParamsArrows);

                    layoutParamsArrows = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
					layoutParamsArrows.TopMargin = _cardImageGuide.Top + (int)(_cardImageGuide.Height * 0.56) - (tvLeftArrowsTextViewDown.MeasuredHeight / 2);
					layoutParamsArrows.LeftMargin = _cardImageGuide.Left + _ivGuide.Left - tvWidthArrows - 20;
                    layoutParamsArrows.Width = tvWidthArrows;
					parent.AddView(tvLeftArrowsTextViewDown, layoutParamsArrows);
					// Tracked so the next call removes them.
					_leftDescriptionViews.AddRange(new View[] { tvLeftArrowsTextViewUp, tvLeftArrowsTextViewDown });

                    // Right gravity aligns the wrapped lines to the caption's right edge, next to
                    // the image; it is set after AddView, and changing gravity triggers a new
                    // layout.
                    tvLeftArrowsTextViewUp.Gravity = GravityFlags.Right;
                    tvLeftArrowsTextViewDown.Gravity = GravityFlags.Right;
                    break;
                default:
                    break;
            }
        }
    }
}
