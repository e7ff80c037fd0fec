/*
 * Shows a single case, looked up by CaseId: a header with patient name, dates, indication and a
 * progress stepper; a 2D image view and a 3D model view that can be swapped or enlarged to full
 * screen; and a bottom sheet holding the comment list, the comment composer and the approve/reject
 * buttons. OnCreateView finds the views, creates the child fragments and download handlers,
 * subscribes to the shared CommentHandler events, and starts a server update, attachment downloads
 * and 3D loading. OnDestroyView undoes those steps. Layout passes resize the sheet through a
 * ValueAnimator. Pulling the comment list far enough past its top refreshes the case from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Core.Content;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using Android.Animation;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.CardView.Widget;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.Helpers.Cases;
using CommunicateApp.Droid.UI.Custom;
using CommunicateApp.Droid.UI.Dialogs;
using CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters;
using CommunicateApp.Droid.UI.Fragments.OrderItem.Models;
using CommunicateApp.Droid.UI.Fragments.OrderList;
using _Microsoft.Android.Resource.Designer;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Card;
using Google.Android.Material.Shape;
using LanlaZa.Communicate.MetaDataService.Dto;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.Droid.Shared;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.Droid.Shared.Storage.Extensions;
using LanlaZa.Mobile.HttpHandling;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.HttpHandling.Images;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Handlers;
using GlobalResource = _Microsoft.Android.Resource.Designer.Resource;
using ExpandableListView = CommunicateApp.Droid.UI.Custom.ExpandableListView;
using Case = LanlaZa.Mobile.DataStructures.Case.Case;
using Comment = LanlaZa.Mobile.DataStructures.Comments.Comment;
using AndroidX.ViewPager.Widget;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    /// <summary>
    /// Acts as the composer's IBottomViewListener, since CreateBottomCommentView passes itself in.
    /// It is also the comment list's touch listener and a global layout listener on its own root
    /// view, so it can cancel a comment on drag and resize the sheet when the root height changes.
    /// </summary>
    public class OrderItemFragment : BaseFragment, IBottomViewListener, View.IOnTouchListener, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Length in milliseconds of the model resize animation. The delayed posts in MaximizeModel
        /// and MinimizeModel wait this plus 100 ms (900 ms), so they run after the animation has
        /// finished.
        /// </summary>
        private const int ModelAnimationDuration = 800;
        /// <summary>
        /// Duration in milliseconds of each bottom sheet height animation that UpdateBottomsheet
        /// starts.
        /// </summary>
        private const int SheetAnimationDuration = 300;

        /// <summary>
        /// Root view height recorded by the last UpdateBottomsheet. OnGlobalLayout compares against
        /// it, so the sheet is only resized when the height actually changes.
        /// </summary>
        private int _cachedHeight;
        /// <summary>
        /// Records whether the keyboard was open when the 3D model was maximized, so MinimizeModel
        /// can reopen the comment input afterwards.
        /// </summary>
        private bool _needOpenKeyboard;
        private ICaseUpdater _caseUpdater;
        /// <summary>
        /// Separate queues, because AddCommentAttachmentsToDownloadQueue cancels the comment queue
        /// before refilling it and must not drop case attachment downloads.
        /// </summary>
        private IImageQueueDownloader _caseAttachmentsDownloader, _caseCommentsDownloader;

        private CommentHandler _commentHandler => CaseManager.Instance.CommentHandler;
        private CommentComposer _commentComposer;
        /// <summary>
        /// True while the 2D fragment is shown. Show2DViews sets it and SetupMinimized3DView clears
        /// it; TwoDThreeDClick reads it to choose the direction of the switch.
        /// </summary>
        private bool _isIn2D;

        /// <summary>
        /// One animator is reused: UpdateBottomsheet sets new start and end values before each
        /// Start, and every frame goes to BottomsheetAnimation.
        /// </summary>
        private ValueAnimator _sheetHeightAnimator;

        private View _inflatedView;
        private ExpandableListView _comments;
        private CommentListAdapter _commentsAdapter;
        private TextView _titleTextView;
        private TextView _tvCreationDate;
        private TextView _tvindication;
        private ImageButton _backImageButton;
        private RelativeLayout _ibSwitch2D3D;
        private CoordinatorLayout _bottomSheetcoordinatorLayout;
        private MaterialCardView _sheetView;
        private ProgressBar _refreshProgressBar;
        private ProgressBar _downloadProgressBar;
        private LinearLayout _topBar;
        private RelativeLayout _navigationBar;
        private Android.Content.Res.Orientation _prevOrientation;
        private RelativeLayout _modelsContainer;
        private Model2DFragment _image2DFragment;
        private Model3DFragment _model3DFragment;
        private FullScreenImageFragment _fullScreenImageFragment;
        private EditImageFragment _editImageFragment;
        private TextView _3dTextView;
        private TextView _2dTextView;
        private IOnCaseUpdates _onOrderUpdates;
        private IOrdersDownloader _ordersDownloader;
        private TextView _creationDateTextView;
        private StepsView _progressStepper;
        private TextView _orderState;
        private TextView _currentStep;
        private TextView _deliveryDateTitle;
        private TextView _deliveryDate;
        private Button _approveButton, _rejectButton;

        /// <summary>
        /// The refresh spinner's visibility is the flag itself, so the spinner shows exactly while
        /// an update runs. It stops UpdateCaseAsync from running twice and stops the overscroll
        /// pull from arming mid-update. Requires InitViews to have run.
        /// </summary>
        private bool CaseUpdateInProgress
        {
            get { return this._refreshProgressBar.Visibility == ViewStates.Visible; }
            set { this._refreshProgressBar.Visibility = value ? ViewStates.Visible : ViewStates.Invisible; }
        }

        private Permissions _permissions = new Permissions();

        /// <summary>
        /// True on tablets or in portrait. In phone landscape the sheet is sized against the
        /// navigation bar and drawn flat.
        /// </summary>
        private bool InteractionEnabled
        {
            get { return Activity.IsTablet() || Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait; }
        }

        /// <summary>
        /// Collapsed sheet height: the space below the models container, or below the navigation
        /// bar in phone landscape. For example, a 2000 px root with the models container ending at
        /// 900 px gives a peek of 1100 px.
        /// </summary>
        private int PeekHeight
        {
            get
            {
                return _inflatedView.Height - (InteractionEnabled ? _modelsContainer.Bottom : _navigationBar.Bottom);
            }
        }

        /// <summary>
        /// Expanded sheet height: the space below the top bar, or below the navigation bar in phone
        /// landscape. For example, a 2000 px root with the top bar ending at 150 px gives 1850 px;
        /// UpdateBottomsheet animates toward this.
        /// </summary>
        private int MaxHeight
        {
            get
            {
                return _inflatedView.Height - (InteractionEnabled ? _topBar.Bottom : _navigationBar.Bottom);
            }
        }

        /// <summary>
        /// Set to false while the 3D model is maximized, so layout passes then do not resize the
        /// hidden bottom sheet.
        /// </summary>
        private bool CanInteract { get; set; } = true;

        /// <summary>
        /// Replaced on every LoadModels call, so cancelling it stops only the most recent model
        /// load. CancelLoading also cancels it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private CustomProgressDialog _progressDialog;

        /// <summary>
        /// Reads the 3D fragment, so it is only valid after OnCreateView has found it.
        /// </summary>
        public bool IsFull3D => _model3DFragment.IsMaximized;
        public string CaseId { get; set; }

        private CaseManager _caseManager => CaseManager.Instance;
        private UserManager _userManager => UserManager.Instance;

        /// <summary>
        /// The two collaborators are kept for later callbacks. _onOrderUpdates is told when this
        /// case changes (a comment is sent, or the state is refreshed), and _ordersDownloader
        /// fetches a delta of the order list after a server update.
        /// </summary>
        public OrderItemFragment(IOnCaseUpdates onOrderUpdates, IOrdersDownloader ordersDownloader) : base()
        {
            _onOrderUpdates = onOrderUpdates;
            _ordersDownloader = ordersDownloader;
        }

        /// <summary>
        /// CaseId must be set, either by the caller or from the saved bundle, before anything else
        /// runs, because nearly every step looks the case up by it. Several async methods here are
        /// started without awaiting. Each runs to its first await and then lets the view be
        /// returned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _inflatedView = inflater.Inflate(Resource.Layout.OrderItemFragment, container, false);
            // Restores the id written by OnSaveInstanceState when the fragment is recreated.
            if (savedInstanceState != null)
            {
                CaseId = savedInstanceState.GetString("CaseId");
            }

            // Order matters. InitViews finds the controls and builds the list adapter, and the
            // later text, composer and progress bar setup write into those controls.
            InitViews();
            InitDelegates();
            InitAndSetTextViews(CaseId);
            InitBottomCommentView(CaseId);
            CreateProgressBar();

            // The 2D fragment only gets the case when it exists locally; otherwise it keeps
            // whatever it had.
            _image2DFragment = ChildFragmentManager.FindFragmentById(Resource.Id.supportFragment2D) as Model2DFragment;
            var localOrder = _caseManager.GetCaseById(CaseId);
            if (localOrder.HasValue)
            {
                _image2DFragment.Case = localOrder.Value;
            }
            _model3DFragment = ChildFragmentManager.FindFragmentById(Resource.Id.supportFragment3D) as Model3DFragment;
            _model3DFragment.ParentView = _modelsContainer;
            // Starts on the 2D view. LoadModels switches to the minimized 3D view only if loading
            // succeeds and is neither cancelled nor hidden.
            Show2DViews();
            LoadModels();

            // Both image downloaders come from the same factory call but are distinct instances,
            // so cancelling one leaves the other running.
            _caseUpdater = HandlersFactory.CreateCaseUpdateHandler(_caseManager, _userManager);
            _caseAttachmentsDownloader = HandlersFactory.CreateImageDownloadHandler(_caseManager, _userManager);
            _caseCommentsDownloader = HandlersFactory.CreateImageDownloadHandler(_caseManager, _userManager);

            // Each of these subscriptions is removed again in OnDestroyView.
            _model3DFragment.MinimizeRequested += On3DMinimizeRequested;
            _model3DFragment.MaximizeRequested += On3DMaximizeRequested;
            _model3DFragment.ScreenshotTaken += On3DScreenshotTaken;

            _commentHandler.CommentAdded += OnCommentAdded;
            _commentHandler.CommentSent += OnCommentSent;
            _commentHandler.StatusUpdated += OnStatusUpdated;
            _commentHandler.SendingAllCommentsDidFinish += OnPendingRequestsFinished;

            _approveButton.Click += OnApproveClick;
            _rejectButton.Click += OnRejectClick;

            // Fire-and-forget: the case refresh, image queueing and permission fetch overlap with
            // the model load started above. ConfigureActionButtons uses only local data and labels
            // the buttons right away.
            UpdateCaseAsync();
            AddImagesToDownloadQueue();
            ShowActionButtonsIfNeed();
            ConfigureActionButtons();

            return _inflatedView;
        }

        /// <summary>
        /// Asks the comment handler whether the current user may approve or reject this case, and
        /// hands that flag to the composer. _permissions keeps the result; UpdateApprovalStateAsync
        /// later sets it to false.
        /// </summary>
        private async Task ShowActionButtonsIfNeed()
        {
            _permissions = await _commentHandler.GetPermissionsAsync(CaseId);
            _commentComposer.CanApproveOrReject = _permissions.CanApproveOrReject;
        }

        /// <summary>
        /// Labels the approve/reject buttons by case state: PendingCredits and Prioritized get
        /// their own wording, and any other state gets the plain labels. OnApproveClick and
        /// OnRejectClick pick their dialog texts from the same three cases.
        /// </summary>
        private void ConfigureActionButtons()
        {
            var localOrder = _caseManager.GetCaseById(CaseId);
            // For the nullable case this null check is the same as HasValue; with no local case
            // the buttons keep their layout text.
            if (localOrder != null)
            {
                switch (localOrder.Value.State)
                {
                    case State.PendingCredits:
                        _approveButton.Text = ResourceContext.GetString(Resource.String.orderItemFragmentApproveWithCredits);
                        _rejectButton.Text = ResourceContext.GetString(Resource.String.orderItemFragmentRejectWithCredits);
                        break;
                    case State.Prioritized:
                        _approveButton.Text = ResourceContext.GetString(Resource.String.orderItemFragmentApprovePrioritized);
                        _rejectButton.Text = ResourceContext.GetString(Resource.String.orderItemFragmentRejectPrioritized);
                        break;
                    default:
                        _approveButton.Text = ResourceContext.GetString(Resource.String.orderItemFragmentApprove);
                        _rejectButton.Text = ResourceContext.GetString(Resource.String.orderItemFragmentReject);
                        break;
                }

            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Makes OnGlobalLayout run on every layout pass of this fragment's view; the listener
            // is removed in OnDestroyView.
            View.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        public override void OnResume()
        {
            base.OnResume();
            
            if (_comments != null)
            {
                // The scroll handler is attached only while the fragment is resumed, so a paused
                // fragment ignores overscroll refreshes.
                _comments.OnScrolledEvent += OnScrolled;
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (_comments != null)
            {
                _comments.OnScrolledEvent -= OnScrolled;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Read back in OnCreateView when the fragment is recreated.
            outState.PutString("CaseId", CaseId);
        }

        /// <summary>
        /// Loads are cancelled first, while the handler fields are still set. Clearing CaseId makes
        /// late async results fail their CaseId comparisons, so LoadModels and UpdateCaseAsync show
        /// no error for a case that is no longer displayed. The window goes back to AdjustNothing
        /// after OnFocusChanged switched it to AdjustPan.
        /// </summary>
        public override void OnDestroyView()
        {
            CancelLoading();

            _model3DFragment.MinimizeRequested -= On3DMinimizeRequested;
            _model3DFragment.MaximizeRequested -= On3DMaximizeRequested;
            _model3DFragment.ScreenshotTaken -= On3DScreenshotTaken;

            _caseManager.CommentHandler.CommentAdded -= OnCommentAdded;
            _caseManager.CommentHandler.CommentSent -= OnCommentSent;
            _caseManager.CommentHandler.StatusUpdated -= OnStatusUpdated;
            _caseManager.CommentHandler.SendingAllCommentsDidFinish -= OnPendingRequestsFinished;

            _approveButton.Click -= OnApproveClick;
            _rejectButton.Click -= OnRejectClick;

            View.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            Activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);
            _caseUpdater = null;
            _caseAttachmentsDownloader = null;
            _caseCommentsDownloader = null;
            CaseId = string.Empty;

            base.OnDestroyView();
        }

        /// <summary>
        /// Reapplies translated labels, sizes and fonts. The current-step label is built from the
        /// stepper's values at call time, for example step 3 of 6 gives the localized title
        /// followed by "3/6:". The comment adapter refresh re-renders the rows with the current
        /// resources.
        /// </summary>
        public override void InitLocalizedResources()
        {
            _creationDateTextView.Text = ResourceContext.GetString(Resource.String.orderItemFragmentCreationDate) + ":";
            _currentStep.Text = $"{ResourceContext.GetString(Resource.String.orderItemFragmentCurrentStep)} {_progressStepper.CurrentStep}/{_progressStepper.MaxSteps}:";
            _deliveryDateTitle.Text = "·  " + ResourceContext.GetString(Resource.String.orderItemFragmentDeliveryDateTitle) + ":";
            _titleTextView.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentHeaderTextviewsTextSize));
            _titleTextView.SetTypeface(FontHelper.MediumFont(ResourceContext), TypefaceStyle.Normal);
            _deliveryDateTitle.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _deliveryDateTitle.SetTypeface(FontHelper.MediumFont(ResourceContext), TypefaceStyle.Normal);
            _creationDateTextView.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _creationDateTextView.SetTypeface(FontHelper.MediumFont(ResourceContext), TypefaceStyle.Normal);
            _tvindication.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _tvindication.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);
            _tvCreationDate.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _tvCreationDate.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);
            _deliveryDate.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _deliveryDate.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);
            _orderState.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _orderState.SetTypeface(FontHelper.MediumItalicFont(ResourceContext), TypefaceStyle.Normal);
            _currentStep.SetTextSize(Android.Util.ComplexUnitType.Px, ResourceContext.Resources.GetDimension(Resource.Dimension.orderItemFragmentFooterTextviewsTextSize));
            _currentStep.SetTypeface(FontHelper.RegularFont(ResourceContext), TypefaceStyle.Normal);
            
            _commentsAdapter?.Refresh();
        }

        /// <summary>
        /// Runs on every layout pass. Only a change in root height (keyboard, rotation, window
        /// resize) resizes the sheet, and never while the 3D model is maximized.
        /// </summary>
        public void OnGlobalLayout()
        {
            if (View != null && View.Height != _cachedHeight && CanInteract)
            {
                UpdateBottomsheet();
            }
        }

        /// <summary>
        /// Dragging the comment list cancels a pending comment. Returning false lets the list still
        /// handle the scroll itself.
        /// </summary>
        public bool OnTouch(View view, MotionEvent e)
        {
            if (view == _comments)
            {
                if (e.Action == MotionEventActions.Move)
                {
                    CancelComment();
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Scales a fraction to the bar's percentage, e.g. 0.42 becomes 42.
        /// </summary>
        public void UpdateProgress(float progress)
        {
            _downloadProgressBar.Progress = (int) (progress * 100);
        }

        /// <summary>
        /// Stops the server update, both image queues and the current model load in one call; it
        /// relies on the handler fields still being set.
        /// </summary>
        public void CancelLoading()
        {
            _caseUpdater.Cancel();
            _caseAttachmentsDownloader.Cancel();
            _caseCommentsDownloader.Cancel();
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Cancels any earlier load and takes a fresh token, so only the newest call can update the
        /// UI. With no local case, or a case without restoration models, the 2D/3D toggle is hidden
        /// and nothing is loaded.
        /// </summary>
        public async Task LoadModels()
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            var order = _caseManager.GetCaseById(CaseId);
            if (!order.HasValue || !order.Value.HasRestorationModels)
            {
                No3DModelError();
                return;
            }

            var tempOrder = order.Value;

            try
            {
                UpdateUIOnModelLoadingStart();

                // The 3D fragment reports success as true, so loadingError is its negation; a
                // failed load shows an error message here.
                var loadingError = !await _model3DFragment.LoadModels(tempOrder, UpdateProgress, _cancellationTokenSource);
                if (loadingError)
                {
                    Activity.ShowMessageError(Resource.String.orderItemFragmentDown3DError,
                        Resource.String.orderItemFragmentFixDown3DError);
                }

                // A newer LoadModels, CancelLoading or a hidden fragment means this result is
                // stale, so the UI is left as it is.
                if (token.IsCancellationRequested || !IsVisible)
                {
                    return;
                }

                UpdateUIOnModelLoadingSuccess();
            }
            catch (Exception e)
            {
                // Cancellation, or a different CaseId by now (for example cleared in
                // OnDestroyView), ends the load silently. Any other error is shown, and the toggle
                // is restored so the user can try again.
                if (e.IsCancelationType() || CaseId != tempOrder.Id)
                {
                    return;
                }

                Activity.ShowMessageError(Resource.String.orderItemFragmentDown3DError, e.Parse(Activity));
                On3DLoadingError();
            }
        }

        /// <summary>
        /// Returns at once if an update is already running. Pending comments are sent before the
        /// case is fetched, so the server state includes them. Errors are shown only if the
        /// fragment is still attached, the error is not a cancellation and the same case is still
        /// displayed. The flag is cleared on every path that reaches the try block.
        /// </summary>
        public async Task UpdateCaseAsync()
        {
            if (CaseUpdateInProgress)
            {
                return;
            }

            CaseUpdateInProgress = true;

            await _caseManager.CommentHandler.SendPendingComments();

            var order = _caseManager.GetCaseById(CaseId);
            if (!order.HasValue)
            {
                CaseUpdateInProgress = false;
                return;
            }

            try
            {
                await UpdateCaseFromServerAsync(order.Value);
            }
            catch (Exception e)
            {
                if (Activity != null && IsAdded)
                {
                    if (!e.IsCancelationType() && CaseId == order.Value.Id)
                    {
                        Activity.ShowMessageError(Resource.String.orderItemFragmentUpdateError, e.Parse(Activity));
                    }
                }
            }
            finally
            {
                CaseUpdateInProgress = false;
            }
        }

        /// <summary>
        /// Keeps the full-screen fragment so DismissModals can tell whether it is still visible and
        /// pop it.
        /// </summary>
        public void ShowFullScreenImage(ImageView imageView)
        {
            Activity?.HideKeyboard();
            _fullScreenImageFragment = new FullScreenImageFragment { CurrentImage = imageView };
            _fullScreenImageFragment.ShowFullScreen(Activity);
        }

        /// <summary>
        /// The edited bitmap is passed back through AddImage to AttachImage. The tablet flag is
        /// handed to Show so the editor can use a different presentation on tablets.
        /// </summary>
        public void ShowEditImage(Bitmap image)
        {
            Activity?.HideKeyboard();
            _editImageFragment = new EditImageFragment
            {
                AddImage = async (Bitmap edited_image) => await AttachImage(edited_image),
                Image = image
            };
            _editImageFragment.Show(Activity, Activity.IsTablet());
        }

        /// <summary>
        /// Adds the edited image to the composer and closes the editor. If the picture came from
        /// the maximized 3D view (the screenshot path), the model is minimized so the composer and
        /// list show again.
        /// </summary>
        private async Task AttachImage(Bitmap bitmap)
        {
            await _commentComposer.AddImage(bitmap);
            _editImageFragment?.Dismiss();
            if (IsFull3D)
            {
                MinimizeModel(true);
            }
        }

        /// <summary>
        /// Shows the 2D fragment, hides the 3D one, and marks the 2D label active and the 3D label
        /// inactive.
        /// </summary>
        private void Show2DViews()
        {
            _isIn2D = true;
            _model3DFragment.View.Visibility = ViewStates.Gone;
            _image2DFragment.View.Visibility = ViewStates.Visible;
            _3dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundInactive));
            _2dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundActive));
        }

        /// <summary>
        /// Throws unless the models are loaded, so callers check IsReady first (TwoDThreeDClick) or
        /// call it only after a successful load (UpdateUIOnModelLoadingSuccess).
        /// </summary>
        private void SetupMinimized3DView()
        {
            if (!_model3DFragment.IsReady)
            {
                throw new Exception("Internal error: Models not loaded");
            }
            _isIn2D = false;
            _model3DFragment.View.Visibility = ViewStates.Visible;
            _image2DFragment.View.Visibility = ViewStates.Gone;
            _3dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundActive));
            _2dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundInactive));
        }

        private void CreateProgressBar()
        {
            ProgressBarHelper.SetProgressBarColor(_refreshProgressBar, Activity);
            // Starting invisible means CaseUpdateInProgress reads false until the first update
            // begins.
            _refreshProgressBar.Visibility = ViewStates.Invisible;
        }

        private void InitViews()
        {
            #region Init controls
            _sheetView = _inflatedView.FindViewById<MaterialCardView>(Resource.Id.sheet);
            _bottomSheetcoordinatorLayout = _inflatedView.FindViewById<CoordinatorLayout>(Resource.Id.bottom_sheetcontainer);
            _topBar = _inflatedView.FindViewById<LinearLayout>(Resource.Id.topBar);
            _downloadProgressBar = _inflatedView.FindViewById<ProgressBar>(Resource.Id.progressBarDown);
            _backImageButton = _inflatedView.FindViewById<ImageButton>(Resource.Id.iBBackButton);
            _refreshProgressBar = _inflatedView.FindViewById<ProgressBar>(Resource.Id.progressBarRefresh);
            _modelsContainer = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.modelContainerRL);
            _navigationBar = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.navigationBar);

            _creationDateTextView = _inflatedView.FindViewById<TextView>(Resource.Id.creationDateTextView);
            _progressStepper = _inflatedView.FindViewById<StepsView>(Resource.Id.progressStepper);
            _orderState = _inflatedView.FindViewById<TextView>(Resource.Id.orderState);
            _currentStep = _inflatedView.FindViewById<TextView>(Resource.Id.currentStepTextView);
            _deliveryDateTitle = _inflatedView.FindViewById<TextView>(Resource.Id.deliveryDateTitleTextview);
            _deliveryDate = _inflatedView.FindViewById<TextView>(Resource.Id.deliveryDateTextview);
            _approveButton = _inflatedView.FindViewById<Button>(Resource.Id.approveButton);
            _rejectButton = _inflatedView.FindViewById<Button>(Resource.Id.rejectButton);

            // Needs CaseId already set, since the list adapter is built from the local case.
            SetupListView();
            #endregion
            #region Other inits

            Activity.Window.SetBackgroundDrawableResource(Resource.Color.backgroundPrimaryColor);
            _sheetView.Elevation = Resources.GetDimension(Resource.Dimension.orderItemFragmentBottomSheetContainerElevation);
            _sheetView.ShapeAppearanceModel.ToBuilder()
                .SetTopLeftCorner(CornerFamily.Rounded, Resources.GetDimension(Resource.Dimension.orderItemFragmentBottomSheetCornersCornerSize))
                .SetTopRightCorner(CornerFamily.Rounded, Resources.GetDimension(Resource.Dimension.orderItemFragmentBottomSheetCornersCornerSize))
                .SetBottomLeftCornerSize(0)
                .SetBottomRightCornerSize(0)
                .Build();
            // Created with no values; UpdateBottomsheet supplies the start and end each time, and
            // every frame sets the sheet height through BottomsheetAnimation.
            _sheetHeightAnimator = ValueAnimator.OfInt();
            _sheetHeightAnimator.SetDuration(SheetAnimationDuration);
            _sheetHeightAnimator.AddUpdateListener(new AnimationListener(Context) { AnimationUpdate = BottomsheetAnimation });

            _ibSwitch2D3D = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.ibSwitch2D3D);
            BlurredViewCalculationHelper.SetShadowToView(Context, _ibSwitch2D3D, Resource.Color.colorToggleShadow,
                8,
                28, 0, 0);
            _3dTextView = _inflatedView.FindViewById<TextView>(Resource.Id.supportFragment3DTextButton);
            _2dTextView = _inflatedView.FindViewById<TextView>(Resource.Id.supportFragment2DTextButton);
            // Resets the download bar before any model load reports progress.
            _downloadProgressBar.Progress = 0;
            #endregion
        }

        /// <summary>
        /// The peek height is recomputed when it is still unset, the orientation has changed or the
        /// keyboard is hidden. With the keyboard open in the same orientation the earlier peek is
        /// kept. The sheet then always animates from its current height to MaxHeight, e.g. 1100 px
        /// to 1850 px over 300 ms. Height and orientation are recorded for the next comparison.
        /// </summary>
        private void UpdateBottomsheet()
        {
            if (BottomSheetBehavior.From(_sheetView).PeekHeight <= 0 ||
                _prevOrientation != Resources.Configuration.Orientation ||
                !View.KeyboardVisible())
            {
                BottomSheetBehavior.From(_sheetView).PeekHeight = PeekHeight;
                // In phone landscape the sheet is drawn flat, with no elevation and no corner
                // radius.
                _sheetView.Elevation = InteractionEnabled ? Resources.GetDimension(Resource.Dimension.orderItemFragmentBottomSheetContainerElevation) : 0;
                _sheetView.Radius = InteractionEnabled ? Resources.GetDimension(Resource.Dimension.orderItemFragmentBottomSheetCornersCornerSize) : 0;
            }

            _sheetHeightAnimator.SetIntValues(_sheetView.Height, MaxHeight);
            _sheetHeightAnimator.Start();

            _cachedHeight = View.Height;
            _prevOrientation = Resources.Configuration.Orientation;
        }

        /// <summary>
        /// Writing the height into the layout params and assigning them back makes the sheet lay
        /// out again at each animated height.
        /// </summary>
        private void BottomsheetAnimation(int animatedValue)
        {
            ViewGroup.LayoutParams layoutParams = _sheetView.LayoutParameters;
            layoutParams.Height = animatedValue;
            _sheetView.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// From 2D with models not yet loaded, this starts a load instead of switching; the switch
        /// to 3D then happens when the load succeeds. From 3D it always goes back to 2D.
        /// </summary>
        private void TwoDThreeDClick(object sender, EventArgs ea)
        {
            if (_isIn2D)
            {
                if (!_model3DFragment.IsReady)
                {
                    LoadModels();
                    return;
                }
                SetupMinimized3DView();
            }
            else
            {
                Show2DViews();
            }
        }

        /// <summary>
        /// The 3D fragment's bool is forwarded as MinimizeModel's animated flag.
        /// </summary>
        private void On3DMinimizeRequested(object sender, bool e)
        {
            MinimizeModel(e);
        }

        /// <summary>
        /// The event's bool is not used; maximizing from here never takes a screenshot.
        /// </summary>
        private void On3DMaximizeRequested(object sender, bool e)
        {
            MaximizeModel();
        }

        /// <summary>
        /// A screenshot from the 3D view opens the image editor, and the edited result becomes a
        /// comment attachment.
        /// </summary>
        private void On3DScreenshotTaken(object sender, Bitmap e)
        {
            ShowEditImage(e);
        }

        /// <summary>
        /// The comment handler is shared by all cases, so events for other cases are ignored. The
        /// Guid is compared with CaseId in the default Guid string form, which CaseId has to use to
        /// match. Errors other than cancellation are shown, and the list is not refreshed.
        /// </summary>
        private void OnCommentAdded(Guid orderGuid, Exception e)
        {
            if (orderGuid.ToString() != CaseId)
            {
                return;
            }
            if (e != null && !e.IsCancelationType())
            {
                Activity.ShowMessageError(GlobalResource.String.SendingCommentsFailed, e.Parse(Context));
                return;
            }
            _commentsAdapter?.Refresh();
        }

        /// <summary>
        /// Same filtering as OnCommentAdded. After a successful send, the case list is also told to
        /// update this case's entry.
        /// </summary>
        private void OnCommentSent(Guid orderGuid, Exception e)
        {
            if (orderGuid.ToString() != CaseId)
            {
                return;
            }
            if (e != null && !e.IsCancelationType())
            {
                Activity.ShowMessageError(GlobalResource.String.SendingCommentsFailed, e.Parse(Context));
                return;
            }
            _commentsAdapter?.Refresh();
            _onOrderUpdates.UpdateCaseWithId(CaseId);
        }

        /// <summary>
        /// Refreshes for this case whether or not the status update failed.
        /// </summary>
        private void OnStatusUpdated(Guid orderGuid, Exception e)
        {
            if (orderGuid.ToString() != CaseId)
            {
                return;
            }
            _commentsAdapter?.Refresh();
        }

        /// <summary>
        /// Fires once a whole batch of pending sends completes, for any case; the list is refreshed
        /// only when no error was reported.
        /// </summary>
        private void OnPendingRequestsFinished(Exception e)
        {
            if (e == null)
            {
                _commentsAdapter?.Refresh();
            }
        }
        
        /// <summary>
        /// Hides the group indicator and dividers. The adapter and the touch listener are attached
        /// only when the case exists locally, so _commentsAdapter may stay null and later callers
        /// use null checks.
        /// </summary>
        private void SetupListView()
        {
            _comments = _inflatedView.FindViewById<ExpandableListView>(Resource.Id.comments);
            _comments.SetGroupIndicator(null);
            _comments.Divider = null;
            // A pull this far past the top (the trigger distance of the case list's pull to
            // refresh) updates the case once the list springs back.
            _comments.MaxYOverscrollDistance = (int)MetricsHelper.ConvertDpToPx(Context, 64);
            var order = _caseManager.GetCaseById(CaseId);
            if (order != null)
            {
                _commentsAdapter = new CommentListAdapter(this, order.Value);
                _comments.SetAdapter(_commentsAdapter);

                _comments.SetOnTouchListener(this);
            }
        }

        /// <summary>
        /// Finds the header views and fills them from the local case looked up by CaseId, if it
        /// exists.
        /// </summary>
        private void InitAndSetTextViews(string orderId)
        {
            _titleTextView = _inflatedView.FindViewById<TextView>(Resource.Id.titleTexview);
            _tvindication = _inflatedView.FindViewById<TextView>(Resource.Id.indicationText);
            _tvCreationDate = _inflatedView.FindViewById<TextView>(Resource.Id.deliveryDate);

            var order = _caseManager.GetCaseById(CaseId);
            if (order != null)
            {
                SetTextViewsValues(order.Value);
            }
        }

        /// <summary>
        /// A missing delivery date is formatted as default(DateTime). The indication line is one
        /// spannable: if the label is 10 characters long, characters 0 to 9 get the dark blue
        /// colour and the medium font, and everything from index 10 (": " plus the case type) gets
        /// the inactive colour and the regular font.
        /// </summary>
        private void SetTextViewsValues(Case order)
        {
            _titleTextView.Text = order.PatientName;
            _tvCreationDate.Text = DateTimeHelper.GetCreationDate(order.Created);
            _deliveryDate.Text = DateTimeHelper.GetCreationDate(order.DeliveryDate ?? default(DateTime));

            var indicationColor = new ForegroundColorSpan(new Android.Graphics.Color(Context.GetColor(Resource.Color.colorPrimaryDarkBlue)));
            var textColor = new ForegroundColorSpan(new Android.Graphics.Color(Context.GetColor(Resource.Color.colorButtonBackgroundInactive)));
            var mediumFont = new TypefaceSpan(FontHelper.MediumFont(ResourceContext));
            var regularFont = new TypefaceSpan(FontHelper.RegularFont(ResourceContext));

            var indicationText = ResourceContext.GetString(Resource.String.orderItemFragmentIndication);
            var spannableString = new SpannableString(indicationText + ": " + order.CaseTypeID);
            spannableString.SetSpan(indicationColor, 0, indicationText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(textColor, indicationText.Length, spannableString.Length(), SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(mediumFont, 0, indicationText.Length, SpanTypes.ExclusiveExclusive);
            spannableString.SetSpan(regularFont, indicationText.Length, spannableString.Length(), SpanTypes.ExclusiveExclusive);

            _tvindication.SetText(spannableString, TextView.BufferType.Spannable);

            SetProgressStepper(order.CaseState, _userManager.User.IsClinic);
            SetCaseState(order.CaseState);
        }

        /// <summary>
        /// Clinics and labs have different step counts, and both the current step and its type
        /// depend on the user's role.
        /// </summary>
        private void SetProgressStepper(CaseState orderState, bool isClinic)
        {
            _progressStepper.MaxSteps = isClinic ? StatusHelper.CountStateStepsClinic : StatusHelper.CountStateStepsLab;
            _progressStepper.CurrentStep = StatusHelper.GetStepForState(orderState, isClinic);
            _progressStepper.StepType = StatusHelper.GetStepTypeForOrderState(orderState, isClinic);
        }

        /// <summary>
        /// The state colour also depends on whether the user is a clinic.
        /// </summary>
        private void SetCaseState(CaseState orderState)
        {
            Color stateColor = StatusHelper.GetColorForStatus(Context, orderState, _userManager.User.IsClinic);
            _orderState.SetTextColor(stateColor);

            _orderState.Text = StatusHelper.GetStatusTranslation(ResourceContext, orderState);
        }

        /// <summary>
        /// The composer uses the comments composer and emoji containers from this layout and calls
        /// back into this fragment through BottomViewListener.
        /// </summary>
        private void CreateBottomCommentView(string orderId, View layoutView)
        {
            var composerController = layoutView.FindViewById<RelativeLayout>(Resource.Id.CommentsComposer);
            var emojiContainer = layoutView.FindViewById<RelativeLayout>(Resource.Id.EmojIconActions);

            _commentComposer = new CommentComposer(this, orderId, composerController, emojiContainer) { BottomViewListener = this };
        }

        /// <summary>
        /// AdjustPan lets the window pan so the focused input stays visible; OnDestroyView restores
        /// AdjustNothing.
        /// </summary>
        public void OnFocusChanged()
        {
            Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);
            CancelComment();
        }

        /// <summary>
        /// Cancels an earlier update before starting this one and returns if the fragment detached
        /// while waiting. A removed case only triggers a delta download of the list, and None
        /// changes nothing. Any other update marks the case read, downloads the list delta,
        /// refreshes comments, queues new images, reloads models when the update asks for it, and
        /// refreshes the composer.
        /// </summary>
        private async Task UpdateCaseFromServerAsync(Case @case)
        {
            _caseUpdater.Cancel();
            CaseUpdateInfo updateInfo = await _caseUpdater.UpdateCase(@case,
                onCaseFetched: () =>
                {
                });

            if (Activity == null || !IsAdded)
            {
                return;
            }

            switch (updateInfo.UpdateType)
            {
                case CaseUpdateType.Removed:
                    _ordersDownloader.DownloadOrders(DownloadType.Delta);
                    break;

                case CaseUpdateType.None:
                    break;

                default:
                    _caseManager.SetCaseAsRead(updateInfo.CaseId, true);
                    _ordersDownloader.DownloadOrders(DownloadType.Delta);
                    _commentsAdapter?.Refresh();

                    AddImagesToDownloadQueue();
                    if (updateInfo.ShouldReloadModels)
                    {
                        ReloadModels();
                    }
                    _commentComposer.UpdateComposer();
                    break;
            }
        }

        /// <summary>
        /// Goes back to 2D first so the 3D view is hidden while its models load again.
        /// </summary>
        private void ReloadModels()
        {
            Show2DViews();
            LoadModels();
        }

        /// <summary>
        /// Does nothing when the fragment is detached. Otherwise it blocks sheet resizing,
        /// remembers the keyboard state, starts the resize and hides the sheet, toggle, composer
        /// and list (collapsing the left panel on tablets). After 900 ms the top bar is hidden and
        /// the 3D fragment either takes a screenshot or maximizes.
        /// </summary>
        public void MaximizeModel(bool takeScreenshot = false)
        {
            if (!IsAdded)
            {
                return;
            }
            CanInteract = false;
            _needOpenKeyboard = View.KeyboardVisible();
            AnimateModel();

            if (Activity.IsTablet())
            {
                ((OrderListMainFragment)ParentFragment).RevealLeftPanel(false);
            }
            _bottomSheetcoordinatorLayout.Visibility = ViewStates.Gone;
            ((_ibSwitch2D3D.Parent as View)!).Visibility = ViewStates.Invisible;
            _commentComposer?.HideAll();
            _comments.Visibility = ViewStates.Invisible;
            _modelsContainer.PostDelayed(() =>
            {
                _topBar.Visibility = ViewStates.Invisible;

                if (takeScreenshot)
                {
                    _model3DFragment.Screenshot();
                }
                else
                {
                    _model3DFragment.Maximize();
                }

            }, ModelAnimationDuration + 100);
        }

        /// <summary>
        /// Reverses MaximizeModel. The top bar and the 3D minimize happen at once, and the rest is
        /// restored after the animation, or right away when not animated. The posted block checks
        /// Activity because it may run after the fragment has detached.
        /// </summary>
        public void MinimizeModel(bool animated = true)
        {
            CanInteract = true;
            AnimateModel(toMaximize: false, animated: animated);

            _topBar.Visibility = ViewStates.Visible;
            _model3DFragment.Minimize();
            _modelsContainer.PostDelayed(() =>
            {
                if (Activity == null)
                {
                    return;
                }
                _commentComposer?.UpdateComposer();
                _bottomSheetcoordinatorLayout.Visibility = ViewStates.Visible;
                if (Activity.IsTablet())
                    (ParentFragment as OrderListMainFragment)?.RevealLeftPanel(true);
                _comments.Visibility = ViewStates.Visible;
                ((_ibSwitch2D3D.Parent as View)!).Visibility = ViewStates.Visible;
                if (_needOpenKeyboard)
                {
                    _commentComposer.ShowComment();
                }
            }, animated ? ModelAnimationDuration + 100 : 0);
        }

        /// <summary>
        /// Maximizing sizes the container to the screen height minus the bottom system bar inset,
        /// e.g. 2400 - 130 = 2270 px, and shifts it up by its own top. Minimizing uses the
        /// dimension resource and the list's NewY. On tablets the left panel goes to 0 width or
        /// back to its resource width. A zero duration applies the change at once.
        /// </summary>
        private void AnimateModel(bool toMaximize = true, bool animated = true)
        {
            var view = _inflatedView ?? View;
            var insets = view != null ? ViewCompat.GetRootWindowInsets(view) : null;
            int navBarHeight = insets?.GetInsets(WindowInsetsCompat.Type.SystemBars()).Bottom ?? 0;

            ModelResizeAnimation resizeAnim = new ModelResizeAnimation
            {
                ModelOffset = toMaximize ? -_modelsContainer.Top : -_comments.NewY,
                ModelView = _modelsContainer,
                LeftPanel = Activity.IsTablet() ? (ParentFragment as OrderListMainFragment)?.TabletLeftPanel : null,
                TargetWidthLeftPanel = toMaximize ? 0 : (int)Resources.GetDimension(Resource.Dimension.orderListMainTabletLeftPanelWidth),
                TargetHeight = toMaximize ? Activity.Resources.DisplayMetrics.HeightPixels - navBarHeight : Resources.GetDimension(Resource.Dimension.orderItemFragmentModelViewSizeMaximized),
                Duration = animated ? ModelAnimationDuration : 0
            };
            _modelsContainer.StartAnimation(resizeAnim);
        }

        /// <summary>
        /// Only real vertical movement can trigger the overscroll refresh. Nested scrolling is
        /// enabled only when the list can scroll one way or the other, and the property is written
        /// only when it changes.
        /// </summary>
        private void OnScrolled(object sender, ScrolledEventArgs scrollEventArguments)
        {
            if (scrollEventArguments.Y != scrollEventArguments.OldY)
            {
                UpdateCaseIfOverscrollOccurred(scrollEventArguments);
            }

            var allowScrollValue = _comments.CanScrollVertically(-1) || _comments.CanScrollVertically(1);

            if (_comments.NestedScrollingEnabled != allowScrollValue)
            {
                _comments.NestedScrollingEnabled = allowScrollValue;
            }
        }

        /// <summary>
        /// Y goes negative when the list is pulled past its top. With 64 dp at 128 px, pulling to
        /// -140 arms the refresh and records 140 as the deepest pull; a deeper pull to -150 raises
        /// it to 150. Returning to Y 0 with 150 &gt;= 128 resets it and updates the case. A pull to
        /// only -100 never arms, so returning does nothing. Arming is skipped while an update runs.
        /// </summary>
        private void UpdateCaseIfOverscrollOccurred(ScrolledEventArgs scrollEventArguments)
        {
            var atTop = -scrollEventArguments.Y >= _comments.MaxYOverscrollDistance && _comments.MaxYOverscrollDistance > 0;
            var atMaxTranslation = -scrollEventArguments.Y > _comments.CurrentMaxYOverscrollDistance;
            var scrolledToTop = scrollEventArguments.Y == 0;
            var maxTranslationReached = _comments.CurrentMaxYOverscrollDistance >= _comments.MaxYOverscrollDistance;

            if (!CaseUpdateInProgress & atTop & atMaxTranslation)
            {
                _comments.CurrentMaxYOverscrollDistance = -scrollEventArguments.Y;
            }

            if (scrolledToTop & maxTranslationReached)
            {
                // Case was overscrolled and then un-overscolled
                _comments.CurrentMaxYOverscrollDistance = 0;
                UpdateCaseAsync();
            }
        }

        /// <summary>
        /// When models are ready this switches to 3D through the toggle's click handler if needed,
        /// then maximizes with takeScreenshot set. After the delay the 3D fragment therefore takes
        /// a screenshot instead of plain maximizing. Otherwise the user is told the model is not
        /// available.
        /// </summary>
        public void Show3DModel()
        {
            if (_model3DFragment.IsReady)
            {
                if (_isIn2D)
                {
                    _ibSwitch2D3D.PerformClick();
                }
                MaximizeModel(true);
            }
            else
            {
                Activity.ShowMessageError(
                    Resource.String.orderItemFragmentDown3DTitle,
                    Resource.String.orderItemFragmentDown3DMessage);
            }
        }

        /// <summary>
        /// The toggle is hidden while loading so the user cannot switch to an unready 3D view.
        /// </summary>
        private void UpdateUIOnModelLoadingStart()
        {
            _downloadProgressBar.Visibility = ViewStates.Visible;
            _ibSwitch2D3D.Visibility = (ViewStates.Gone);
            _downloadProgressBar.Progress = 0;
            _downloadProgressBar.Visibility = ViewStates.Visible;
        }

        private void UpdateUIOnModelLoadingSuccess()
        {
            _downloadProgressBar.Visibility = ViewStates.Gone;
            _ibSwitch2D3D.Visibility = ViewStates.Visible;
            _3dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundInactive));
            _2dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundActive));
            // Switches to the minimized 3D view, which also marks the 3D label active.
            SetupMinimized3DView();
        }

        /// <summary>
        /// With nothing to load, the toggle and the progress bar are both hidden.
        /// </summary>
        private void No3DModelError()
        {
            _downloadProgressBar.Progress = 0;
            _ibSwitch2D3D.Visibility = (ViewStates.Gone);
            _downloadProgressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The toggle is shown again so that a tap from 2D, with models not ready, starts
        /// LoadModels again.
        /// </summary>
        private void On3DLoadingError()
        {
            _ibSwitch2D3D.Visibility = ViewStates.Visible;
            _3dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundActive));
            _2dTextView.SetTextColor(ContextCompat.GetColorStateList(Context, Resource.Color.colorButtonBackgroundInactive));
            _downloadProgressBar.Progress = 0;
            _downloadProgressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Queues images for the case and its comments from the adapter's case snapshot; nothing is
        /// queued when the case was missing at setup.
        /// </summary>
        private void AddImagesToDownloadQueue()
        {
            if (_commentsAdapter != null)
            {
                AddCaseAttachmentsToDownloadQueue(_commentsAdapter.Order);
                AddCommentAttachmentsToDownloadQueue(_commentsAdapter.Order.Comments);
            }
        }

        /// <summary>
        /// Queues only attachments not already in the image cache, each with a
        /// ResizeImageConverter(600). Each finished download refreshes the 2D slider so the new
        /// image appears there.
        /// </summary>
        private void AddCaseAttachmentsToDownloadQueue(Case order)
        {
            if (order.AttachmentInfo.Count == 0)
            {
                return;
            }

            var imageDownloadConverter = new ResizeImageConverter(600);

            foreach (var attachmentInfo in order.AttachmentInfo
                .Where(att => !_caseManager.ImageCache().ImageExists(att)))
            {
                _caseAttachmentsDownloader.AddToQueue(
                    order.RegionId, 
                    attachmentInfo,
                    imageDownloadConverter,
                    onImageDownloaded: (info) => _image2DFragment.RefreshSliderAdapter());
            }
        }

        private void AddCommentAttachmentsToDownloadQueue(
            IEnumerable<Comment> comments)
        {
            // Cancelled before refilling, so repeated calls after server updates do not queue the
            // same images twice.
            _caseCommentsDownloader.Cancel();

            if (!comments.Any())
            {
                return;
            }

            var imageDownloadConverter = new ResizeImageConverter(600);
            // regionId stays null when no local case is found for the id taken from the first
            // comment, and it is passed on as is.
            string regionId = null;
            var localComment = comments.FirstOrDefault();
            var localOrder = _caseManager.GetCaseById(localComment.Id);
            if (localOrder != null)
            {
                regionId = localOrder.Value.RegionId;
            }
            
            // Collects the attachments of all comments; only those missing from the image cache
            // are downloaded.
            var attachments = comments.SelectMany(c => c.Attachments);

            foreach (var attachmentInfo in attachments
                .Where(att => !_caseManager.ImageCache().ImageExists(att)))
            {
                _caseCommentsDownloader.AddToQueue(regionId, attachmentInfo, imageDownloadConverter, onImageDownloaded: RefreshCommentAttachments);
            }
        }

        /// <summary>
        /// Walks only the rows on screen: with first visible 5 and last visible 9, i goes from 0 to
        /// 4 over the child views. Holders showing the downloaded attachment reload their images.
        /// </summary>
        private void RefreshCommentAttachments(AttachmentInfo attachmentInfo)
        {
            for (var i = 0;
                i <= _comments.LastVisiblePosition - _comments.FirstVisiblePosition;
                i++)
            {
                var holder = _comments.GetChildAt(i)?.Tag as CommentViewHolder;
                if (holder != null && holder.ContainsAttachment(attachmentInfo.AttachmentId))
                {
                    holder.UpdateAttachments();
                }
            }
        }

        /// <summary>
        /// Only phones get the back handler, which hides the keyboard before going back. The 2D/3D
        /// toggle is wired on every device.
        /// </summary>
        private void InitDelegates()
        {
            if (!Activity.IsTablet())
            {
                _backImageButton.Click += (object s, EventArgs e) =>
                {
                    Activity.HideKeyboard();
                    Activity.OnBackPressed();
                };
            }
            _ibSwitch2D3D.Click += TwoDThreeDClick;
        }

        private void InitBottomCommentView(string orderId)
        {
            CreateBottomCommentView(orderId, _inflatedView);
        }


        // Dismiss/cancel functions
        public void CancelComment()
        {
            // The composer may not exist yet, so the call is skipped until it does.
            _commentComposer?.CancelComment();
        }

        public void DestroyCommentComposer()
        {
            _commentComposer?.Destroy();
        }

        /// <summary>
        /// Closes, in order, the image editor, a visible full-screen image (by popping the
        /// activity's back stack) and a maximized 3D view.
        /// </summary>
        public void DismissModals(bool animated = true)
        {
            // Editing image
            _editImageFragment?.Dismiss();

            // Full screen image
            if (_fullScreenImageFragment?.IsVisible ?? false)
            {
                Activity.SupportFragmentManager.PopBackStack();
            }

            if (IsFull3D)
            {
                MinimizeModel(animated);
            }
        }

        /// <summary>
        /// Runs after approve or reject through the composer's BottomViewListener, which is this
        /// fragment. The case is read again after the update, so the header and the case list
        /// reflect the new state.
        /// </summary>
        public async Task UpdateStateFromServerAsync()
        {
            var order = _caseManager.GetCaseById(CaseId);
            if (!order.HasValue)
            {
                return;
            }

            await UpdateCaseFromServerAsync(order.Value);

            var updatedOrder = _caseManager.GetCaseById(CaseId);
            if (updatedOrder != null)
            {
                SetTextViewsValues(updatedOrder.Value);
                _onOrderUpdates.UpdateCaseWithId(CaseId);
            }
        }

        /// <summary>
        /// The dialog text follows the case state with the same three cases as
        /// ConfigureActionButtons. On confirm, a non-cancelable progress dialog opens and the
        /// approval runs without being awaited; UpdateApprovalStateAsync dismisses the dialog when
        /// done.
        /// </summary>
        private void OnApproveClick(object sender, EventArgs ea)
        {
            var localCase = _caseManager.GetCaseById(CaseId);
            if (localCase != null)
            {
                var title = ResourceContext.GetString(Resource.String.orderItemFragmentApproveTitle);
                var cancelString = ResourceContext.GetString(Resource.String.orderItemFragmentNoCancel);
                var message = string.Empty;
                var confirmationString = string.Empty;
                switch (localCase.Value.State)
                {
                    case State.PendingCredits:
                        message = ResourceContext.GetString(Resource.String.orderItemFragmentApproveWithCreditsMessage);
                        confirmationString = ResourceContext.GetString(Resource.String.orderItemFragmentApproveWithCredits);
                        break;
                    case State.Prioritized:
                        message = ResourceContext.GetString(Resource.String.orderItemFragmentApprovePrioritizedMessage);
                        confirmationString = ResourceContext.GetString(Resource.String.orderItemFragmentApprovePrioritized);
                        break;
                    default:
                        message = ResourceContext.GetString(Resource.String.orderItemFragmentApproveMessage);
                        confirmationString = ResourceContext.GetString(Resource.String.orderItemFragmentApprove);
                        break;
                }

                var dialog = new InteractionDialog(title, message, confirmationString, cancelString, (userAction) =>
                {
                    if (userAction == InteractionDialog.ButtonActionType.Confirm)
                    {
                        _progressDialog = new CustomProgressDialog(Activity)
                        {
                            Title = ResourceContext.GetString(Resource.String.orderItemFragmentPleaseWait),
                            Message = ResourceContext.GetString(Resource.String.orderItemFragmentApproving),
                            IsCancelable = false
                        }.Show();
                        UpdateApprovalStateAsync(Status.Accepted);
                    }
                });
                dialog.Show(Activity);
            }
        }

        /// <summary>
        /// Same flow as OnApproveClick, with the state-specific wording picked by an if chain and
        /// the new status set to Rejected.
        /// </summary>
        private void OnRejectClick(object sender, EventArgs ea)
        {
            var localCase = _caseManager.GetCaseById(CaseId);
            if (localCase != null)
            {
                var title = ResourceContext.GetString(Resource.String.orderItemFragmentRejectTitle);
                var cancelString = ResourceContext.GetString(Resource.String.orderItemFragmentNoCancel);
                var message = string.Empty;
                var confirmationString = string.Empty;
                if (localCase.Value.State == State.PendingCredits)
                {
                    message = ResourceContext.GetString(Resource.String.orderItemFragmentRejectWithCreditsMessage);
                    confirmationString = ResourceContext.GetString(Resource.String.orderItemFragmentRejectWithCredits);
                }
                else if (localCase.Value.State == State.Prioritized)
                {
                    message = ResourceContext.GetString(Resource.String.orderItemFragmentRejectPrioritizedMessage);
                    confirmationString = ResourceContext.GetString(Resource.String.orderItemFragmentRejectPrioritized);
                }
                else
                {
                    message = ResourceContext.GetString(Resource.String.orderItemFragmentRejectMessage);
                    confirmationString = ResourceContext.GetString(Resource.String.orderItemFragmentReject);
                }

                var dialog = new InteractionDialog(title, message, confirmationString, cancelString, (userAction) =>
                {
                    if (userAction == InteractionDialog.ButtonActionType.Confirm)
                    {
                        _progressDialog = new CustomProgressDialog(Activity)
                        {
                            Title = ResourceContext.GetString(Resource.String.orderItemFragmentPleaseWait),
                            Message = ResourceContext.GetString(Resource.String.orderItemFragmentRejecting),
                            IsCancelable = false
                        }.Show();
                        UpdateApprovalStateAsync(Status.Rejected);
                    }
                });
                dialog.Show(Activity);
            }
        }

        /// <summary>
        /// Sends the decision with the user's account id, then refreshes the case through the
        /// composer's listener, which resolves to UpdateStateFromServerAsync here. Errors other
        /// than cancellation are shown.
        /// </summary>
        private async Task UpdateApprovalStateAsync(Status newStatus)
        {
            try
            {
                if (newStatus == Status.Accepted)
                {
                    await _commentHandler.ApproveCase(CaseId, _userManager.User.AccountID);
                }
                else
                {
                    await _commentHandler.RejectCase(CaseId, _userManager.User.AccountID);
                }
                await _commentComposer.BottomViewListener.UpdateStateFromServerAsync();
            }
            catch (Exception e)
            {
                if (!e.IsCancelationType())
                    Activity.ShowMessageError(
                        GlobalResource.String.UpdatingOrderStatusFailed,
                        e.Parse(Context));
            }
            finally
            {
                // Whether the call succeeded or failed, approve/reject is turned off in the
                // composer until ShowActionButtonsIfNeed fetches permissions again.
                _permissions.CanApproveOrReject = false;
                _commentComposer.CanApproveOrReject = _permissions.CanApproveOrReject;
                // Closes the progress dialog opened by the confirm callback in OnApproveClick or
                // OnRejectClick.
                _progressDialog.Dismiss();
            }
        }
    }
}
