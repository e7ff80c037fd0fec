/*
 * Shows a list of filters backed by a FiltersViewModel. Each view creation builds a new view model
 * and binds it to the adapter. When the view model reports a change, the adapter is refreshed and
 * the host-supplied notification view is shown if any filter is selected. The back button forwards
 * to the OnBack callback.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.UI.Adapters;
using Java.Util;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared.ViewModels;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.DataStructures;

namespace CommunicateApp.Droid.UI.Fragments
{
    public class FiltersFragment : BaseFragment
    {
        /// <summary>
        /// Null until OnCreateView runs Initialize, so the NotificationView setter can only be used
        /// after the view exists.
        /// </summary>
        public FiltersViewModel FiltersViewModel;
        public Action OnBack { get; set; }

        private View _inflatedView;
        private RecyclerView _filtersRecycler;
        private FiltersAdapter _filtersAdapter;
        private AndroidX.AppCompat.Widget.AppCompatImageButton _backButton;
        private TextView _filterByTextView;
        private FrameLayout _notificationView;

        /// <summary>
        /// The host assigns this view. Its visibility is synced immediately and again on every
        /// filter change, so it must be set before the first change arrives.
        /// </summary>
        public FrameLayout NotificationView
        {
            get => _notificationView;
            set
            {
                _notificationView = value;
                _notificationView.Visibility = FiltersViewModel.AnySelected ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _inflatedView = inflater.Inflate(Resource.Layout.fragment_filter, container, false);
            Initialize();
            return _inflatedView;
        }

        private void Initialize()
        {
            FiltersViewModel = new FiltersViewModel();
            _filtersRecycler = _inflatedView.FindViewById<RecyclerView>(Resource.Id.filters_recycler);
            _backButton = _inflatedView.FindViewById<AppCompatImageButton>(Resource.Id.backButton);
            _filterByTextView = _inflatedView.FindViewById<TextView>(Resource.Id.filterByText);
            _filtersAdapter = new FiltersAdapter(ResourceContext, FiltersViewModel);
            _filtersRecycler.SetLayoutManager(new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Vertical });
            _filtersRecycler.SetAdapter(_filtersAdapter);
            _filtersRecycler.SetItemAnimator(new DefaultItemAnimator());
            // The view model calls back with a reload flag, which is passed through to the
            // adapter.
            FiltersViewModel.CollectionChanged = FiltersChanged;
            _backButton.Click += OnBackClick;
        }

        /// <summary>
        /// The adapter gets the current ResourceContext and a full refresh, so existing rows redraw
        /// with the new strings.
        /// </summary>
        public override void InitLocalizedResources()
        {
            _filterByTextView.Text = ResourceContext.Resources.GetString(Resource.String.filterBy);
            _filterByTextView.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.filterHeader);
            _filterByTextView.SetTypeface(Android.Graphics.Typeface.Serif, Android.Graphics.TypefaceStyle.Normal);
            _filtersAdapter.ResourceContext = ResourceContext;
            _filtersAdapter.NotifyDataSetChanged();
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            OnBack?.Invoke();
        }

        private void FiltersChanged(bool reload)
        {
            _filtersAdapter.Update(reload);
            // Visible while at least one filter is selected, hidden otherwise.
            NotificationView.Visibility = FiltersViewModel.AnySelected ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Disposes the view model created in Initialize and detaches the back-button handler.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            FiltersViewModel.Dispose();
            _backButton.Click -= OnBackClick;
        }
    }
}
