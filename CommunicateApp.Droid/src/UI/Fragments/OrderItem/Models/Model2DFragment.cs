/*
 * Shows a case's attachments as swipeable pages, with a horizontal row of dots below them that
 * marks the current page. OnCreateView inflates the layout and wires the pager and the dot list
 * together. Setting Case then builds the pager adapter from the case's attachment set and resets
 * the dots. Each page change moves the active dot. Case has to be set after the view exists,
 * because its setter uses the pager and the indicator created in OnCreateView.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.Droid.Shared;
using LanlaZa.Mobile.Droid.Shared.Adapters;
using LanlaZa.Mobile.Droid.Shared.UI;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.HttpHandling.Models;
using LanlaZa.Mobile.Managers;
using static LanlaZa.Mobile.Droid.Shared.UI.Fragments.FragmentPresenterExtensions;
using Android.Graphics;
using LanlaZa.Mobile.ThreeD.Handlers;
using Android.App;
using Android.Animation;
using Android.OS;
using Android.Views.Animations;
using AndroidX.ViewPager.Widget;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Models
{
    public class Model2DFragment : AndroidX.Fragment.App.Fragment
    {
        private ViewPager _viewPager;
        private RecyclerView _pageIndicator;
        private PageIndicatorAdapter _indicatorAdapter;
        private LinearLayoutManager _indicatorLayoutManager;

        private SortedSet<AttachmentInfo> _attachments;
        private Case _case;
        public Case Case
        {
            get { return _case; }
            set
            {
                _case = value;
                // If the assigned case is null, this line throws before the pager is touched.
                _attachments = _case.AttachmentInfo;
                SetupViewPager();
            }
        }

        public Action<CustomOptions> AddImageToPatient;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var inflatedView = inflater.Inflate(Resource.Layout.fragment_2d, container, false);
            Initialize(inflatedView);
            return inflatedView;
        }

        private void Initialize(View inflatedView)
        {
            _viewPager = inflatedView.FindViewById<ViewPager>(Resource.Id.vpSlider);

            _pageIndicator = inflatedView.FindViewById<RecyclerView>(Resource.Id.rvIndicator);
            // The snap helper makes a fling on the dot row settle on a single dot instead of
            // stopping between positions.
            new LinearSnapHelper().AttachToRecyclerView(_pageIndicator);
            _indicatorLayoutManager = new LinearLayoutManager(Context)
            {
                Orientation = LinearLayoutManager.Horizontal
            };
            _indicatorAdapter = new PageIndicatorAdapter();
            _pageIndicator.SetLayoutManager(_indicatorLayoutManager);
            _pageIndicator.SetAdapter(_indicatorAdapter);

            _viewPager.PageSelected += (object sender, ViewPager.PageSelectedEventArgs e) =>
            {
                var updatedCurrentPosition = _viewPager.CurrentItem;
                // Skips the indicator update when it already marks this page, so a repeated report
                // of the same position causes no redraw.
                if (updatedCurrentPosition == _indicatorAdapter.ActiveDot)
                {
                    return;
                }
                _indicatorAdapter.Update(updatedCurrentPosition);
            };
        }

        private void SetupViewPager()
        {
            _viewPager.Adapter = new ImageSliderAdapter(Activity, _attachments) { OnFullScreen = (IOnFullScreen)Activity };
            // Passes position 0 and the attachment count, so every new case restarts the dots at
            // the first page. For example, 4 attachments give four dots with the first one active.
            _indicatorAdapter.Update(0, _attachments.Count);
        }

        /// <summary>
        /// The cast relies on the adapter set by SetupViewPager. Before Case is assigned, Adapter
        /// is null and this call throws.
        /// </summary>
        public void RefreshSliderAdapter()
        {
            ((ImageSliderAdapter)_viewPager.Adapter).NotifyDataSetChanged();
        }
        public void SetTranslationY(int translationY)
        {
            // SetY places the pager at an absolute Y inside its parent rather than setting its
            // TranslationY property.
            _viewPager.SetY(translationY);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // After this, setting Case or calling RefreshSliderAdapter fails until OnCreateView
            // runs again, because both use the cleared pager.
            _attachments = null;
            _viewPager = null;
        }
    }
}
