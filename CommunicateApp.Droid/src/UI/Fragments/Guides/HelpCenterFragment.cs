/*
 * Presents a guide as horizontally swiped pages whose set depends on GuideType. Setting GuideType
 * rebuilds _guideList with one blank GuideModel per name of the matching page enum, and
 * InitLocalizedResources fills those models by casting each list index to that enum. OnCreateView
 * inflates the layout, Initialize finds the views, and Configure builds a HelpCenterAdapter over
 * the current list together with a horizontal layout manager, a PagerSnapHelper and a scroll
 * listener. The shown page is kept in _position, which drives the PageIndicator and, for guides
 * other than General, the previous/next toolbar. GuideType and IsModal must be set before the view
 * is created, because Configure reads both only once.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Droid.Shared.Custom;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Adapters.ViewHolders;
using CommunicateApp.Droid.UI.Custom;
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using CommunicateApp.Droid;
using static CommunicateApp.Droid.UI.Adapters.ViewHolders.HelpCenterGeneralViewHolder;
using static CommunicateApp.Droid.UI.Adapters.ViewHolders.TwoTitlesViewHolder;
using Orientation = Android.Widget.Orientation;

namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public class HelpCenterFragment : FormSheetFragment
    {
        /// <summary>
        /// Index of the page treated as shown, starting at 0. It changes only in OnPositionChanged,
        /// which reads it from the layout manager.
        /// </summary>
        private int _position;
        /// <summary>
        /// One model per page. Its count sets the dot count, the "n/count" title and the limits for
        /// the next button.
        /// </summary>
        private List<GuideModel> _guideList = new List<GuideModel>();

        private View _inflatedView;
        private RelativeLayout _header;
        private RelativeLayout _bottomToolbar;
        private AppCompatImageButton _close;
        private TextView _guideTitle;
        private ImageButton _previous;
        private ImageButton _next;
        private TextView _positionTitle;
        private PageIndicator _pageIndicator;
        private AndroidX.RecyclerView.Widget.RecyclerView _quickGuidePages;
        private HelpCenterAdapter _adapter;
        private AndroidX.RecyclerView.Widget.LinearLayoutManager _layoutManager;
        /// <summary>
        /// Backing field for GuideType. It is written only through the property, so the page list
        /// is always rebuilt to match the type.
        /// </summary>
        private GuideType _guideType;

        /// <summary>
        /// Assigns a new list instead of clearing the old one, so setting GuideType twice never
        /// doubles the pages. A GuideType outside the three handled cases leaves the list empty.
        /// Configure passes _guideList to the adapter only once, so setting GuideType after the
        /// view exists puts a new list in the field that the adapter was not given.
        /// </summary>
        private void CreateGuideModels()
        {
            _guideList = new List<GuideModel>();

            switch (GuideType)
            {
                case GuideType.General:
                    CreateGuideModelsGeneral();
                    break;
                case GuideType.ThreeDView:
                    CreateGuideModelsThreeDView();
                    break;
                case GuideType.ImageFlow:
                    CreateGuideModelsImageFlow();
                    break;
            }
        }

        /// <summary>
        /// The page count follows the enum: each extra member adds one blank page.
        /// UpdateGuideNamesGeneral later fills the page by its index.
        /// </summary>
        private void CreateGuideModelsGeneral()
        {
            foreach (var _ in Enum.GetNames(typeof(GuidePageGeneral)))
                _guideList.Add(new GuideModel());
        }

        private void CreateGuideModelsThreeDView()
        {
            foreach (var _ in Enum.GetNames(typeof(GuidePageThreeDView)))
                _guideList.Add(new GuideModel());
        }

        private void CreateGuideModelsImageFlow()
        {
            foreach (var _ in Enum.GetNames(typeof(GuidePageImageFlow)))
                _guideList.Add(new GuideModel());
        }

        /// <summary>
        /// Fills the existing models in place and never changes how many there are. Because
        /// InitLocalizedResources calls it, texts and drawables follow the current ResourceContext.
        /// </summary>
        private void UpdateGuideNames()
        {
            switch (GuideType)
            {
                case GuideType.General:
                    UpdateGuideNamesGeneral();
                    break;
                case GuideType.ThreeDView:
                    UpdateGuideNamesThreeDView();
                    break;
                case GuideType.ImageFlow:
                    UpdateGuideNamesImageFlow();
                    break;
            }
        }

        /// <summary>
        /// Each index is cast to GuidePageGeneral, so the enum members must be numbered 0, 1, 2 and
        /// so on in page order. An index that matches no case leaves its model blank. General pages
        /// never set GuideArrow or DescriptionType.
        /// </summary>
        private void UpdateGuideNamesGeneral()
        {
            for (var i = 0; i < _guideList.Count; i++)
            {
                var guideItem = _guideList[i];

                switch ((GuidePageGeneral)i)
                {
                    case GuidePageGeneral.CasesOverview:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_general_list_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_general_list_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_web_orderlist);
                        break;
                    case GuidePageGeneral.Filters:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_general_filters_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_general_filters_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_web_filter_table);
                        break;
                    case GuidePageGeneral.Chat:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_general_chat_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_general_chat_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_web_chat);
                        break;
                    case GuidePageGeneral.SmileDesign:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_general_smiledesign_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_general_smiledesign_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_web_smile_design);
                        break;
                }
            }
        }

        /// <summary>
        /// The same index-to-enum mapping as the General pages, but it also sets GuideArrow as a
        /// direction and a number. Pages without an arrow get (None, 0).
        /// </summary>
        private void UpdateGuideNamesThreeDView()
        {
            for (var i = 0; i < _guideList.Count; i++)
            {
                var guideItem = _guideList[i];

                switch ((GuidePageThreeDView)i)
                {
                    case GuidePageThreeDView.Intro:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_tdview_intro_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_tdview_intro_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_tdview_web_intro);
                        guideItem.GuideArrow = (GuideArrowType.None, 0);
                        break;
                    case GuidePageThreeDView.Sliders:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_tdview_sliders_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_tdview_sliders_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_tdview_web_sliders);
                        guideItem.GuideArrow = (GuideArrowType.None, 0);
                        break;
                    case GuidePageThreeDView.Colors:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_tdview_color_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_tdview_color_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_tdview_colors);
                        guideItem.GuideArrow = (GuideArrowType.Up, 101);
                        break;
                    case GuidePageThreeDView.Background:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_tdview_background_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_tdview_background_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_tdview_background);
                        guideItem.GuideArrow = (GuideArrowType.Up, 102);
                        break;
                    case GuidePageThreeDView.TakeScreenshot:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_tdview_screenshot_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_tdview_screenshot_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_general_tdview_screenshot);
                        guideItem.GuideArrow = (GuideArrowType.Down, 103);
                        break;
                }
            }
        }

        /// <summary>
        /// Sets DescriptionType as well. AreaOfInterest is the only case that never assigns it, so
        /// that page keeps the model's initial value. The Intro title reuses the 3D-view intro
        /// string but has its own description.
        /// </summary>
        private void UpdateGuideNamesImageFlow()
        {
            for (var i = 0; i < _guideList.Count; i++)
            {
                var guideItem = _guideList[i];

                switch ((GuidePageImageFlow)i)
                {
                    case GuidePageImageFlow.Intro:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_login_tdview_intro_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_login_tdview_intro_alt1_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_imgflow_web_intro);
                        guideItem.GuideArrow = (GuideArrowType.None, 0);
                        guideItem.DescriptionType = LeftDescriptionType.None;
                        break;
                    case GuidePageImageFlow.AreaOfInterest:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_aoi_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_aoi_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_imgflow_web_area_of_interest);
                        guideItem.GuideArrow = (GuideArrowType.None, 0);
                        break;
                    case GuidePageImageFlow.Drawings:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_drawings_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_drawings_lisa_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_imgflow_general_drawings);
                        guideItem.GuideArrow = (GuideArrowType.Up, 104);
                        guideItem.DescriptionType = LeftDescriptionType.Drawings;
                        break;
                    case GuidePageImageFlow.Arrows:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_arrows_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_arrows_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_imgflow_general_arrows);
                        guideItem.GuideArrow = (GuideArrowType.Up, 105);
                        guideItem.DescriptionType = LeftDescriptionType.Arrows;
                        break;
                    case GuidePageImageFlow.Validate:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_validation_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_validation_lisa_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_imgflow_general_validation);
                        guideItem.GuideArrow = (GuideArrowType.Down, 106);
                        guideItem.DescriptionType = LeftDescriptionType.None;
                        break;
                    case GuidePageImageFlow.WriteComment:
                        guideItem.Title = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_comments_title);
                        guideItem.Description = ResourceContext.GetString(Resource.String.quickguide_general_imgflow_comments_all_description);
                        guideItem.Drawable = ResourceContext.GetDrawable(Resource.Drawable.onboarding_imgflow_general_written_comments);
                        guideItem.GuideArrow = (GuideArrowType.None, 0);
                        guideItem.DescriptionType = LeftDescriptionType.None;
                        break;
                }
            }
        }

        /// <summary>
        /// Read in Configure to show the header and wire the close button. OnResume and
        /// SetStatusbarColor also read it, and on non-tablets only, to lock the orientation and
        /// colour the status bar.
        /// </summary>
        public bool IsModal { get; set; }
        public Action OnDialogDismissed { get; set; }

        /// <summary>
        /// Every assignment rebuilds the page list, even one that repeats the same value, and the
        /// rebuilt models stay blank until UpdateGuideNames runs.
        /// </summary>
        public GuideType GuideType
        {
            get { return _guideType; }
            set
            {
                _guideType = value;
                CreateGuideModels();
            }
        }


        /// <summary>
        /// Initialize and Configure run here, so _adapter and every view field exist only after
        /// this method. InitLocalizedResources and OnConfigurationChanged depend on them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _inflatedView = inflater.Inflate(Resource.Layout.fragment_helpcenter, container, false);
            Initialize();

            return _inflatedView;
        }

        public override void OnResume()
        {
            base.OnResume();

            SetStatusbarColor();

            // The lock applies only to modal sheets on phones. OnDestroyView resets the
            // orientation for every sheet.
            if (!Activity.IsTablet() && IsModal)
                Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }

        public override void OnStop()
        {
            base.OnStop();
            // toDefault switches back to the light colour when the fragment stops. The same tablet
            // and modal conditions inside SetStatusbarColor decide whether anything changes.
            SetStatusbarColor(true);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            PopupStateHandler.RemovePopup(this);

            // The reset runs without the tablet and modal checks, so it also clears an orientation
            // request that OnResume never made.
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
            OnDialogDismissed?.Invoke();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            // Removing and setting the adapter again makes the RecyclerView drop and rebind every
            // page view for the new configuration. Scrolling to the indicator's active dot then
            // returns to the page that was shown before.
            _quickGuidePages.SetAdapter(null);
            _quickGuidePages.SetAdapter(_adapter);
            _quickGuidePages.ScrollToPosition(_pageIndicator.ActiveDot);
        }

        public override void InitLocalizedResources()
        {
            // The titles and texts are refilled in place, and NotifyDataSetChanged rebinds every
            // page so the new strings and drawables appear.
            UpdateGuideNames();

            _adapter.NotifyDataSetChanged();
        }

        private void Initialize()
        {
            _header = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.header);
            _bottomToolbar = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.toolbarBottom);
            _guideTitle = _inflatedView.FindViewById<TextView>(Resource.Id.guideTitle);
            _previous = _inflatedView.FindViewById<ImageButton>(Resource.Id.imgButtonBACK);
            _next = _inflatedView.FindViewById<ImageButton>(Resource.Id.imgButtonNEXT);
            _positionTitle = _inflatedView.FindViewById<TextView>(Resource.Id.positionTitle);
            _quickGuidePages = _inflatedView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.quickGuidePages);
            _pageIndicator = _inflatedView.FindViewById<PageIndicator>(Resource.Id.pageIndicator);
            _close = _inflatedView.FindViewById<AppCompatImageButton>(Resource.Id.imgBtnClose);

            Configure();
        }

        private void Configure()
        {
            // Tablets get a transparent panel drawable and phones a solid dark colour. Passing a
            // colour resource id works because ContextCompat.GetDrawable turns a colour resource
            // into a ColorDrawable.
            _inflatedView.Background = ContextCompat.GetDrawable(Context, Activity.IsTablet() ? Resource.Drawable.panel_transparent_background : Resource.Color.background_dark);

             _adapter = new HelpCenterAdapter(this, _guideList) { GuideType = GuideType };

             // A horizontal list paired with PagerSnapHelper settles on one page per swipe, which
             // lets the first visible item stand for the current page.
             _layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(Context) { Orientation = (int)Orientation.Horizontal };

            var snapHelper = new PagerSnapHelper();
            snapHelper.AttachToRecyclerView(_quickGuidePages);

            _quickGuidePages.SetAdapter(_adapter);
            _quickGuidePages.SetLayoutManager(_layoutManager);
            // Every position change the listener reports goes through OnPositionChanged, which
            // reads the page from the layout manager, not from the listener.
            _quickGuidePages.AddOnScrollListener(new SnapPositionListener { PositionChanged = OnPositionChanged });

            // The header is shown only for modal sheets, and the close handler is attached only in
            // that case as well.
            _header.Visibility = IsModal ? ViewStates.Visible : ViewStates.Gone;
            // General guides hide the previous/next toolbar and show the guide title. Every other
            // type does the opposite.
            _bottomToolbar.Visibility = GuideType == GuideType.General ? ViewStates.Gone : ViewStates.Visible;
            _guideTitle.Visibility = GuideType == GuideType.General ? ViewStates.Visible : ViewStates.Gone;


            SetStatusbarColor();
            SetPageIndicator();

            // The lambdas read _position when clicked, not when attached. UpdateToolbar disables
            // previous on the first page and next on the last, so these clicks never ask for an
            // index outside the list.
            if (GuideType != GuideType.General)
            {
                UpdateToolbar();

                _previous.Click += (s, e) => OnNextPage(_position - 1);
                _next.Click += (s, e) => OnNextPage(_position + 1);
                _positionTitle.Text = $"{_position + 1}/{ _guideList.Count }";
            }

            if (IsModal)
                _close.Click += (s, e) => Dismiss();
        }

        /// <summary>
        /// Phones in modal sheets get the dark colour while shown and the light one when toDefault
        /// is true. On tablets, or when not modal, it does nothing.
        /// </summary>
        public void SetStatusbarColor(bool toDefault = false)
        {
            if (!Activity.IsTablet() && IsModal)
                Activity.Window.SetStatusBarColor(new Color(ContextCompat.GetColor(Context, toDefault ? Resource.Color.background_light : Resource.Color.background_dark)));
        }

        private void SetPageIndicator()
        {
            _pageIndicator.ActiveDot = _position;
            _pageIndicator.DotCount = _guideList.Count;
            // GetDimension returns pixels as a float, and the cast drops the fraction.
            _pageIndicator.DotSpacing = (int)Activity.Resources.GetDimension(Resource.Dimension.default_spacing);
            _pageIndicator.DotDrawable = Activity.Resources.GetDrawable(Resource.Drawable.up_tabbar_paginator_dot, null);
        }

        /// <summary>
        /// SmoothScrollToPosition only starts an animation. The OnPositionChanged call right after
        /// it may still read the old page and return early, so the final update comes from the
        /// scroll listener's calls.
        /// </summary>
        private void OnNextPage(int value)
        {
            _quickGuidePages.SmoothScrollToPosition(value);
            OnPositionChanged();
        }

        private void OnPositionChanged()
        {
            var position = _layoutManager.FindFirstVisibleItemPosition();

            // Scrolling reports many events while the page stays the same, and this check skips
            // the indicator and toolbar update for all of those.
            if (position == _position)
                return;

            _position = position;
            _pageIndicator.ActiveDot = _position;
            UpdateToolbar();
        }

        /// <summary>
        /// With 6 pages and _position 0, the title reads "1/6" and previous is disabled at alpha
        /// 0.5. With _position 5 it reads "6/6" and next is disabled. Alpha follows the enabled
        /// state, so a disabled button looks dimmed.
        /// </summary>
        private void UpdateToolbar()
        {
            _positionTitle.Text = $"{_position + 1}/{ _guideList.Count }";

            _previous.Enabled = _position > 0;
            _next.Enabled = _position < _guideList.Count - 1;

            _previous.Alpha = _position <= 0 ? 0.5f : 1f;
            _next.Alpha = _position >= _guideList.Count - 1 ? 0.5f : 1f;
        }
    }
}
