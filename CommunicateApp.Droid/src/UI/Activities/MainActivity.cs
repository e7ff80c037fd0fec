/*
 * Hosts the main screen. It has a side menu drawer, a filters drawer, an end-of-life banner and
 * the fragments for orders, patient creation, settings and help center. Menu choices go through
 * Navigate, which keeps a stack of menu entries. SelectMenu then updates the chrome in
 * UpdateStates and swaps fragments in ManageFragment. A one-shot _onFocused action runs the next
 * time the window regains focus; lifecycle callbacks set or clear it to start or finish a
 * re-login. Language changes, user updates and push notifications refresh the texts and dialogs in
 * place.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Java.Lang;
using Google.Android.Material.Navigation;
using System.Collections.Generic;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.DrawerLayout.Widget;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Fragments;
using CommunicateApp.Droid.UI.Fragments.OrderItem;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using Microsoft.Maui.ApplicationModel;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.DataStructures;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Droid.Shared.UI.Activities;
using CommunicateApp.Droid.UI.Activities;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Mobile.Managers;
using AndroidX.Core.Content;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.Services;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using static LanlaZa.Mobile.Droid.Shared.UI.Fragments.FragmentPresenterExtensions;
using static LanlaZa.Mobile.Droid.Shared.Dialogs.InteractionDialog;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace CommunicateApp.Droid.UI.Activities
{
    [Activity(Theme = "@style/AppTheme", WindowSoftInputMode = SoftInput.AdjustNothing, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Locale)]
    public partial class MainActivity : FragmentActivity, IOnFullScreen, ActivityCompat.IOnRequestPermissionsResultCallback
    {
        /// <summary>
        /// Request code sent with the POST_NOTIFICATIONS permission request;
        /// OnRequestPermissionsResult does not check it.
        /// </summary>
        private const int RequestNotificationId = 1001;

        /// <summary>
        /// Menu entries in visit order; the top entry is the screen on display. ConfigureMenu
        /// pushes OrderList during OnCreate, so later Peek calls find at least one entry.
        /// </summary>
        private Stack<MenuEnum> _navigation;
        private Fragment _currentFragment;
        private OrderListMainFragment _orderListMainFragment;
        private CreatePatientFragment _createPatientFragment;
        private Fragments.Settings.SettingsFragment _settingsFragment;
        private Fragments.Guides.HelpCenterFragment _helpCenterFragment;
        private LanlaZa.Mobile.Droid.Shared.UI.Fragments.LockScreenFragment _lockScreenFragment;
        private FiltersFragment _filtersFragment;

        private DrawerLayout _menuDrawer;
        private DrawerLayout _filtersDrawer;
        private AppCompatImageButton _menuButton;
        private AppCompatImageButton _filtersButton;
        private AppCompatImageButton _closeBannerButton;
        private RelativeLayout _filtersView;
        private NavigationView _menuNavigationView;
        private NavigationView _filtersNavigationView;
        private TextView _navigationTitle;

        private RelativeLayout _logoutView;
        private RecyclerView _menuListView;
        private SideMenuAdapter _menuAdapter;
        private View _contentView;

        private RelativeLayout _navigationBar;
        private ImageView _userLogo;
        private TextView _userName;
        private TextView _companyName;
        private TextView _logoutTextView;

        /// <summary>
        /// One-shot action consumed by OnWindowFocusChanged: it runs once on the next focus gain
        /// and is then cleared.
        /// </summary>
        private Action _onFocused;
        private List<SideMenuModel> _itemsMenu;

        private View _banner;
        private TextView _bannerText;

        /// <summary>
        /// Context whose resources follow the language chosen in the app; all localized strings in
        /// this class are read through it.
        /// </summary>
        public Context ResourceContext { get; set; }

        private UserManager UserManager => UserManager.Instance;
        private CaseManager CaseManager => CaseManager.Instance;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.main_activity);
            CheckAndRequestNotificationPermission();

            // Must be set before InitBanner and ConfigureMenu, which read strings and fonts from
            // it.
            ResourceContext = LanguageHelper.CreateLanguageContext(this);

            _navigation = new Stack<MenuEnum>();
            _menuDrawer = FindViewById<DrawerLayout>(Resource.Id.menuDrawer);
            // On tablets the main layout is inflated with the drawer as parent for its layout
            // params but is not attached. On phones the menu drawer itself is the root searched
            // for the content views below.
            _contentView = this.IsTablet() ? LayoutInflater.From(this).Inflate(Resource.Layout.main, _menuDrawer, false) : _menuDrawer;
            _menuNavigationView = FindViewById<NavigationView>(Resource.Id.menuNavigationView);
            _logoutView = FindViewById<RelativeLayout>(Resource.Id.logout);
            _userLogo = FindViewById<ImageView>(Resource.Id.logo);
            _userName = FindViewById<TextView>(Resource.Id.name);
            _companyName = FindViewById<TextView>(Resource.Id.company);

            _filtersDrawer = _contentView.FindViewById<DrawerLayout>(Resource.Id.filtersDrawer);
            _filtersNavigationView = _contentView.FindViewById<NavigationView>(Resource.Id.filtersNavigationView);
            _navigationBar = _contentView.FindViewById<RelativeLayout>(Resource.Id.navigationBar);
            _menuButton = _contentView.FindViewById<AppCompatImageButton>(Resource.Id.menuButton);
            _filtersView = _contentView.FindViewById<RelativeLayout>(Resource.Id.filtersView);
            _filtersButton = _contentView.FindViewById<AppCompatImageButton>(Resource.Id.filtersButton);
            _navigationTitle = _contentView.FindViewById<TextView>(Resource.Id.navigationTitle);
            _filtersFragment = SupportFragmentManager.FindFragmentById(Resource.Id.filtersFragment) as FiltersFragment;
            // The filters fragment comes from the layout and is cast with as, so a layout without
            // it makes these assignments throw.
            _filtersFragment.NotificationView = _contentView.FindViewById<FrameLayout>(Resource.Id.filterNotificationView);
            _filtersFragment.OnBack = () => _filtersDrawer.CloseDrawer(_filtersNavigationView);
            _logoutTextView = _contentView.FindViewById<TextView>(Resource.Id.logoutTextView);

            // The banner sits inside the navigation bar on tablets and in the content view on
            // phones, so it is looked up under different parents.
            if (this.IsTablet())
            {
                _banner = _navigationBar.FindViewById<View>(Resource.Id.banner);
                _bannerText = _banner.FindViewById<TextView>(Resource.Id.bannerText);
            }
            else
            {
                _banner = _contentView.FindViewById<View>(Resource.Id.banner);
                _bannerText = FindViewById<TextView>(Resource.Id.bannerText);
            }

            _closeBannerButton = _contentView.FindViewById<AppCompatImageButton>(Resource.Id.closeBannerButton);

            // Runs before any click handler is attached, so the banner text is styled before it
            // can be tapped.
            InitBanner();
            
            UpdateLogoutView();
            CreateFragments();
            ConfigureMenu();

            // Both this subscription and the LanguageChanged one are removed in OnDestroy so the
            // events no longer reference a destroyed activity.
            UserManager.UserUpdated += OnUserUpdated;

            _menuButton.Click += OnClick;
            _filtersButton.Click += OnClick;
            _logoutView.Click += OnClick;
            _closeBannerButton.Click += OnClick;
            _bannerText.Click += OnClick;

            LanguageHelper.LanguageChanged += OnLanguageChanged;
        }

        private void CheckAndRequestNotificationPermission()
        {
            // POST_NOTIFICATIONS is a runtime permission only from API 33, so older versions skip
            // the request.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.PostNotifications) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(this, new[] { Manifest.Permission.PostNotifications }, MainActivity.RequestNotificationId);
                }
            }
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // When the app was opened with a pending notification, the incremental order download
            // is skipped here.
            if (!MyApplication.Instance.HasNotification)
            {
                _orderListMainFragment.DownloadOrders(DownloadType.Incremental);
            }

            // Arms a re-login for the first time the window gains focus after creation.
            _onFocused = () =>
            {
                UserManager.StartReLogin();
            };
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Coming back from AuthActivity with no notification pending means the user just
            // authenticated, so the armed re-login is dropped.
            if (MyApplication.Instance.CurrentActivity is AuthActivity && !MyApplication.Instance.HasNotification)
            {
                _onFocused = null;
            }

            MyApplication.Instance.CurrentActivity = this;

            // Status bar colour is reapplied for the help center on phones, matching what
            // UpdateStates sets.
            if (_navigation.Peek() == MenuEnum.HelpCenter && !this.IsTablet())
            {
                Window.SetStatusBarColor(new Color(ContextCompat.GetColor(this, Resource.Color.greyDrawerLight)));
            }
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Any return after the activity stops re-arms a re-login, which runs when focus comes
            // back.
            _onFocused = () =>
            {
                UserManager.StartReLogin();
            };
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UserManager.UserUpdated -= OnUserUpdated;
            LanguageHelper.LanguageChanged -= OnLanguageChanged;
        }

        public override void OnWindowFocusChanged(bool hasFocus)
        {
            base.OnWindowFocusChanged(hasFocus);

            if (!hasFocus)
                return;

            _onFocused?.Invoke();
            _onFocused = null;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // The permission dialog takes window focus, so the action is cleared to keep the focus
            // regained afterwards from starting a re-login.
            _onFocused = null;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Result of the re-login screen: the outcome is mapped by ResultToAuthResponse and
            // passed to FinishReLogin once the window regains focus. Any other result clears the
            // pending action.
            if (requestCode == 101)
            {
                _onFocused = async () =>
                {
                    await UserManager.FinishReLogin(ResultToAuthResponse(resultCode));
                };
            }
            else
            {
                _onFocused = null;
            }
        }

        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Records activity for UserManager on each touch or key event.
            UserManager.UpdateUserInteraction();
        }

        public override void OnBackPressed()
        {
            // Back handling order: open menu drawer, open filters drawer, active lock screen (back
            // ignored), expanded 3D model view, fragment back stack, then the menu stack; with
            // only one menu entry left the task is sent to the background instead of finishing.
            if (_menuDrawer.IsOpen)
            {
                _menuDrawer.Close();
                return;
            }

            if (_filtersDrawer.IsDrawerOpen(_filtersNavigationView))
            {
                _filtersDrawer.CloseDrawer(_filtersNavigationView);
                return;
            }

            if (_lockScreenFragment != null && _lockScreenFragment.IsActive)
                return;

            if (_orderListMainFragment.Minimize3DModelViewIfVisible())
                return;

            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                base.OnBackPressed();
                return;
            }

            if (_navigation.Count > 1)
            {
                Navigate(forward: false);
            }
            else
            {
                MoveTaskToBack(true);
            }
        }

        /// <summary>
        /// Orientation, screen size and locale are declared as handled configuration changes, so
        /// the activity is not recreated and sizes and logout placement are recomputed here.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            UpdateSidePanelsSize();
            UpdateLogoutView();
        }

        /// <summary>
        /// Wraps the base context so resources resolve in the app language from the first
        /// inflation.
        /// </summary>
        protected override void AttachBaseContext(Context @base) => base.AttachBaseContext(LanguageHelper.CreateLanguageContext(@base));

        private void OnUserUpdated(object sender, System.EventArgs e)
        {
            UpdateUserInfo();
        }

        /// <summary>
        /// One handler serves every clickable view; the sender is compared against each field by
        /// reference.
        /// </summary>
        private void OnClick(object sender, System.EventArgs e)
        {
            if (sender == null)
                return;

            if (sender == _menuButton)
            {
                _menuDrawer.Open();
            }

            if (sender == _filtersButton)
            {
                _filtersDrawer.OpenDrawer(_filtersNavigationView);
                _filtersFragment?.FiltersViewModel.UpdateConnections();
            }

            if (sender == _logoutView)
            {
                Navigate(option: MenuEnum.Logout);
            }

            // Hides the banner and records in EndOfLifeService that it was shown and dismissed.
            if (sender == _closeBannerButton)
            {
                ShowHideBanner(false);
                EndOfLifeService.Instance.MarkBannerShown();
            }

            if (sender == _bannerText)
            {
                EndOfLifeService.Instance.OpenUniteCloudUrl();
            }
        }

        /// <summary>
        /// Builds the menu list and adapter, then navigates to OrderList. This push onto the empty
        /// stack is what makes the order list the root screen.
        /// </summary>
        private void ConfigureMenu()
        {
            UpdateUserInfo();
            CreateMenu();

            _menuAdapter = new SideMenuAdapter(this, _itemsMenu, Navigate);
            _menuListView = FindViewById<RecyclerView>(Resource.Id.menu_recycler_view);
            _menuListView.SetAdapter(_menuAdapter);
            _menuListView.SetLayoutManager(new LinearLayoutManager(this) { Orientation = LinearLayoutManager.Vertical });

            // In OnCreate the first UpdateLogoutView call ran before the adapter existed; this
            // call applies the rule with the adapter in place.
            UpdateLogoutView();
            UpdateSidePanelsSize();

            Navigate(option: MenuEnum.OrderList);
        }

        private void CreateMenu()
        {
            _itemsMenu = new List<SideMenuModel>
            {
                new SideMenuModel(MenuEnum.OrderList),
                new SideMenuModel(MenuEnum.Create),
                new SideMenuModel(MenuEnum.Settings),
                new SideMenuModel(MenuEnum.HelpCenter),
            };

            UpdateItemsMenuName();
        }

        private void UpdateItemsMenuName()
        {
            foreach (var item in _itemsMenu)
            {
                item.Title = GetItemMenuName(item.MenuItem);
            }
        }

        private string GetItemMenuName(MenuEnum menu)
        {
            // Menu values other than the four listed return null.
            string result = null;
            switch (menu)
            {
                case MenuEnum.OrderList:
                    result = ResourceContext.Resources.GetString(Resource.String.main_Orders_title);
                    break;
                case MenuEnum.Create:
                    result = ResourceContext.Resources.GetString(Resource.String.CreatePatient_Title);
                    break;
                case MenuEnum.Settings:
                    result = ResourceContext.Resources.GetString(Resource.String.main_Settings);
                    break;
                case MenuEnum.HelpCenter:
                    result = ResourceContext.Resources.GetString(Resource.String.helpCenter_Title);
                    break;
            }

            return result;
        }

        private void UpdateUserInfo()
        {
            // The logo is decoded off the UI thread and applied back on the main thread, so name
            // and company show before the logo. A null image leaves the previous logo.
            _ = Task.Run(async () =>
            {
                Bitmap myLogoImage = await ImageHelpers.ToImage(UserManager.User.CompanyLogo);

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (myLogoImage != null)
                    {
                        _userLogo.SetImageBitmap(myLogoImage);
                    }
                });
            });

            _userName.Text = UserManager.User.FullName;
            _companyName.Text = UserManager.User.CompanyName;
        }

        /// <summary>
        /// Forward with option X: on a non-empty stack the menu drawer closes. Logout opens the
        /// confirmation dialog without pushing, selecting the current screen again does nothing,
        /// and leaving Create resets the patient form. Then X is pushed. Backward pops the top.
        /// Example: [OrderList] plus Settings gives Settings on top; back pops it and OrderList is
        /// selected again.
        /// </summary>
        private void Navigate(bool forward = true, MenuEnum option = MenuEnum.Nothing)
        {
            // Is going forward
            if (forward)
            {
                // On the very first call the stack is empty, so none of these checks run and the
                // option is pushed directly.
                if (_navigation.Any())
                {
                    _menuDrawer.Close();

                    if (option == MenuEnum.Logout)
                    {
                        Logout();
                        return;
                    }

                    if (_navigation.Peek() == option)
                        return;

                    if (_navigation.Peek() == MenuEnum.Create)
                    {
                        _createPatientFragment.Reset();
                    }
                }

                _navigation.Push(option);
            }
            else // Going backwards
            {
                _navigation.Pop();
            }

            // TryPeek leaves nothing selected if a pop emptied the stack.
            if (_navigation.TryPeek(out MenuEnum newOption))
            {
                SelectMenu(newOption);
            }
        }

        private void SelectMenu(MenuEnum option)
        {
            UpdateStates(option);

            switch (option)
            {
                case MenuEnum.OrderList:
                    ManageFragment(_orderListMainFragment);
                    break;
                case MenuEnum.Create:
                    ManageFragment(_createPatientFragment);
                    break;
                case MenuEnum.Settings:
                    ManageFragment(_settingsFragment);
                    break;
                case MenuEnum.HelpCenter:
                    ManageFragment(_helpCenterFragment);
                    break;
            }
        }

        /// <summary>
        /// On tablets Settings and HelpCenter open as a form sheet over the current screen, and
        /// _currentFragment is left unchanged. Otherwise the previous fragment is hidden by its tag
        /// and the new one is shown, so fragment instances are kept rather than replaced.
        /// </summary>
        private void ManageFragment(Fragment fragment)
        {
            if (this.IsTablet())
            {
                // SelectMenu runs after the push in Navigate, so the stack top equals the option
                // being shown.
                if (_navigation.Peek() == MenuEnum.Settings ||
                    _navigation.Peek() == MenuEnum.HelpCenter)
                {
                    (fragment as FormSheetFragment).Show(this, this.IsTablet());
                    return;
                }
            }

            var transaction = SupportFragmentManager.BeginTransaction();
            if (_currentFragment != null && _currentFragment.Tag != null)
                transaction.Hide(SupportFragmentManager.FindFragmentByTag(_currentFragment.Tag));

            transaction.Show(fragment).Commit();
            _currentFragment = fragment;
        }

        private void UpdateStates(MenuEnum option)
        {
            _menuAdapter.Update(option);

            // Tablets only update the menu highlight; the navigation bar styling below applies to
            // phones.
            if (this.IsTablet())
                return;

            // The help center is locked to portrait on phones; other screens return to the sensor
            // or user default.
            RequestedOrientation = option == MenuEnum.HelpCenter ? ScreenOrientation.Portrait : ScreenOrientation.Unspecified;;

            // Filters are reachable only from the order list: the button is hidden and the drawer
            // locked closed on other screens.
            _filtersView.Visibility = option == MenuEnum.OrderList ? ViewStates.Visible : ViewStates.Gone;
            _filtersDrawer.SetDrawerLockMode(option != MenuEnum.OrderList ? DrawerLayout.LockModeLockedClosed : DrawerLayout.LockModeUnlocked);
            _menuButton.SetImageResource(option == MenuEnum.HelpCenter ? Resource.Drawable.ic_chevrons_left : Resource.Drawable.ic_menu);
            _navigationTitle.SetTextColor(ContextCompat.GetColorStateList(this, (option == MenuEnum.HelpCenter) ? Resource.Color.blueDark : Resource.Color.textDefaultLightBlue));

            // The same colour paints the status bar and the navigation bar so they read as one
            // surface.
            var statusBarColor = new Color(ContextCompat.GetColor(this, (option == MenuEnum.HelpCenter) ? Resource.Color.greyDrawerLight : Resource.Color.whiteBackground));
            Window.SetStatusBarColor(statusBarColor);
            _navigationBar.SetBackgroundColor(statusBarColor);

            // Update navigation title
            SetNavigationTitle(option);
        }

        private void SetNavigationTitle(MenuEnum option)
        {
            switch (option)
            {
                case MenuEnum.OrderList:
                    _navigationTitle.Text = ResourceContext.GetString(Resource.String.main_Orders_title);
                    break;
                case MenuEnum.Create:
                    _navigationTitle.Text = ResourceContext.GetString(Resource.String.CreatePatient_Title);
                    break;
                case MenuEnum.Settings:
                    _navigationTitle.Text = ResourceContext.GetString(Resource.String.main_Settings_Title);
                    break;
                case MenuEnum.HelpCenter:
                    _navigationTitle.Text = ResourceContext.GetString(Resource.String.helpCenter_Navigation_Title);
                    break;
            }
        }

        private void UpdateSidePanelsSize()
        {
            // Phones use 70% of the screen width, for example 1080 px gives 756 px; tablets use a
            // fixed dimension. Both drawers get the same width.
            var width = this.IsTablet() ? Resources.GetDimension(Resource.Dimension.sideMenuWidth) : (Resources.DisplayMetrics.WidthPixels * 0.7f);

			var parameter = _menuNavigationView.LayoutParameters;
            parameter.Width = (int)width;
            _menuNavigationView.LayoutParameters = parameter;

			var filtersParameter = _filtersNavigationView.LayoutParameters;
			filtersParameter.Width = (int)width;
			_filtersNavigationView.LayoutParameters = filtersParameter;

			// Adds top and bottom system insets as padding so menu content is not drawn under the
			// system bars.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                _menuNavigationView.SetOnApplyWindowInsetsListener(new WindowInsetsListener());
            }
		}

        private void UpdateLogoutView()
        {
            if (_menuAdapter != null)
            {
                // The adapter shows logout as a list entry only on phones in landscape. The
                // separate logout view is then hidden, so logout appears in exactly one place.
                // With no adapter yet the view stays visible.
                _menuAdapter.ShowLogout = !this.IsTablet() && this.IsLandscape();
            }

            _logoutView.Visibility = _menuAdapter?.ShowLogout ?? false ? ViewStates.Gone : ViewStates.Visible;
        }
        
        private void Logout()
        {
            var title = ResourceContext.GetString(Resource.String.logout_Title);
            var body = ResourceContext.GetString(Resource.String.logout_Description);
            var confirmText = ResourceContext.GetString(Resource.String.logout_Confirm);
            var cancelText = ResourceContext.GetString(Resource.String.logout_Cancel);

            // Only the confirm button, reported as ButtonActionType.Full, starts the logout;
            // cancel just closes the dialog.
            var action = (ButtonActionType type) =>
            {
                if (type == ButtonActionType.Full)
                    UserManager.StartLogout();
            };

            var dialog = new InteractionDialog(title, body, confirmText, cancelText, action);
            dialog.Show(this);
        }

        /// <summary>
        /// Reacts on push notifications received. Will be called only through the order domain.
        /// </summary>
        /// <param name="orderId">Id of the order whose SN push notification was processed</param>
        public void OnUpdateForCaseReceived(string orderId)
        {
            // Work is marshalled to the main thread because it touches views and fragments. If the
            // case is unknown, the message is built with an empty patient name.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var caseOpt = CaseManager.TryGetCaseById(orderId, includeHidden: true);
                var title = ResourceContext?.GetString(Resource.String.PushNotification_Title);
                var body = ResourceContext?.GetString(Resource.String.PushNotification_Description, caseOpt.HasValue ? caseOpt.Value.PatientName : string.Empty);
                var confirmatioText = ResourceContext?.GetString(Resource.String.PushNotification_GoToOrder);

                CaseManager.SetCaseAsRead(orderId, false, true);
                _orderListMainFragment.RefreshOrders();
                
                var notificationDialog = new PushNotificationDialog(title, body, confirmatioText, () => 
                {
                    _orderListMainFragment.OpenNotificationCase();
                });

                // CommitAllowingStateLoss lets the dialog be added even after the activity state
                // has been saved, for example when a push arrives while in the background.
                SupportFragmentManager.BeginTransaction().Add(notificationDialog, string.Empty).CommitAllowingStateLoss();
            });
        }
        
        private void InitBanner()
        {
            // Tints the close icon white; the null check covers a layout without the button.
            _closeBannerButton?.SetColorFilter(Color.White, PorterDuff.Mode.SrcIn);
            
            var defaultColor = new ForegroundColorSpan(new Color(this.GetColor(Resource.Color.blueDark)));
            var mediumFontStyle = new TypefaceSpan(FontHelper.MediumFont(ResourceContext));
            var regularFontStyle = new TypefaceSpan(FontHelper.RegularFont(ResourceContext));

            string completeText = ResourceContext.GetString(Resource.String.endOfLife_Banner_Text);
            var spannableString = new SpannableString(completeText);

            // The colour and regular font cover the whole string before the partial spans are
            // added.
            spannableString.SetSpan(defaultColor, 0, completeText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(regularFontStyle, 0, completeText.Length, SpanTypes.ExclusiveExclusive);

            // Fixed character offsets into the localized banner text. Every translation must be at
            // least 121 characters long, or SetSpan throws. The first 20 characters use the medium
            // font.
            spannableString.SetSpan(mediumFontStyle, 0, 20, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(new UnderlineSpan(), 103, 121, SpanTypes.ExclusiveExclusive);
            _bannerText.SetText(spannableString, TextView.BufferType.Spannable);
        }
        
        public void ShowHideBanner(bool show)
        {
            if (show)
                _banner.Visibility = ViewStates.Visible;
            else
                _banner.Visibility = ViewStates.Gone;

            // Assigning a new copy of the layout params requests a new layout so the parent
            // reflows around the shown or hidden banner.
            _banner.LayoutParameters = new RelativeLayout.LayoutParams(_banner.LayoutParameters);
        }

        public void OnShowFullScreenImage(ImageView imageView)
        {
            _orderListMainFragment?.ShowFullScreenImage(imageView);
        }

        public void Clear()
        {
            _orderListMainFragment.Clear();
        }

        /// <summary>
        /// Demo users never get a lock screen. Any current lock screen is dismissed first, so at
        /// most one is shown; unlocking opens the pending notification case.
        /// </summary>
        public void ShowLockScreen(bool show)
        {
            if (UserManager.IsDemoUser)
                return;

            _lockScreenFragment?.Dismiss();

            if (show)
            {
                _lockScreenFragment = new LanlaZa.Mobile.Droid.Shared.UI.Fragments.LockScreenFragment();
                FragmentPresenterExtensions.ShowFullScreen(_lockScreenFragment, this, FragmentTransition.MarginUpAndDown);
            }
            else
            {
                _orderListMainFragment.OpenNotificationCase();
            }
        }

        /// <summary>
        /// Any result other than Ok, including a user back-out, is treated as a cancelled re-login.
        /// </summary>
        private AuthResponse ResultToAuthResponse(Result resultCode) => resultCode == Result.Ok ? AuthResponse.Success : AuthResponse.Canceled;

        private void OnLanguageChanged()
        {
            // The context is rebuilt first so every string read afterwards uses the new language.
            ResourceContext = LanguageHelper.CreateLanguageContext(this);
            SetNavigationTitle(MenuEnum.Settings);
            InitLocalizedResources();
        }

        public void InitLocalizedResources()
        {
            // The logout label is updated only on phones.
            if (!this.IsTablet())
            {
                _logoutTextView.Text = ResourceContext?.GetString(Resource.String.main_Logout);
            }

            UpdateItemsMenuName();
            // Titles are changed in place on the existing models, so the adapter must be told to
            // redraw.
            _menuAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// After a patient is created the order list is shown and fully downloaded.
        /// </summary>
        private void OnPatientCreated()
        {
            Navigate(option: MenuEnum.OrderList);
            _orderListMainFragment.DownloadOrders(DownloadType.Full);
        }

        private void OnSettingsClosed()
        {
            Navigate(forward: false);
        }

        private void OnHelpCenterClosed()
        {
            Navigate(forward: false);
        }

        // Class WindowInsetsListener
        private class WindowInsetsListener : Java.Lang.Object, View.IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// Keeps the view's own left and right padding, takes top and bottom from the system
            /// insets, and returns the insets unchanged so they are not consumed.
            /// </summary>
            public WindowInsets OnApplyWindowInsets(View v, WindowInsets insets)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
                {
                    v.SetPadding(v.PaddingLeft, insets.SystemWindowInsetTop, v.PaddingRight, insets.SystemWindowInsetBottom);
                }

                return insets;
            }
        }
    }
}
