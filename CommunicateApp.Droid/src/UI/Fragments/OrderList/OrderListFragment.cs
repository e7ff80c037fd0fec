/*
 * Shows cases in an EmptyRecyclerView with an empty-state text, pull-to-refresh and search, and
 * keeps the adapter in step with Managers.CaseManager through per-id create, update and delete
 * calls. Refresh, hiding the keyboard and opening a case are handed to the parent fragment, cast
 * to IOrderListInteraction. Views are found in OnCreateView and the adapter is built in
 * OnViewCreated, so the list methods and InitLocalizedResources need OnViewCreated to have run.
 * Full refreshes regroup cases with CaseHelper.ToGroups and, on tablets, show the selected case
 * again.
 */
using CommunicateApp.Droid.UI.Custom.Recycler;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using CommunicateApp.Droid.UI.Custom;
using CommunicateApp.Droid.UI.Fragments.CaseOverview.OrderList.Adapters;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.DataStructures.Case;
using System;
using LanlaZa.Mobile.Apps.Shared.Models;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.Devices;
using CommunicateApp.Droid;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using Managers = LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public class OrderListFragment : BaseFragment, View.IOnTouchListener, IOnCaseUpdates
    {
        private EmptyRecyclerView _emptyRecyclerView;
        private ListSwipeRefreshLayout _swipeRefreshLayout;

        private OrderListAdapter _orderListAdapter;

        private IOrderListInteraction _orderInteraction;
        private TextView _emptyTextView;


        /// <summary>
        /// Both accessors check for a null layout. Before the views exist, the getter returns false
        /// and the setter does nothing.
        /// </summary>
        public bool Refreshing
        {
            get
            {
                return _swipeRefreshLayout != null && _swipeRefreshLayout.Refreshing;
            }
            set
            {
                if (_swipeRefreshLayout != null)
                {
                    _swipeRefreshLayout.Refreshing = value;
                }
            }
        }

        #region UI Lifecycle Methods

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Rebinds every row so that each row reflects the new configuration.
            _orderListAdapter.NotifyDataSetChanged();
        }

        #endregion

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_orderlist, container, false);
            InitViews(view);
            return view;
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            SetRecyclerView(view);
        }

        private void InitViews(View view)
        {
            _swipeRefreshLayout = view.FindViewById<ListSwipeRefreshLayout>(Resource.Id.refresher);
            _swipeRefreshLayout.SetColorSchemeResources(Resource.Color.logo);
            // The handler reads _orderInteraction when the refresh happens, not when it is
            // attached, so the assignment a few lines below is in place by then.
            _swipeRefreshLayout.Refresh += (s, e) => _orderInteraction.OnRefresh();

            _emptyRecyclerView = view.FindViewById<EmptyRecyclerView>(Resource.Id.recycler);

            // The parent fragment must implement IOrderListInteraction. Otherwise this is null,
            // and refresh, touch and case opening have nothing to call.
            _orderInteraction = ParentFragment as IOrderListInteraction;
        }

        public override void InitLocalizedResources()
        {
            // _emptyTextView and the adapter are created in SetRecyclerView, so this must run
            // after OnViewCreated.
            _emptyTextView.Text = ResourceContext.GetString(Resource.String.open_cases_empty_string);
            _orderListAdapter.ResourceContext = ResourceContext;
            _orderListAdapter.NotifyDataSetChanged();
        }

        private void SetRecyclerView(View view)
        {

            // OpenCaseDetail is passed to the adapter as the row callback, so a tapped case is
            // opened through the parent's ShowOrderItem.
            _orderListAdapter = new OrderListAdapter(ResourceContext, Managers.CaseManager.Instance, OpenCaseDetail);
            _emptyTextView = view.FindViewById<TextView>(Resource.Id.empty);
            _emptyRecyclerView.SetEmptyView(_emptyTextView);

            _emptyRecyclerView.SetClipToPadding(false);
            // OnTouch returns false, so a touch hides the keyboard but is not consumed, and the
            // list still scrolls.
            _emptyRecyclerView.SetOnTouchListener(this);
            _emptyRecyclerView.SetAdapter(_orderListAdapter);
            _emptyRecyclerView.AddItemDecoration(new VerticalSpaceItemDecoration());
            _emptyRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity) { Orientation = LinearLayoutManager.Vertical });
        }

        public void RefreshOrderList()
        {
            // Replaces the whole list with the manager's FilteredCases, grouped by
            // CaseHelper.ToGroups.
            var caseGroups = CaseHelper.ToGroups(Managers.CaseManager.Instance.FilteredCases);
            _orderListAdapter.SetCases(caseGroups);
            ShowSelectedCaseIfNeed();
        }

        public void CreateCaseWithId(string newCaseId)
        {
            // A case already in the adapter is ignored, so repeating the create call adds no
            // duplicate row.
            if (_orderListAdapter.GetCaseById(newCaseId) != null)
            {
                return;
            }

            var caseToCreate = Managers.CaseManager.Instance.TryGetCaseById(newCaseId, false);

            // A case is added only when the manager has it and it matches the current search, so
            // the list never shows a row the active search would hide.
            if (caseToCreate == null || !CaseHelper.MatchedToSearch(caseToCreate.Value))
            {
                return;
            }

            _orderListAdapter.AddCaseToGroup(caseToCreate.Value);
        }

        public void UpdateCaseWithId(string caseId)
        {
            var orderToUpdate = _orderListAdapter.GetCaseById(caseId);

            // An update is applied only to a listed row. The row is removed and then re-added when
            // the new data matches the search, so its group and position follow the new data.
            if (orderToUpdate != null)
            {
                _orderListAdapter.RemoveCaseFromGroup(caseId);

                var updatedOrder = Managers.CaseManager.Instance.TryGetCaseById(caseId, false);

                // If the manager no longer has the case, or it no longer matches the search, the row
                // stays removed.
                if (updatedOrder == null || !CaseHelper.MatchedToSearch(updatedOrder.Value))
                {
                    return;
                }

                _orderListAdapter.AddCaseToGroup(updatedOrder.Value);
            }
        }

        public void DeleteCaseWithId(string orderId)
        {
            _orderListAdapter.RemoveCaseFromGroup(orderId);
        }

        public void Clear()
        {
            _orderListAdapter.Clear();
        }

        private void ScrollToTopPosition()
        {
            // To ensure that recyclerView was layout because notifyItemRangeInserted() processed asynchronously.
            _emptyRecyclerView.PostDelayed(() =>
            {
                _emptyRecyclerView.SmoothScrollToPosition(0);
            }, 1000);
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            _orderInteraction.HideKeyboard();
            return false;
        }

        public void OnSearchTextChanged(string searchQuery)
        {
            // Asks the manager to filter by the query and then replaces every group, the same way
            // RefreshOrderList does.
            var caseGroups = CaseHelper.ToGroups(Managers.CaseManager.Instance.FilterCases(searchQuery));
            _orderListAdapter.SetCases(caseGroups);
            ShowSelectedCaseIfNeed();
        }

        private void ShowSelectedCaseIfNeed()
        {
            // Only tablets with a selected id reopen the case, with forceReload false, so the
            // detail shown beside the list follows the selection after a rebuild.
            if (Microsoft.Maui.Devices.DeviceInfo.Idiom == DeviceIdiom.Tablet && !string.IsNullOrWhiteSpace(_orderListAdapter.CaseSelectedId))
                _orderInteraction.ShowOrderItem(_orderListAdapter.CaseSelectedId, false);
        }

        public void OpenCaseDetail(string orderId, bool forceReload = false)
        {
            _orderInteraction.ShowOrderItem(orderId, forceReload);
        }
    }
}
