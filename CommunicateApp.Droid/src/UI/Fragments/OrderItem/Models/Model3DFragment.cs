/*
 * Hosts an interactive 3D view of a case's models. The view has a compact minimized state, a
 * full-height maximized state, and a screenshot mode layered over the maximized one. LoadModels
 * downloads any models that are not cached and hands them to a child render fragment. It then sets
 * up the slider panel, switches to the minimized state and creates the gesture detector. While
 * minimized, a timer spins the model unless the user is interacting. A tap raises
 * MaximizeRequested, and the public Maximize, Minimize and Screenshot methods change the visible
 * controls, the rotation limits and the renderer frame size.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Custom;
using CommunicateApp.Droid.UI.Fragments.Guides;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.Droid.Shared;
using LanlaZa.Mobile.Droid.Shared.UI;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.HttpHandling.Models;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.ThreeD.Extensions;
using LanlaZa.Mobile.ThreeD.Handlers;
using static LanlaZa.Mobile.Droid.Shared.UI.Fragments.FragmentPresenterExtensions;
using Orientation = Android.Content.Res.Orientation;
using Timer = System.Timers.Timer;
using ViewExtensions = LanlaZa.Mobile.Droid.Shared.UI.ViewExtensions;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Models
{
    public class Model3DFragment : BaseFragment, View.IOnTouchListener, GestureDetector.IOnDoubleTapListener, GestureDetector.IOnGestureListener, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Sets the rotation step applied on each timer tick in HandleRotationCompleted.
        /// </summary>
        private const float PreferredFramesPerSec = 20f;

        /// <summary>
        /// The same handler is passed to the render fragment when models load and to the slider
        /// view in Setup, and its renderer is rotated directly by the timer.
        /// </summary>
        private readonly ModelHandler _modelHandler = new();

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, so each tick has to move
        /// the actual render call onto the UI thread.
        /// </summary>
        private Timer _autoRotateTimer;
        private IModelDownloader _modelDownloader;
        private UserManager UserManager => UserManager.Instance;
        private CaseManager CaseManager => CaseManager.Instance;

        #region Gestures

        public event EventHandler<bool> MinimizeRequested;

        public event EventHandler<bool> MaximizeRequested;

        public event EventHandler<Bitmap> ScreenshotTaken;

        #endregion

        /// <summary>
        /// Slider-panel state is stored only as the sliders button's Selected flag, which
        /// ShowSlider and HideSlider set.
        /// </summary>
        private bool IsSliderActive => _slidersButton.Selected;

        private GestureDetector _gestureDetector;
        private View _inflatedView;        
        /// <summary>
        /// Found through the child fragment manager in OnCreateView. Because of the "as" cast it is
        /// null if the fragment there has another type.
        /// </summary>
        private LanlaZa.Mobile.Droid.Shared.UI.Fragments.Model3DRenderFragment _model3DRenderFragment;

        private ImageButton _ibMinimize;
        private ImageButton _ibScreenshot;
        private RelativeLayout _menuButtonsTop;
        private RelativeLayout _rlContinueButton;
        private FrameLayout _flModel3D;
        private ConstraintLayout _areaOfInterestLayout;
        private TextView _txtAreaOfInterest;
        private TextView _txtSliders;
        private TextView _txtHelp;
        private Button _btnAddScreenshot;
        private ImageButton _ibHelp;
        private ImageButton _slidersButton;
        private SliderView _sliderView;
        private TextView _txtContinue;
        
        /// <summary>
        /// Remembered so that OnGlobalLayout resizes the renderer only when the orientation has
        /// actually changed, not on every layout pass.
        /// </summary>
        private Orientation _prevOrientation;

        /// <summary>
        /// True in both the maximized state and screenshot mode. Only Minimize sets it back to
        /// false.
        /// </summary>
        public bool IsMaximized { get; private set; }

        /// <summary>
        /// Reads the child fragment, so it throws if called before OnCreateView has found that
        /// fragment.
        /// </summary>
        public bool IsReady => _model3DRenderFragment.ModelsAreLoaded;

        /// <summary>
        /// Must be set by the caller before Maximize or a layout in the maximized state, since
        /// SetMaximizedRendererFrameSize changes its height.
        /// </summary>
        public RelativeLayout ParentView { get; set; }

        /// <summary>
        /// Decides which help guide opens and whether ShowSlider and HideSlider swap the
        /// add-screenshot button in and out.
        /// </summary>
        private bool _isInScreenshotMode;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A 50 ms interval gives 1000 / 50 = 20 ticks per second, which matches
            // PreferredFramesPerSec. The timer is only created here; Minimize starts it.
            _autoRotateTimer = new Timer(50);
            _autoRotateTimer.Elapsed += HandleRotationCompleted;

            // The downloader is built from the shared case and user managers and is used only in
            // LoadModels for models that are not cached.
            _modelDownloader = LanlaZa.Mobile.Droid.Shared.HandlersFactory.CreateModelDownloadHandler(CaseManager, UserManager);
            _inflatedView = inflater.Inflate(Resource.Layout.fragment_3d, container, false);
            _model3DRenderFragment = ChildFragmentManager.FindFragmentById(
                Resource.Id.DlRenderFragment) as Model3DRenderFragment;

            _menuButtonsTop = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlMenuButtonsTop);
            _rlContinueButton = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlContinueButton);
            _flModel3D = _inflatedView.FindViewById<FrameLayout>(Resource.Id.flModel3D);
            _areaOfInterestLayout = _inflatedView.FindViewById<ConstraintLayout>(Resource.Id.clAreaOfInterest);
            _txtAreaOfInterest = _inflatedView.FindViewById<TextView>(Resource.Id.txtAreaOfInterest);
            _txtSliders = _inflatedView.FindViewById<TextView>(Resource.Id.txtSliders);
            _txtHelp = _inflatedView.FindViewById<TextView>(Resource.Id.txtHelp);
            _txtContinue = _inflatedView.FindViewById<TextView>(Resource.Id.txtContinue);


            _sliderView = _inflatedView.FindViewById<SliderView>(Resource.Id.sliderView);
            _slidersButton = _inflatedView.FindViewById<ImageButton>(Resource.Id.ibSliders);
            _slidersButton.Click += HandleSlidersClick;

            _ibMinimize = _inflatedView.FindViewById<ImageButton>(Resource.Id.ibMinimize);
            _ibMinimize.Click += HandleMinimizeClick;

            _btnAddScreenshot = _inflatedView.FindViewById<Button>(Resource.Id.btnAddScreenshot);
            _btnAddScreenshot.Click += HandleInitializeScreenshotClick;

            _ibScreenshot = _inflatedView.FindViewById<ImageButton>(Resource.Id.ibScreenshot);
            _ibScreenshot.Click += HandleFinishScreenshotClick;

            _ibHelp = _inflatedView.FindViewById<ImageButton>(Resource.Id.ibHelp);
            _ibHelp.Click += HandleHelpClick;

            _sliderView.OpacityChanged += OnOpacityChanged;
            _sliderView.TextureChanged += OnTextureChanged;
            _sliderView.BackgroundChanged += OnBackgroundChanged;

            // All touches on the model frame go through OnTouch, which first tries the gesture
            // detector and then the renderer.
            _flModel3D.SetOnTouchListener(this);
            // Takes the starting orientation so the first layout pass does not count as a
            // rotation.
            _prevOrientation = Resources.Configuration?.Orientation ?? Orientation.Undefined;

            return _inflatedView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Registers on the fragment's root view so OnGlobalLayout can react after the window
            // has resized. OnDestroyView removes it.
            View.ViewTreeObserver?.AddOnGlobalLayoutListener(this);
        }

        public override void OnDestroyView()
        {
            // The timer is stopped and disposed first so that no later tick reaches the render
            // fragment after the view is torn down.
            _autoRotateTimer.Stop();
            _autoRotateTimer.Dispose();
            _slidersButton.Click -= HandleSlidersClick;
            _ibMinimize.Click -= HandleMinimizeClick;
            _btnAddScreenshot.Click -= HandleInitializeScreenshotClick;
            _ibScreenshot.Click -= HandleFinishScreenshotClick;
            _ibHelp.Click -= HandleHelpClick;
            _sliderView.OpacityChanged -= OnOpacityChanged;
            _sliderView.TextureChanged -= OnTextureChanged;

            _flModel3D.SetOnTouchListener(null);
            View.ViewTreeObserver?.RemoveOnGlobalLayoutListener(this);

            // The detector is disposed and nulled because OnTouch and LoadModels both check it for
            // null.
            _gestureDetector?.Dispose();
            _gestureDetector = null;
            base.OnDestroyView();
        }

        public override void InitLocalizedResources()
        {
            _txtAreaOfInterest.Text = ResourceContext.GetString(Resource.String.view__3d__area_of_interest);
            _btnAddScreenshot.Text = ResourceContext.GetString(Resource.String.add_screenshot);
            _txtHelp.Text = ResourceContext.GetString(Resource.String.view__3d__help);
            _txtSliders.Text = ResourceContext.GetString(Resource.String.view__3d__sliders);
            _sliderView.LightOnText = ResourceContext.GetString(Resource.String.view__3d__sliders_light_on);
            _sliderView.LightOffText = ResourceContext.GetString(Resource.String.view__3d__sliders_light_off);
            _sliderView.ColorOnText = ResourceContext.GetString(Resource.String.view__3d__sliders_color_on);
            _sliderView.ColorOffText = ResourceContext.GetString(Resource.String.view__3d__sliders_color_off);
            _txtContinue.Text = ResourceContext.GetString(Resource.String.orders__review_and_submit);
        }

        public void OnGlobalLayout()
        {
            // Layout passes happen often. The IsAdded check and the orientation comparison limit
            // resizing to real orientation changes while the fragment is attached.
            if (IsAdded && Resources.Configuration?.Orientation != _prevOrientation)
            {
                if (IsMaximized)
                {
                    // The current state decides the new frame size, so a maximized view stays
                    // full-window after rotating.
                    SetMaximizedRendererFrameSize();
                }
                else
                {
                    SetMinimizedRendererFrameSize();
                }

                _prevOrientation = Resources.Configuration?.Orientation ?? Orientation.Undefined;
            }
        }

        public async Task<bool> LoadModels(Case order, Action<float> progressAction, CancellationTokenSource cancellation)
        {
            _gestureDetector?.Dispose();
            _gestureDetector = null;

            var modelsToDownload = CaseManager.FilterModelsNonCached(order.Id, order.RestorationModelInfo);
            // Splits the reported progress between download and load. If anything must be
            // downloaded, download fills 0–0.5 and loading fills 0.5–1. For example, download 0.6
            // reports 0.3, and load 0.4 reports 0.5 + 0.4 × 0.5 = 0.7. With nothing to download
            // the ratio is 0, so load progress is reported unchanged.
            var ratioProgressForDownload = modelsToDownload.Count == 0 ? 0f : 0.5f;
            // Margin lines depend only on whether Mesh appears in the static list of supported
            // model types, not on this order.
            var showMarginLines = SupportedModelTypes.SupportedModelTypesForLabClinic.Contains(ModelType.Mesh);

            // Downloads only when some filtered model has no resource file. An empty list makes
            // All return true, so the download is skipped.
            if (!modelsToDownload.All(info => CaseManager.ResourceExists(info.ModelResource.Filename, order.Id)))
            {
                await _modelDownloader.DownloadModels(order.RegionId,
                    order.Id,
                    modelsToDownload,
                    progress => progressAction((float)(progress * ratioProgressForDownload)),
                    cancellation);
            }

            var (sliders, isColorSliderAvailable) = await _model3DRenderFragment.LoadCached3DModels(_modelHandler,
                                                                        order.Id,
                                                                        order.RestorationModelInfo,
                                                                        showMarginLines,
                                                                        renderingStarted: () => {
                                                                            // The rendering-started callback shows the view
                                                                            // through RunOnUiThread, because view visibility
                                                                            // must be changed on the UI thread.
                                                                            Activity.RunOnUiThread(() => View.Visibility = ViewStates.Visible);
                                                                        },
                                                                        progress => progressAction((float)(ratioProgressForDownload + progress * (1 - ratioProgressForDownload))),
                                                                        cancellation.Token);

            // The slider labels are assigned here, right before Setup, whether or not
            // InitLocalizedResources has run yet.
            _sliderView.LightOnText = ResourceContext.GetString(Resource.String.view__3d__sliders_light_on);
            _sliderView.LightOffText = ResourceContext.GetString(Resource.String.view__3d__sliders_light_off);
            _sliderView.ColorOnText = ResourceContext.GetString(Resource.String.view__3d__sliders_color_on);
            _sliderView.ColorOffText = ResourceContext.GetString(Resource.String.view__3d__sliders_color_off);

            _sliderView.Setup(_modelHandler, sliders, isColorSliderAvailable);

            // Set again on the current thread so the view is visible even if the renderingStarted
            // callback never ran.
            View.Visibility = ViewStates.Visible;
            // Every successful load ends minimized, which also resets the sliders and starts
            // auto-rotation.
            Minimize();

            // Created last, so a tap can request maximizing only once the models and sliders are
            // ready.
            _gestureDetector = new GestureDetector(Activity, this);

            // Returns SequenceEqualById over the order's requested models and the sliders returned
            // by loading, so the caller can compare what was asked for with what loaded.
            return order.RestorationModelInfo.SequenceEqualById(sliders);
        }

        public void Maximize()
        {
            // A maximized model rotates only by touch. Rotation limits are lifted and auto-spin
            // stops.
            _autoRotateTimer.Stop();

            _model3DRenderFragment.RestrictRotations = false;
            _isInScreenshotMode = false;

            IsMaximized = true;
            ShowElementsForMaximizedView();
            SetMaximizedRendererFrameSize();
        }

        public void Minimize()
        {
            // Reset is called on every minimize, including the one at the end of LoadModels.
            _sliderView.Reset();

            // Rotations are restricted in the minimized state, and auto-rotation takes over.
            _model3DRenderFragment.RestrictRotations = true;
            _autoRotateTimer.Start();
            _isInScreenshotMode = false;

            IsMaximized = false;
            ShowElementsForMinimizedView();
            SetMinimizedRendererFrameSize();
        }

        /// <summary>
        /// Screenshot mode keeps IsMaximized true and leaves the frame size unchanged. It only
        /// swaps controls and stops auto-rotation.
        /// </summary>
        public void Screenshot()
        {
            _autoRotateTimer.Stop();
            _isInScreenshotMode = true;

            IsMaximized = true;

            ShowElementsForScreenshotView();
        }

        /// <summary>
        /// Hides the slider panel at once and sets the background to the lit colour with zero
        /// duration, so no fade is visible when switching states.
        /// </summary>
        private void SetViewStateAsDefault()
        {
            // Maximize and Minimize set IsMaximized before this runs. As a result, HideSlider
            // shows the add-screenshot button only when entering the maximized state.
            HideSlider(false);
            AnimateBackgroundColor(_inflatedView, true, 0);
        }

        private void ShowElementsForMaximizedView()
        {
            SetViewStateAsDefault();
            // Turns the add-screenshot button back on after Screenshot or Minimize disabled it.
            _btnAddScreenshot.Enabled = true;
            _menuButtonsTop.AnimateVisibility(ViewStates.Visible, 700);
            _btnAddScreenshot.AnimateVisibility(ViewStates.Visible);
            _areaOfInterestLayout.AnimateVisibility(ViewStates.Gone);
            _ibScreenshot.AnimateVisibility(ViewStates.Gone);
            _rlContinueButton.AnimateVisibility(ViewStates.Gone);
            _txtAreaOfInterest.AnimateVisibility(ViewStates.Gone);
        }

        private void ShowElementsForMinimizedView()
        {
            SetViewStateAsDefault();
            _btnAddScreenshot.Enabled = false;
            _menuButtonsTop.AnimateVisibility(ViewStates.Gone);
            _btnAddScreenshot.AnimateVisibility(ViewStates.Gone);
            _areaOfInterestLayout.AnimateVisibility(ViewStates.Gone);
            _ibScreenshot.AnimateVisibility(ViewStates.Gone);
            _rlContinueButton.AnimateVisibility(ViewStates.Gone);
            _txtAreaOfInterest.AnimateVisibility(ViewStates.Gone);
        }

        private void ShowElementsForScreenshotView()
        {
            // The screenshot controls first fade out over 700 ms. After 500 ms, the screenshot
            // control set fades back in, including the capture button and the continue button. The
            // add-screenshot button stays hidden.
            _btnAddScreenshot.AnimateVisibility(ViewStates.Gone, 700);
            _ibHelp.AnimateVisibility(ViewStates.Gone, 700);
            _slidersButton.AnimateVisibility(ViewStates.Gone, 700);
            _ibMinimize.AnimateVisibility(ViewStates.Gone, 700);
            _txtSliders.AnimateVisibility(ViewStates.Gone, 700);
            _txtHelp.AnimateVisibility(ViewStates.Gone, 700);

            var handler = new Android.OS.Handler();
            handler.PostDelayed(() =>
            {
                _menuButtonsTop.AnimateVisibility(ViewStates.Visible, 700);
                _areaOfInterestLayout.AnimateVisibility(ViewStates.Visible, 700);
                _txtAreaOfInterest.AnimateVisibility(ViewStates.Visible, 700);
                _txtSliders.AnimateVisibility(ViewStates.Visible, 700);
                _txtHelp.AnimateVisibility(ViewStates.Visible, 700);
                _ibMinimize.AnimateVisibility(ViewStates.Visible, 700);
                _rlContinueButton.AnimateVisibility(ViewStates.Visible, 700);
                _ibScreenshot.AnimateVisibility(ViewStates.Visible, 700);
                _slidersButton.AnimateVisibility(ViewStates.Visible, 700);
                _ibHelp.AnimateVisibility(ViewStates.Visible, 700);
            }, 500);

            // Disabled so it cannot start screenshot mode again. ShowElementsForMaximizedView
            // turns it back on.
            _btnAddScreenshot.Enabled = false;
        }

        private void SetMaximizedRendererFrameSize()
        {
            // The maximized camera uses the full window size, and the parent's height is set to
            // the window height to match.
            var(width, height) = Activity.GetWindowSize();

            _model3DRenderFragment.SetupCamera(width, height);

            var frameLayoutParams = ParentView.LayoutParameters;
            frameLayoutParams.Height = height;
            ParentView.LayoutParameters = frameLayoutParams;
        }

        private void SetMinimizedRendererFrameSize()
        {
            var (width, height) = Activity.GetWindowSize();
            // Tablets subtract a horizontal padding from the window width; phones use the full
            // width. For example, a 1600 px window with 200 px padding gives a 1400 px camera
            // width. The height is always a fixed dimension.
            var modelWidth = Activity.IsTablet()
                ? width - Resources.GetDimensionPixelSize(Resource.Dimension.tabletsModel3DMinimizedPaddingHorizontal)
                : width;
            var modelHeight = Activity.Resources.GetDimensionPixelSize(Resource.Dimension.order_info_3d_height);
            _model3DRenderFragment.SetupCamera(modelWidth, modelHeight);
        }

        /// <summary>
        /// Animates between black and the primary colour: lit goes from black to primary, unlit
        /// goes from primary to black. The root view's background and the status bar use the same
        /// colours and duration.
        /// </summary>
        private void AnimateBackgroundColor(View view, bool turnLightOn, int duration = ApplicationParameters.LightChangeDuration)
        {
            var colorFrom = turnLightOn ? (int)Android.Graphics.Color.Black : ContextCompat.GetColor(Activity, Resource.Color.primaryColor);
            var colorTo = turnLightOn ? ContextCompat.GetColor(Activity, Resource.Color.primaryColor) : (int)Android.Graphics.Color.Black;

            AnimateViewColor(view, colorFrom, colorTo, duration);
            AnimateStatusBarColor(colorFrom, colorTo, duration);
        }

        private void AnimateStatusBarColor(int startingColor, int endingColor, int duration = 1000)
        {
            var colorAnimation = ValueAnimator.OfInt(startingColor, endingColor);

            // The listener gets the Activity rather than a view, because the status bar belongs to
            // the window.
            colorAnimation.AddUpdateListener(new ViewColorAnimationListener(Activity));
            // An ArgbEvaluator blends each colour channel separately. A plain int animation would
            // pass through unrelated colours between the two packed values.
            colorAnimation.SetEvaluator(new ArgbEvaluator());
            colorAnimation.SetInterpolator(new DecelerateInterpolator());
            colorAnimation.SetDuration(duration);
            colorAnimation.Start();
        }

        private void AnimateViewColor(View view, int startingColor, int endingColor, int duration = 1000)
        {
            // Animating the "backgroundColor" property makes the animator call the view's
            // setBackgroundColor on each frame.
            var colorAnimation = ObjectAnimator.OfInt(view, "backgroundColor", startingColor, endingColor);
            colorAnimation.SetDuration(duration);
            colorAnimation.SetEvaluator(new ArgbEvaluator());
            colorAnimation.SetInterpolator(new DecelerateInterpolator());
            colorAnimation.AddUpdateListener(new ViewColorAnimationListener(view));
            colorAnimation.Start();
        }

        private void ShowSlider()
        {
            _slidersButton.Selected = true;
            _sliderView.AnimateVisibility(ViewStates.Visible, 700);
            // While maximized outside screenshot mode, the slider panel and the add-screenshot
            // button swap places.
            if (IsMaximized && !_isInScreenshotMode)
            {
                _btnAddScreenshot.AnimateVisibility(ViewStates.Gone, 700);
            }
        }

        private void HideSlider(bool animated = true)
        {
            _slidersButton.Selected = false;
            // A zero duration hides the panel at once. SetViewStateAsDefault uses this when
            // switching states.
            _sliderView.AnimateVisibility(ViewStates.Gone, animated ? 500 : 0);
            if (IsMaximized && !_isInScreenshotMode)
            {
                _btnAddScreenshot.AnimateVisibility(ViewStates.Visible, 700);
            }
        }

        #region Event handlers

        private void HandleRotationCompleted(object sender, ElapsedEventArgs e)
        {
            // Skips ticks while the user is touching the model, so auto-spin never fights manual
            // rotation.
            if (!_model3DRenderFragment.IsInteractionActive)
            {
                _modelHandler.Renderer.InteractionBegan();
                // 360 / 20 = 18 degrees.
                const float degreesToRotate = 360 / PreferredFramesPerSec;
                // 2π × 18 / 360 / 3 = π/30, about 0.105 rad per tick. At 20 ticks per second that
                // is 60 ticks per full turn, or one revolution every 3 seconds.
                float timerDisabledRotatePerFrame = 2 * (float)Math.PI * degreesToRotate / 360 / 3;

                _modelHandler.Renderer.UpdateRendering = true;
                _modelHandler.Renderer.Rotate3D(timerDisabledRotatePerFrame, 0, 1);

                // This runs on a timer thread, so the frame is drawn through RunOnUiThread.
                Activity.RunOnUiThread(_model3DRenderFragment.Render);
            }
        }

        private void OnTextureChanged(object sender, bool e)
        {
            // The slider view has already applied the new texture to the shared model handler, so
            // only a re-render is needed here.
            _model3DRenderFragment.UpdateRenderer();
        }

        private void OnBackgroundChanged(object sender, bool e)
        {
            // The flag from the slider selects the colours: true animates to the lit primary
            // colour, false animates to black.
            AnimateBackgroundColor(_inflatedView, e);
        }

        private void OnOpacityChanged(object sender, float e)
        {
            _model3DRenderFragment.UpdateRenderer();
        }

        private void HandleMinimizeClick(object sender, EventArgs e)
        {
            // Only raises the event. The state changes when someone calls Minimize.
            MinimizeRequested?.Invoke(this, true);
        }

        private void HandleInitializeScreenshotClick(object sender, EventArgs e)
        {
            Screenshot();
        }

        private void HandleFinishScreenshotClick(object sender, EventArgs e)
        {
            // Captures the model frame's on-screen rectangle in global coordinates and passes it
            // to the render fragment to crop the screenshot.
            var rect = new Rect();
            _inflatedView.FindViewById<View>(Resource.Id.flModel3D).GetGlobalVisibleRect(rect);
            var bitmap = _model3DRenderFragment.TakeScreenshot(rect);
            ScreenshotTaken?.Invoke(this, bitmap);
        }

        private void HandleSlidersClick(object sender, EventArgs e)
        {
            if (IsSliderActive)
            {
                HideSlider(true);
            }
            else
            {
                ShowSlider();
            }
        }

        private void HandleHelpClick(object sender, EventArgs e)
        {
            // Disabled for a short delay so repeated taps cannot stack several help sheets.
            _ibHelp.Enabled = false;
            new HelpCenterFragment
            {
                // The help guide shown depends on the mode: the screenshot guide in screenshot
                // mode, otherwise the 3D guide.
                GuideType = _isInScreenshotMode ? GuideType.Screenshot : GuideType.Model3D,
                IsModal = true
            }.Show(Activity, Activity.IsTablet(), FragmentTransition.SlideFromBottom);
            new Handler().PostDelayed(() => _ibHelp.Enabled = true, ApplicationParameters.GuideEnableDelay);
        }

        public bool OnDoubleTap(MotionEvent e)
        {
            // Double taps reach the renderer only when maximized. Returning false leaves the event
            // unconsumed.
            if (IsMaximized)
            {
                _model3DRenderFragment.OnDoubleTap();
            }

            return false;
        }
        
        public bool OnDoubleTapEvent(MotionEvent e) => false;

        /// <summary>
        /// When maximized, a single tap only closes an open slider panel. When minimized, it asks
        /// to be maximized. It always reports the tap as handled.
        /// </summary>
        public bool OnSingleTapConfirmed(MotionEvent e)
        {
            if (IsMaximized)
            {
                if (IsSliderActive)
                {
                    HideSlider();
                }
            }
            else
            {
                MaximizeRequested?.Invoke(this, true);
            }

            return  true;
        }

        public bool OnDown(MotionEvent e) => false;

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

        public void OnLongPress(MotionEvent e) { }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

        public void OnShowPress(MotionEvent e) { }

        public bool OnSingleTapUp(MotionEvent e) => false;

        public bool OnTouch(View v, MotionEvent e)
        {
            // When the detector reports the event as handled, the event does not reach the
            // renderer and auto-rotation keeps running.
            if (_gestureDetector != null && _gestureDetector.OnTouchEvent(e))
            {
                return false;
            }

            // Any other touch stops auto-rotation. Only Minimize starts it again.
            _autoRotateTimer.Stop();

            // The renderer's own result decides whether the touch is consumed.
            return _model3DRenderFragment.OnTouch(v, e);
        }

        #endregion
    }
}
