/*
 * Runs the case list screen: it puts the list in a child fragment, passes search input to it, and
 * opens a case's details beside the list on tablets or full screen on phones. Cases arrive through
 * a download handler built from CaseManager and UserManager. Its per-case callbacks are moved to
 * the main thread and turned into create, update or delete calls on the list fragment. A pending
 * notification case id kept by the application is opened after each resume and after each
 * download. The handlers attached in OnCreateView are detached in OnDestroyView, and the download
 * is cancelled there.
 */
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.Services;
using CommunicateApp.Droid.UI.Activities;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Custom;
using CommunicateApp.Droid.UI.Fragments.Dialogs;
using CommunicateApp.Droid.UI.Fragments.Guides;
using CommunicateApp.Droid.UI.Fragments.OrderItem;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Threading.Tasks;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.Droid.Shared;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.Managers;
using static Android.Widget.EditText;
using static AndroidX.Core.App.ActivityCompat;
using static AndroidX.Core.Content.PermissionChecker;

namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public class OrderListMainFragment : BaseFragment, IOrderListInteraction, ISearchChangedListener, IOrdersDownloader, IOnRequestPermissionsResultCallback
    {
        private CaseManager _caseManager;
        private UserManager _userManager;
        private ICaseDownloader _caseDownloader;

        /// <summary>
        /// The search field. Its text reaches the list through OnTextChanged, and Reset clears it
        /// on every resume and after each download.
        /// </summary>
        private Custom.ClearSearchText _clearSearchText;
        private OrderListFragment _orderListFragment;
        private OrderItemFragment _orderItemFragment;

        private View _separatorView;
        private View _orderListHolderRelativeLayout;

        /// <summary>
        /// The container id that receives the phone list and the tablet details; both branches of
        /// InitViews assign the same id.
        /// </summary>
        private int _mainFragmentLayoutId;

        /// <summary>
        /// Set only on tablets in InitViews. On phones it stays null, so RevealLeftPanel is meant
        /// for tablets.
        /// </summary>
        public FrameLayout TabletLeftPanel { get; private set; }
        /// <summary>
        /// On tablets this must be assigned before OnCreateView, because InitViews moves the list
        /// holder into it and adds it to the left panel.
        /// </summary>
        public View NavigationLayout { get; set; }
        /// <summary>
        /// Set to true by ShowOrderItem when a case's details are shown.
        /// </summary>
        public bool IsOrderSelected { get; private set; }

        /// <summary>
        /// The managers and the download handler are set up before InitViews and
        /// CreateOrderListFragment, which rely on them. FiltersUpdated is assigned, which replaces
        /// any earlier handler, while CaseUpdated is added to with +=.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var inflatedView = inflater.Inflate(Resource.Layout.OrderListMainFragment, container, false);

            _caseManager = CaseManager.Instance;
            _userManager = UserManager.Instance;
            _caseManager.FiltersUpdated = OnFiltersUpdated;
            _caseManager.CaseUpdated += UpdateCaseWithId;
            _caseDownloader = HandlersFactory.CreateCasesDownloadHandler(_caseManager, _userManager);

            InitViews(inflatedView);
            CreateOrderListFragment();

            // The guide flag is turned off on every launch except the very first one, so
            // ShowHelpCenterIfNeeded can only show the guide then.
            if (!VersionTracking.IsFirstLaunchEver)
            {
                UserSettingsManager.Instance!.NeedShowGuide = false;
            }

            // The method is async void and is not awaited, so the view is returned before any
            // dialog is shown.
            ShowUcDialogAndHelpCenterIfNeed();
            return inflatedView;
        }

        public override void InitLocalizedResources()
        {
            _clearSearchText.SearchHint = ResourceContext.GetString(Resource.String.filter_search_hint);
        }

        private void OnFiltersUpdated()
        {
            _orderListFragment.RefreshOrderList();
        }

        /// <summary>
        /// The focus listener is attached here and removed in OnPause. Each resume resets the
        /// search, refreshes the list and retries the pending notification case.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            _clearSearchText.SetFocusChangedListener(this);

            ResetFilters();
            _orderListFragment.RefreshOrderList();

            OpenNotificationCase();
            ShowIfNeedBanner();
        }

        private void ShowIfNeedBanner()
        {
            if (!EndOfLifeService.Instance.NeedShowBanner())
            {
                return;
            }

            if (Activity is MainActivity mainActivity)
            {
                mainActivity.ShowHideBanner(true);
            }
        }

        /// <summary>
        /// After the await, the fragment may have lost its activity, so it returns early. When the
        /// UC dialog is shown, the help center waits until that dialog is dismissed.
        /// </summary>
        private async void ShowUcDialogAndHelpCenterIfNeed()
        {
            bool needShowUcDialog = await EndOfLifeService.Instance.NeedShowUcDialog();

            if (Activity == null)
            {
                return;
            }

            if (needShowUcDialog)
            {
                ShowUniteCloudDialogPhone();
            }
            else
            {
                ShowHelpCenterIfNeeded();
            }
        }

        /// <summary>
        /// Dismissing the dialog records it as shown and then moves on to the help center check.
        /// </summary>
        private void ShowUniteCloudDialogPhone()
        {
            UniteCloudDialogFragment ucFragment = new UniteCloudDialogFragment()
            {
                OnDialogDismissed = () => {
                    EndOfLifeService.Instance.MarkUcDialogShown();
                    ShowHelpCenterIfNeeded();
                }
            };

            ucFragment.Show(Activity.SupportFragmentManager, "UniteCloudDialog");
        }

        /// <summary>
        /// The help center opens as a modal general guide. Dismissing it turns the guide flag off
        /// so that it is not offered again.
        /// </summary>
        private void ShowHelpCenterIfNeeded()
        {
            if (UserSettingsManager.Instance.NeedShowGuide)
            {
                HelpCenterFragment helpCenterFragment = new HelpCenterFragment()
                {
                    GuideType = GuideType.General,
                    IsModal = true,
                    OnDialogDismissed = () => {
                        UserSettingsManager.Instance.NeedShowGuide = false;
                    }
                };

                helpCenterFragment.Show(Activity, Activity.IsTablet());
            }
        }

        /// <summary>
        /// Invisible hides the panel and separator but keeps their layout space.
        /// </summary>
        public void RevealLeftPanel(bool show)
        {
            TabletLeftPanel.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
            _separatorView.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// A manual refresh first drops any pending notification id, so the end of the download
        /// does not open that case.
        /// </summary>
        public void OnRefresh()
        {
            MyApplication.Instance.DelayedNotification = null;
            DownloadOrders(DownloadType.All);
        }

        public void RefreshOrders()
        {
            _orderListFragment?.RefreshOrderList();
        }

        /// <summary>
        /// Ignored while a download is running. Old cases are deleted before the download starts.
        /// The returned task is not awaited, so errors are handled inside DownloadOrdersAsync.
        /// </summary>
        public void DownloadOrders(DownloadType downloadType)
        {
            if (_caseDownloader.InProgress)
            {
                return;
            }

            CaseManager.Instance.DeleteCasesOlderThanCurrentCutoff();
            DownloadOrdersAsync(downloadType);
        }

        private async Task DownloadOrdersAsync(DownloadType downloadType)
        {
            try
            {
                // The first callback turns on the refresh indicator. The second one receives each
                // case change and is posted to the main thread, because it updates fragments and
                // views.
                await _caseDownloader.Download(downloadType, () => { _orderListFragment.Refreshing = true; }, caseUpdateInfo => {
                    MainThread.BeginInvokeOnMainThread(() => {
                        switch (caseUpdateInfo.UpdateType)
                        {
                            case CaseUpdateType.New:
                                _orderListFragment.CreateCaseWithId(caseUpdateInfo.CaseId);
                                break;
                            case CaseUpdateType.Deleted:
                                DeleteCaseWithId(caseUpdateInfo.CaseId);
                                break;
                            case CaseUpdateType.Updated:
                                UpdateCaseWithId(caseUpdateInfo.CaseId);
                                break;
                        }
                    });
                });
            }
            catch (Exception ex)
            {
                // A failure is reported only when the fragment is still attached and the error is
                // not a cancellation.
                if (IsAdded && !ex.IsCancelationType())
                {
                    Activity?.ShowMessageError(Resource.String.title_information, ex.Parse(Activity));
                }
            }
            finally
            {
                // These steps run whether the download succeeded, failed or was cancelled. The
                // indicator is stopped, the search is reset and the list is refreshed.
                _orderListFragment.Refreshing = false;
                ResetFilters();
                _orderListFragment.RefreshOrderList();

                // A pending notification id that is still unknown locally after the download is
                // dropped before OpenNotificationCase runs.
                bool isKnownLocally = _caseManager.TryGetCaseById(MyApplication.Instance.DelayedNotification, true).HasValue;

                if (!isKnownLocally) {
                    MyApplication.Instance.DelayedNotification = null;
                }

                OpenNotificationCase();
            }
        }

        /// <summary>
        /// Returns false for an id that is unknown or belongs to a hidden case. Otherwise it shows
        /// the case without forcing a reload and returns true.
        /// </summary>
        public bool OpenCase(string orderId)
        {
            Case? order = CaseManager.Instance.TryGetCaseById(orderId, true);

            if (!order.HasValue) {
                return false;
            }

            if (order.Value.IsHidden) {
                return false;
            }

            ShowOrderItem(order.Value.Id, false);
            return true;
        }

        /// <summary>
        /// If the pending case is not known locally, a full download is started and false is
        /// returned. Once that download finishes, this method is called again.
        /// </summary>
        public bool OpenNotificationCase()
        {
            if (MyApplication.Instance.HasNotification)
            {
                string notificationOrderId = MyApplication.Instance.DelayedNotification;

                Case? caseItem = _caseManager.TryGetCaseById(notificationOrderId, true);

                if (!caseItem.HasValue)
                {
                    DownloadOrders(DownloadType.All);
                    return false;
                }

                if (Activity != null && !Activity.IsTablet())
                {
                    // PopBackStack only queues a pop, so the count does not change while the loop
                    // runs, and one pop is queued for each entry.
                    for (int i = 0; i < Activity.SupportFragmentManager.BackStackEntryCount; i++)
                    {
                        Activity.SupportFragmentManager.PopBackStack();
                    }
                }

                return OpenCase(notificationOrderId);
            }

            return false;
        }
        
        /// <summary>
        /// Modals of the open details are dismissed first, then every back stack entry of the
        /// activity is popped.
        /// </summary>
        public void DismissFragments(bool animated)
        {
            _orderItemFragment?.DismissModals(animated);

            for (int i = 0; i < Activity.SupportFragmentManager.BackStackEntryCount; i++) 
            {
                Activity.SupportFragmentManager.PopBackStack();
            }
        }

        /// <summary>
        /// On tablets the list holder is removed from its parent before it is added to the
        /// navigation container, because a view with a parent cannot be added elsewhere.
        /// NavigationLayout is then placed in the left panel.
        /// </summary>
        private void InitViews(View inflaterView)
        {
            _clearSearchText = inflaterView.FindViewById<Custom.ClearSearchText>(Resource.Id.clear_search_text);
            _orderListHolderRelativeLayout = inflaterView.FindViewById<RelativeLayout>(Resource.Id.order_list_holder_layout);
            _separatorView = inflaterView.FindViewById(Resource.Id.separator_view);

            if (Activity.IsTablet())
            {
                _mainFragmentLayoutId = Resource.Id.rl_main_content_phone;
                _separatorView.BringToFront();

                TabletLeftPanel = inflaterView.FindViewById<FrameLayout>(Resource.Id.left_panel_holder);

                var parent = (ViewGroup)_orderListHolderRelativeLayout.Parent;
                parent.RemoveView(_orderListHolderRelativeLayout);
                NavigationLayout.FindViewById<FrameLayout>(Resource.Id.navigation_router_container).AddView(_orderListHolderRelativeLayout);

                TabletLeftPanel.AddView(NavigationLayout);
                
                NavigationLayout.FindViewById<TextView>(Resource.Id.txtViewBackToOrders).Text = Resources.GetString(Resource.String.title_cases);
            }
            else 
            {
                _mainFragmentLayoutId = Resource.Id.rl_main_content_phone;
            }
        }

        /// <summary>
        /// Also cancels any comment being written in the details, but only while the details are
        /// visible.
        /// </summary>
        public void HideKeyboard() 
        {
            Activity?.HideKeyboard();

            if (_orderItemFragment != null && _orderItemFragment.IsVisible)
            {
                _orderItemFragment.CancelComment(); 
            }
        }

        /// <summary>
        /// On tablets the holder is made visible and the list goes into rl_main_content; on phones
        /// it goes into the main container id. Both cases are added to the back stack.
        /// </summary>
        private void CreateOrderListFragment()
        {
            var transaction = ChildFragmentManager.BeginTransaction();
            _orderListFragment = new OrderListFragment();

            if (Activity.IsTablet())
            {
                _orderListHolderRelativeLayout.Visibility = ViewStates.Visible;
                transaction.Add(Resource.Id.rl_main_content, _orderListFragment);
            }
            else
            {
                transaction.Add(_mainFragmentLayoutId, _orderListFragment);
            }
            
            transaction.AddToBackStack(null).Commit();
        }

        private void ShowOrderItemFragment(string orderId)
        {
            // On tablets the details go beside the list, which stays in the left panel. On phones
            // they are shown full screen from the activity.
            _orderItemFragment = new OrderItemFragment(_orderListFragment, this) {
                CaseId = orderId
            };

            if (Activity.IsTablet())
            {
                ChildFragmentManager.BeginTransaction()
                    .Replace(_mainFragmentLayoutId, _orderItemFragment)
                    .SetTransition(FragmentTransaction.TransitFragmentFade)
                    .AddToBackStack(null)
                    .Commit();
            }
            else
            {
                _orderItemFragment.ShowFullScreen(Activity);
            }
        }

        /// <summary>
        /// Only gaining focus is passed on, and only when the details are visible.
        /// </summary>
        public void OnFocusChanged(bool hasFocus) 
        {
            if (_orderItemFragment != null && _orderItemFragment.IsVisible && hasFocus) 
            {
                _orderItemFragment.OnFocusChanged();
            }
        }

        public void OnTextChanged(string text)
        {
            _orderListFragment.OnSearchTextChanged(text);
        }
        
        /// <summary>
        /// The download is cancelled before the list and CaseManager are reset, so it stops adding
        /// cases to the list that is being cleared.
        /// </summary>
        public void Clear()
        {
            _caseDownloader.Cancel();
            _orderListFragment.Clear();
            CaseManager.Instance.Reset();
        }

        public void ShowFullScreenImage(ImageView imageView)
        {
            _orderItemFragment.ShowFullScreenImage(imageView);
        }

        /// <summary>
        /// The case is marked read even when its details are already open. The same case is not
        /// reopened unless forceReload is set. Showing a case drops the pending notification id,
        /// clears search focus and hides the keyboard.
        /// </summary>
        public void ShowOrderItem(string orderId, bool forceReload)
        {
            CaseManager.Instance.SetCaseAsRead(orderId, true);

            if (!forceReload)
            {
                string openedFragmentOrderId = _orderItemFragment?.CaseId ?? null;

                if (openedFragmentOrderId?.Equals(orderId) ?? false)
                {
                    return;
                }
            }

            MyApplication.Instance.DelayedNotification = null;
            IsOrderSelected = true;
            _clearSearchText.ClearFocus();
            HideKeyboard();
            ShowOrderItemFragment(orderId);
        }

        /// <summary>
        /// Returns true only when it minimized a full-screen 3D model. Nothing is done while the
        /// help center occupies the activity's content container.
        /// </summary>
        public bool Minimize3DModelViewIfVisible()
        {
            bool isFull3D = _orderItemFragment?.IsFull3D == true;
            bool shownHelpCenter = Activity.SupportFragmentManager.FindFragmentById(Android.Resource.Id.Content) is HelpCenterFragment;

            if (isFull3D && !shownHelpCenter)
            {
                _orderItemFragment.MinimizeModel(true);
                return true;
            }

            return false;
        }

        private void ResetFilters()
        {
            _clearSearchText.Reset();
        }

        /// <summary>
        /// The focus listener is detached here, matching where OnResume attached it.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            OnFocusChanged(false);

            _clearSearchText.SetFocusChangedListener(null);
        }

        /// <summary>
        /// Clears FiltersUpdated and unsubscribes from CaseUpdated, which OnCreateView set, so
        /// CaseManager stops calling into a destroyed view. The download is then cancelled and its
        /// handler disposed.
        /// </summary>
        public override void OnDestroyView()
        {
            _caseManager.FiltersUpdated = null;
            _caseManager.CaseUpdated -= UpdateCaseWithId;
            _caseDownloader.Cancel();
            ((IDisposable)_caseDownloader).Dispose();

            base.OnDestroyView();
        }

        private void UpdateCaseWithId(string caseId)
        {
            _orderListFragment.UpdateCaseWithId(caseId);
        }

        /// <summary>
        /// The row is removed first, and the details are closed if they show the deleted case.
        /// </summary>
        private void DeleteCaseWithId(string orderId)
        {
            _orderListFragment.DeleteCaseWithId(orderId);
            CloseOrderItemIfNeed(orderId);
        }

        /// <summary>
        /// Acts only when the open details belong to the deleted case. On tablets the details
        /// fragment is removed. On phones every back stack entry is popped. Clearing the reference
        /// afterwards means later checks treat no details as open.
        /// </summary>
        private void CloseOrderItemIfNeed(string orderId)
        {
            if (_orderItemFragment?.CaseId != orderId)
            {
                return;
            }

            _orderItemFragment?.DestroyCommentComposer();
            _orderItemFragment?.DismissModals(true);

            if (Activity.IsTablet())
            {
                ChildFragmentManager.BeginTransaction()
                    .Remove(_orderItemFragment)
                    .Commit();
            }
            else
            {
                for (int i = 0; i < Activity.SupportFragmentManager.BackStackEntryCount; i++)
                {
                    Activity.SupportFragmentManager.PopBackStack();
                }
            }

            _orderItemFragment = null;
        }
    }
}
