/*
 * Hosts a paged quick guide in a form sheet. GuideType and ShowLetsGoGuide, set before the view is
 * built, decide which pages the nested GuideAdapter serves to a ViewPager and how many there are.
 * The previous and next buttons move the pager. The pager's PageSelected event then runs
 * OnPositionChange, which updates the buttons, the "n/total" label and the page dots. The
 * fragment's own _numItems drives the label and the dots, while the adapter keeps its own count
 * for the pager, so the two must agree. Phones stay in portrait while the guide is resumed.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using System;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Droid.Shared.Custom;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using CommunicateApp.Droid.UI.Fragments.Guides;

namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public class QuickGuideMainFragment : FormSheetFragment
    {
        /// <summary>
        /// Zero-based index of the current page. It is written by both the click path and the
        /// page-selected path.
        /// </summary>
        int _position;

        /// <summary>
        /// Setting Position does more than store the value: it runs OnPositionChange, which also
        /// updates the buttons, label and dots. It therefore relies on OnViewCreated having found
        /// those views.
        /// </summary>
        public int Position
        {
            get => _position;
            set => OnPositionChange(value);
        }

        /// <summary>
        /// Decides the set of pages in OnCreateView, so it must be set before the view is created.
        /// </summary>
        public GuideType GuideType;
        /// <summary>
        /// Page count used for the label and the dot indicator, set in OnCreateView for each guide
        /// type. CreateImagesAndScreenshotsGuideFragments also sizes its array from it.
        /// </summary>
        int _numItems;
        TextView _tvPosition;
        ImageButton _ibPrevious;
        ImageButton _ibNext;
        ImageButton _ibClose;
        PageIndicator _pageIndicator;
        ViewPager _vpGuide;

        /// <summary>
        /// Serves the guide pages to the pager. For the order-list guide it mixes an opening page,
        /// a states page, the supplied image pages and an optional closing page. For the other
        /// types it serves the supplied array in order.
        /// </summary>
        private class GuideAdapter : FragmentPagerAdapter
        {
            private GuideType _guideType;
            private OpeningGuideFragment _openingGuideFragment;
            private ClosingGuideFragment _closingGuideFragment;
            private StatesGuideFragment _statesGuideFragment;
            private TwoTitlesImageViewGuideFragment[] _titlesImageViewGuideFragments;

            private int _numItems;

            /// <summary>
            /// Order-list constructor. The count becomes 6 when a closing page is given and 5
            /// otherwise.
            /// </summary>
            public GuideAdapter(FragmentManager fm, GuideType guideType, TwoTitlesImageViewGuideFragment[] fragments, OpeningGuideFragment openingGuideFragment, StatesGuideFragment statesGuideFragment, ClosingGuideFragment closingGuideFragment = null) : base(fm)
            {
                _guideType = guideType;
                _openingGuideFragment = openingGuideFragment;
                _closingGuideFragment = closingGuideFragment;
                _statesGuideFragment = statesGuideFragment;
                _titlesImageViewGuideFragments = fragments;

                SetNumItemsWelcomeGuide();
            }

            /// <summary>
            /// Variant without a states page. The count still follows the closing-page rule, so it
            /// is 5 or 6.
            /// </summary>
            public GuideAdapter(FragmentManager fm, GuideType guideType, TwoTitlesImageViewGuideFragment[] fragments, OpeningGuideFragment openingGuideFragment, ClosingGuideFragment closingGuideFragment = null) : base(fm)
            {
                _guideType = guideType;
                _openingGuideFragment = openingGuideFragment;
                _closingGuideFragment = closingGuideFragment;
                _titlesImageViewGuideFragments = fragments;

                SetNumItemsWelcomeGuide();
            }

            /// <summary>
            /// Used for the 3D and image-flow guides, where the count is simply the array length.
            /// </summary>
            public GuideAdapter(FragmentManager fm, GuideType guideType, TwoTitlesImageViewGuideFragment[] fragments) : base(fm)
            {
                _guideType = guideType;
                _titlesImageViewGuideFragments = fragments;

                _numItems = _titlesImageViewGuideFragments.Length;
            }

            /// <summary>
            /// Count rule for the order-list layout: the opening page, the states page and three
            /// image pages, plus the closing page when one is present. NotifyDataSetChanged tells
            /// the pager that Count may have changed.
            /// </summary>
            void SetNumItemsWelcomeGuide()
            {
                if (_closingGuideFragment != null)
                {
                    _numItems = 6;
                }
                else
                {
                    _numItems = 5;
                }

                NotifyDataSetChanged();
            }

            public override int Count
            {
                get => _numItems;
            }

            /// <summary>
            /// Maps a pager position to a page. For the order-list guide, position 0 is the opening
            /// page and 1 is the states page. Positions 2 to 4 map to array indices 0 to 2, and 5
            /// is the closing page, which is reached only when Count is 6.
            /// </summary>
            public override Fragment GetItem(int position)
            {
                switch (_guideType)
                {
                    case GuideType.OrderList:
                        switch (position)
                        {
                            case 0:
                                return _openingGuideFragment;
                            case 1:
                                return _statesGuideFragment;
                            case 5:
                                return _closingGuideFragment;
                            default:
                                return _titlesImageViewGuideFragments[position - 2];
                        }
                    case GuideType.ThreeDView:
                    case GuideType.ImageFlow:
                    default:
                        // The other guide types index the array directly, so the position must be
                        // below its length.
                        return _titlesImageViewGuideFragments[position];
                }
            }
        }

        /// <summary>
        /// On phones the guide is locked to portrait while resumed. OnDestroyView sets the
        /// orientation back to unspecified.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if (!Activity.IsTablet())
            {
                Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            }
        }

        /// <summary>
        /// When true, the order-list guide gets a sixth, closing page with its own finish button.
        /// </summary>
        public bool ShowLetsGoGuide;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.quick_guide_pager, container, false);

            _vpGuide = view.FindViewById<ViewPager>(Resource.Id.vpGuide);

            // Each branch sets _numItems before building the adapter. The label and the dots read
            // it, and the image-flow array is sized from it.
            switch (GuideType)
            {
                case GuideType.OrderList:
                    if (ShowLetsGoGuide)
                    {
                        _numItems = 6;
                        // Keeps up to five pages alive on each side, so with six pages none is
                        // torn down while the user pages through.
                        _vpGuide.OffscreenPageLimit = _numItems - 1;
                    }
                    else
                    {
                        _numItems = 5;
                    }
                    _vpGuide.Adapter = CreateOrderListFragments();
                    break;
                case GuideType.ThreeDView:
                    _numItems = 5;
                    _vpGuide.Adapter = new GuideAdapter(ChildFragmentManager, GuideType, CreateGestureFragments());
                    break;
                case GuideType.ImageFlow:
                    _numItems = 6;
                    _vpGuide.Adapter = new GuideAdapter(ChildFragmentManager, GuideType, CreateImagesAndScreenshotsGuideFragments());
                    break;
            }

            return view;
        }

        public override void OnViewCreated(View inflatedView, Bundle savedInstanceState)
        {
            base.OnViewCreated(inflatedView, savedInstanceState);

            _ibClose = inflatedView.FindViewById<ImageButton>(Resource.Id.ibQuickGuideClose);
            _ibPrevious = inflatedView.FindViewById<ImageButton>(Resource.Id.ibQuickGuidePrevious);
            _ibNext = inflatedView.FindViewById<ImageButton>(Resource.Id.ibQuickGuideNext);
            _tvPosition = inflatedView.FindViewById<TextView>(Resource.Id.tvQuickGuidePosition);

            // SetPageIndicator reads _vpGuide and _numItems, so it must run after OnCreateView has
            // set both.
            SetPageIndicator(inflatedView);

            _ibClose.Click += (arg0, arg1) => Dismiss();
            // Previous and next go through OnPositionChangeWithClick, which moves the pager. The
            // pager's PageSelected event then runs OnPositionChange to refresh the buttons and the
            // label.
            _ibPrevious.Click += (s, e) => OnPositionChangeWithClick(Position - 1);
            _ibNext.Click += (s, e) => OnPositionChangeWithClick(Position + 1);
            _vpGuide.PageSelected += (s, e) => OnPositionChange(e.Position);

            _tvPosition.Text = (_position + 1).ToString() + "/" + _numItems.ToString();
            // Runs once with the starting position, normally 0, so the previous button starts
            // disabled and the label reads, for example, "1/6".
            OnPositionChange(Position);
        }

        void SetPageIndicator(View inflatedView)
        {
            _pageIndicator = inflatedView.FindViewById<PageIndicator>(Resource.Id.pageIndicatorQuickGuide);

            // Starts on the pager's current item; after that, OnPositionChange keeps the active
            // dot in step.
            _pageIndicator.ActiveDot = _vpGuide.CurrentItem;
            _pageIndicator.DotCount = _numItems;
            // Dot spacing is 18 on tablets and 20 on phones.
            if (Activity.IsTablet())
            {
                _pageIndicator.DotSpacing = 18;
            }
            else
            {
                _pageIndicator.DotSpacing = 20;
            }

            _pageIndicator.DotDrawable = Activity.Resources.GetDrawable(Resource.Drawable.xamarin_bluedot, null);
        }

        /// <summary>
        /// Records the target and lets the pager scroll there smoothly. The buttons and label are
        /// refreshed when the pager reports the page as selected. Does nothing if the pager has not
        /// been created yet.
        /// </summary>
        void OnPositionChangeWithClick(int value)
        {
            if (_vpGuide == null) return;
            _position = value;
            _vpGuide.SetCurrentItem(value, true);
        }

        /// <summary>
        /// Resets both buttons to enabled and fully opaque, then dims and disables the one at an
        /// end. With 6 pages, value 0 disables previous, value 5 disables next, and value 3 leaves
        /// both enabled. Because of the else-if, a single page at position 0 disables only
        /// previous.
        /// </summary>
        void OnPositionChange(int value)
        {
            _ibNext.Enabled = true;
            _ibPrevious.Enabled = true;
            _ibNext.Alpha = 1f;
            _ibPrevious.Alpha = 1f;
            if (value <= 0)
            {
                _ibPrevious.Enabled = false;
                _ibPrevious.Alpha = 0.5f;
            }
            else if (value >= _numItems - 1)
            {
                _ibNext.Enabled = false;
                _ibNext.Alpha = 0.5f;
            }

            _position = value;
            _tvPosition.Text = (_position + 1).ToString() + "/" + _numItems.ToString();
            _pageIndicator.ActiveDot = _position;
        }

        /// <summary>
        /// Builds the order-list pages: the opening page, the states page, three image pages and,
        /// only if ShowLetsGoGuide is set, a closing page wired to close the guide.
        /// </summary>
        GuideAdapter CreateOrderListFragments()
        {
            var openingFragment = new OpeningGuideFragment();
            var statesFragment = new StatesGuideFragment();

            TwoTitlesImageViewGuideFragment[] fragments = new TwoTitlesImageViewGuideFragment[]
            {
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleStartGuide),
                    Description = Activity.Resources.GetString(Resource.String.descriptionStartGuide),
                    Image = Resource.Drawable.quickguide_bottom_bar,
                    GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Up, 100)
                },
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleTopGuide),
                    Description = Activity.Resources.GetString(Resource.String.descriptionTopGuide),
                    Image = Resource.Drawable.quickguide_bottom_bar,
                },
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleScreenshotGuide),
                    Description = Activity.Resources.GetString(Resource.String.descriptionScreenshotGuide),
                    Image = Resource.Drawable.quickguide_screen_shot
                },
            };

            ClosingGuideFragment closingGuideFragment = CreateClosingGuideFragmentOrIgnore(ShowLetsGoGuide);

            return new GuideAdapter(ChildFragmentManager, GuideType, fragments, openingFragment, statesFragment, closingGuideFragment);
        }

        /// <summary>
        /// Returns null when no closing page is wanted, and the adapter then counts 5 pages instead
        /// of 6.
        /// </summary>
        ClosingGuideFragment CreateClosingGuideFragmentOrIgnore(bool shouldCreate)
        {
            if (!shouldCreate) return null;

            return new ClosingGuideFragment { CloseGuide = PerformCloseClick };
        }

        /// <summary>
        /// Five 3D-view pages, matching the count of 5 that OnCreateView sets for this guide type.
        /// </summary>
        TwoTitlesImageViewGuideFragment[] CreateGestureFragments()
        {
            return new TwoTitlesImageViewGuideFragment[]
            {
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleWelcomeGuide),
                    Description = Activity.Resources.GetString(Resource.String.descriptionStartGuide3D),
                    Image = Resource.Drawable.quickguide_view3d_1p
                },
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleTopGuide3D),
                    Description = Activity.Resources.GetString(Resource.String.descriptionTopGuide3D),
                    Image = Resource.Drawable.quickguide_view3d_1f
                },
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleTransformGuide),
                    Description = Activity.Resources.GetString(Resource.String.descriptionTransformGuide),
                    Image = Resource.Drawable.quickguide_transform,
                    GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Up, 101)
                },
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleRequirementGuide),
                    Description = Activity.Resources.GetString(Resource.String.descriptionRequirementGuide),
                    Image = Resource.Drawable.quickguide_properties,
                    GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Up, 102)
                },
                new TwoTitlesImageViewGuideFragment
                {
                    Title = Activity.Resources.GetString(Resource.String.titleModelGuide3D),
                    Description = Activity.Resources.GetString(Resource.String.descriptionModelGuide3D),
                    Image = Resource.Drawable.quickguide_screenshot,
                    GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Down, 103)
                },
            };
        }

        /// <summary>
        /// Six image-flow pages. The array is sized from _numItems, which OnCreateView sets to 6
        /// before calling this, so indices 0 to 5 are in range.
        /// </summary>
        TwoTitlesImageViewGuideFragment[] CreateImagesAndScreenshotsGuideFragments()
        {
            var images = new TwoTitlesImageViewGuideFragment[_numItems];

            images[0] = new TwoTitlesImageViewGuideFragment
            {
                Title = Activity.Resources.GetString(Resource.String.titleWelcomeGuide),
                Description = Activity.Resources.GetString(Resource.String.descriptionStart2DGuide),
                Image = Resource.Drawable.quickguide_2d_1p,
            };

            images[1] = new TwoTitlesImageViewGuideFragment
            {
                Title = Activity.Resources.GetString(Resource.String.titleFlowGuide),
                Description = Activity.Resources.GetString(Resource.String.descriptionFlowGuide),
                Image = Resource.Drawable.quickguide_2d_1f,
            };

            images[2] = new TwoTitlesImageViewGuideFragment
            {
                Title = Activity.Resources.GetString(Resource.String.titleTextureGuide2D),
                Description = Activity.Resources.GetString(Resource.String.descriptionTextureGuide2D),
                Image = Resource.Drawable.quickguide_2d_2,
                GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Up, 104),
                LeftDescriptionType = LeftDescriptionType.Drawings
            };

            images[3] = new TwoTitlesImageViewGuideFragment
            {
                Title = Activity.Resources.GetString(Resource.String.titleSwitchGuideFlow),
                Description = Activity.Resources.GetString(Resource.String.descriptionSwitchGuideFlow),
                Image = Resource.Drawable.quickguide_2d_3,
                GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Up, 105),
                LeftDescriptionType = LeftDescriptionType.Arrows
            };

            images[4] = new TwoTitlesImageViewGuideFragment
            {
                Title = Activity.Resources.GetString(Resource.String.titleTextureSwapGuide2D),
                Description = Activity.Resources.GetString(Resource.String.descriptionTextureSwapGuide2D),
                Image = Resource.Drawable.quickguide_flow,
                GuideArrow = new ValueTuple<TwoTitlesImageViewGuideFragment.GuideArrowType, int>(TwoTitlesImageViewGuideFragment.GuideArrowType.Down, 106)
            };

            images[5] = new TwoTitlesImageViewGuideFragment
            {
                Title = Activity.Resources.GetString(Resource.String.titleRevertFlowGuide),
                Description = Activity.Resources.GetString(Resource.String.descriptionRevertFlowGuide),
                Image = Resource.Drawable.quickguide_screenshot_flow_view
            };

            return images;
        }

        /// <summary>
        /// Removes this guide from PopupStateHandler and releases the orientation lock that
        /// OnResume applies on phones.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            PopupStateHandler.RemovePopup(this);
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Unspecified;
        }

        /// <summary>
        /// Lets the closing page reuse the close button's click, so closing from there goes through
        /// the same Dismiss handler.
        /// </summary>
        public void PerformCloseClick()
        {
            _ibClose.PerformClick();
        }

        /// <summary>
        /// Public way to refresh the buttons, label and dots for a given page without moving the
        /// pager.
        /// </summary>
        public void OnGuidePositionChange(int position)
        {
            OnPositionChange(position);
        }
    }
}
