/*
 * Shows a bitmap, lets the user draw on it or place rotatable arrow overlays, and on confirm
 * screenshots the result, crops it to the image area and hands it to the AddImage callback. The
 * layout is built in OnCreateView, and the OK button stays disabled until the first global layout
 * has sized the side strips next to the image. The drawing toolbox and the arrow toolbox shut each
 * other: opening one closes the other. _rotaryArrowViews holds every arrow added to the image
 * container, and SelectArrow keeps the Selected flag and the circle display of an arrow in step.
 * Screen orientation is locked while the view exists, and Reset unlocks it and releases the bitmap
 * when the view is destroyed.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Custom;
using CommunicateApp.Droid.UI.Fragments.Guides;
using System;
using System.Collections.Generic;
using System.Linq;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.Droid.Shared;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using Application = Android.App.Application;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    public class EditImageFragment : FormSheetFragment, ViewTreeObserver.IOnGlobalLayoutListener
    {
        #region Components

        private RecyclerView _editImageRecycler;
        private ImageToolbarAdappter _adapter;
        private LinearLayoutManager _layoutManager;

        private ImageView _imageView;
        private DrawingView _drawingView;

        private RelativeLayout _toolbarRelativeLayout;
        private RelativeLayout _rlOkButton;
        private RelativeLayout _rlImageParentView;

        private LinearLayout _arrowToolboxLayout;
        private FrameLayout _drawToolboxLayout;

        private ImageButton _backImageButton;
        private ImageButton _arrowImageButton;
        private ImageButton _infoImageButton;
        private ImageButton _drawImageButton;
        private ImageButton _okImageButton;
        private ImageButton _addArrowImageButton;
        private ImageButton _deleteArrowImageButton;

        private ProgressBar _progressBar;

        private TextView _txtAddAnnotations;
        private TextView _txtDraw;
        private TextView _txtArrow;
        private TextView _txtHelp;
        private TextView _txtDone;

        private List<RotaryArrowView> _rotaryArrowViews;
        #endregion

        /// <summary>
        /// Backing bitmap owned by this fragment; replacing or clearing it through Image disposes
        /// the previous one.
        /// </summary>
        private Bitmap _image;
        public Bitmap Image
        {
            get { return _image; }
            // Can be set before the view exists, because InitViews pushes the current value into
            // the ImageView; afterwards each set updates the ImageView at once.
            set
            {
                _image?.Dispose();
                _image = value;
                _imageView?.SetImageBitmap(value);
            }
        }

        private bool _arrowToolboxWasActive;
        private bool _drawingToolboxWasActive;

        /// <summary>
        /// Receives the final cropped bitmap from ConfirmBitmap; the fragment shows its progress
        /// bar but does not dismiss itself after calling it.
        /// </summary>
        public Action<Bitmap> AddImage;
        private View _aboveDrawingView;
        private View _belowDrawingView;
        private View _leftOfDrawingView;
        private View _rightOfDrawingView;
        private TextView _txtAdd;
        private TextView _txtRemove;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Keeps the layout fixed while editing, so the side-strip widths measured once in
            // OnGlobalLayout stay valid; Reset sets the orientation back to Unspecified.
            Activity.RequestedOrientation = ScreenOrientation.Locked;

            var inflatedView = inflater.Inflate(Resource.Layout.EditImageLayout, container, false);

            InitViews(inflatedView);

            InitClickDelegates();

            // Runs after layout, when the image view's X position is known; OnGlobalLayout removes
            // the listener again.
            _rlImageParentView.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            return inflatedView;
        }

        public override void InitLocalizedResources()
        {
            _txtDone.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.done_uppercase);
            _txtAddAnnotations.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.add_annotations);
            _txtHelp.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.help_uppercase);
            _txtArrow.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.arrow);
            _txtDraw.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.draw);
            _txtAdd.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.add);
            _txtRemove.Text = ResourceContext.GetString(Portal.Mobile.Shared.Resource.String.remove);

            // Rebinds the toolbar rows so they pick up the new strings.
            _adapter.NotifyDataSetChanged();
        }

        public void OnGlobalLayout()
        {
            // Sizes the side strips from the laid-out image position; this needs a finished
            // layout, which is why it runs here and not in OnCreateView.
            SetDrawingViewMarginOnSides();

            // Unregisters straight away so the margins are computed only once, not on every later
            // layout pass.
            _rlImageParentView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            // Confirming is only possible from here on; InitClickDelegates disabled the button so
            // a screenshot cannot be taken before the strips are sized.
            _okImageButton.Enabled = true;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            Reset();
        }

        public override void Dismiss()
        {
            // As a popover the fragment closes itself; otherwise it is removed by popping the
            // activity's back stack.
            if (IsPopover)
            {
                base.Dismiss();
            }
            else
            {
                Activity?.SupportFragmentManager.PopBackStack();
            }
        }

#region Events

        private void InitClickDelegates()
        {
            _backImageButton.Click += BackClick;
            _arrowImageButton.Click += ArrowClick;
            _infoImageButton.Click += InfoClick;
            _drawImageButton.Click += DrawClick;
            _okImageButton.Click += ConfirmScreenshotClick;
            // Stays disabled until OnGlobalLayout has run.
            _okImageButton.Enabled = false;
            _addArrowImageButton.Click += AddArrowClick;
            _deleteArrowImageButton.Click += DeleteArrowClick;
        }

        private void InitViews(View inflatedView)
        {
            _rotaryArrowViews = new List<RotaryArrowView>();
            _toolbarRelativeLayout = inflatedView.FindViewById<RelativeLayout>(Resource.Id.layoutToolbar);
            _rlImageParentView = inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlImage);
            _rlOkButton = inflatedView.FindViewById<RelativeLayout>(Resource.Id.rlBottomButtonView);
            _rlOkButton.Alpha = 1;

            _imageView = inflatedView.FindViewById<ImageView>(Resource.Id.imageView);
            // Applies a bitmap that was assigned to Image before the view was created.
            _imageView.SetImageBitmap(Image);

            _drawingView = inflatedView.FindViewById<DrawingView>(Resource.Id.drawingView);

            _backImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibBackEditImage);
            _arrowImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibArrowEditImage);
            _infoImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibInfoEditImage);
            _drawImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibDrawingEditImage);

            _arrowToolboxLayout = inflatedView.FindViewById<LinearLayout>(Resource.Id.rlBottomButtonLayout);
            _addArrowImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibAddArrow);
            _deleteArrowImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibRemoveArrow);

            _drawToolboxLayout = inflatedView.FindViewById<FrameLayout>(Resource.Id.flDrawingToolsHolder);

            _editImageRecycler = inflatedView.FindViewById<RecyclerView>(Resource.Id.rvEditImageToolbox);

            _aboveDrawingView = inflatedView.FindViewById(Resource.Id.viewUaboveDrawing);
            _belowDrawingView = inflatedView.FindViewById(Resource.Id.viewUbelowDrawing);
            _rightOfDrawingView = inflatedView.FindViewById(Resource.Id.viewRaboveDrawing);
            _leftOfDrawingView = inflatedView.FindViewById(Resource.Id.viewLbelowDrawing);

            _txtAddAnnotations = inflatedView.FindViewById<TextView>(Resource.Id.tvAddAnnotations);
            _txtDraw = inflatedView.FindViewById<TextView>(Resource.Id.tvDraw);
            _txtDone = inflatedView.FindViewById<TextView>(Resource.Id.tvDone);
            _txtHelp = inflatedView.FindViewById<TextView>(Resource.Id.tvHelp);
            _txtArrow = inflatedView.FindViewById<TextView>(Resource.Id.tvArrow);
            _txtAdd = inflatedView.FindViewById<TextView>(Resource.Id.tvAdd);
            _txtRemove = inflatedView.FindViewById<TextView>(Resource.Id.tvRemove);

            _progressBar = inflatedView.FindViewById<ProgressBar>(Resource.Id.pbLoadingScreen);
            _progressBar.Visibility = ViewStates.Gone;

            _okImageButton = inflatedView.FindViewById<ImageButton>(Resource.Id.ibOkEditImage);
            _okImageButton.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.ic_buttonok, null));
            _txtDone.SetText(Resource.String.Done);
            // The adapter's taps choose drawing colours or clear the canvas through EditImageTap.
            _adapter = new ImageToolbarAdappter(ResourceContext)
            {
                OnTap = EditImageTap
            };
            _layoutManager = new LinearLayoutManager(this.Context, LinearLayoutManager.Vertical, false);

            _editImageRecycler.SetLayoutManager(_layoutManager);
            _editImageRecycler.SetAdapter(_adapter);
        }

        /// <summary>
        /// Sets both side strips to the width of the gap left of the image. Example: with a 1080 px
        /// wide screen and the image at x = 140, each strip is 140 px wide and the right one starts
        /// at 1080 − 140 = 940.
        /// </summary>
        private void SetDrawingViewMarginOnSides()
        {
            int xPosition = (int)_imageView.GetX();

            RelativeLayout.LayoutParams leftParams = (RelativeLayout.LayoutParams)this._leftOfDrawingView.LayoutParameters;
            leftParams.Width = xPosition;
            this._leftOfDrawingView.LayoutParameters = leftParams;

            RelativeLayout.LayoutParams rightParams = (RelativeLayout.LayoutParams)this._rightOfDrawingView.LayoutParameters;
            rightParams.Width = xPosition;
            rightParams.LeftMargin = Resources.DisplayMetrics.WidthPixels - xPosition;
            this._rightOfDrawingView.LayoutParameters = rightParams;
        }

        /// <summary>
        /// Red, Black and Blue set the pen colour, Clear sets a transparent colour and ClearAll
        /// calls EraseAll; any other option changes nothing.
        /// </summary>
        private void EditImageTap(EditImageViewType option)
        {
            switch (option)
            {

                case EditImageViewType.Red:
                    _drawingView.SetColor(Color.ParseColor("#FF3D00"));
                    break;
                case EditImageViewType.Black:
                    _drawingView.SetColor(Color.ParseColor("#000000"));
                    break;
                case EditImageViewType.Blue:
                    _drawingView.SetColor(Color.ParseColor("#8BACFF"));
                    break;
                case EditImageViewType.Clear:
                    _drawingView.SetColor(Color.Transparent);
                    break;
                case EditImageViewType.ClearAll:
                    _drawingView.EraseAll();
                    break;
            }
        }

        /// <summary>
        /// Does nothing when no arrow is selected. Otherwise it removes the selected arrow from the
        /// container and the list, then selects whichever arrow is now last in the list, if any.
        /// </summary>
        private void DeleteArrowClick(object sender, EventArgs e)
        {
            var toDelete =
                _rotaryArrowViews.Find(x => x.Selected);
            if (toDelete != null)
            {
                _rlImageParentView.RemoveView(toDelete);
                _rotaryArrowViews.Remove(toDelete);

                // LastOrDefault gives null when the list is empty, and SelectArrow ignores null.
                SelectArrow(_rotaryArrowViews.LastOrDefault(), true);

            }
        }

        /// <summary>
        /// Keeps at most one arrow selected: the current one is cleared before the new arrow is
        /// added with Selected already set.
        /// </summary>
        private void AddArrowClick(object sender, EventArgs e)
        {
            SelectArrow(_rotaryArrowViews.Find(x => x.Selected), false);

            var newView = new RotaryArrowView(Activity)
            {
                Selected = true,
            };
            // Places the new arrow 20 px below the top of the drawing view, level with the right
            // edge of the left side strip.
            newView.SetY(20 + _drawingView.Top);
            newView.SetX(_leftOfDrawingView.Right);

            _rlImageParentView.AddView(newView);
            // Touching an arrow later selects it and switches the screen into arrow mode through
            // ArrowViewTouched.
            newView.ItemTouched += ArrowViewTouched;

            _rotaryArrowViews.Add(newView);

            // AddView put the arrow on top of the z-order; these calls raise the strips, toolbars,
            // buttons and progress bar above it again, so the arrow stays underneath them.
            _leftOfDrawingView.BringToFront();
            _rightOfDrawingView.BringToFront();
            _aboveDrawingView.BringToFront();
            _belowDrawingView.BringToFront();
            _toolbarRelativeLayout.BringToFront();
            _rlOkButton.BringToFront();
            _txtAddAnnotations.BringToFront();
            _arrowToolboxLayout.BringToFront();
            _progressBar.BringToFront();
        }

    /// <summary>
    /// Touching an arrow leaves drawing mode, opens the arrow toolbox if it is hidden, and moves
    /// the selection to the touched arrow.
    /// </summary>
    private void ArrowViewTouched(object sender, int e)
        {
            var touchedView = ((RotaryArrowView)sender);
            if (_drawToolboxLayout.Visibility == ViewStates.Visible)
            {
                _drawingView.SetDrawingDisabled();
                _drawImageButton.Selected = false;
                _drawToolboxLayout.Visibility = ViewStates.Gone;
                ToggleBackButtonVisibility(ViewStates.Visible);
            }
            if (_arrowToolboxLayout.Visibility == ViewStates.Gone)
            {
                _arrowImageButton.Selected = true;
                _arrowToolboxLayout.Visibility = ViewStates.Visible;
            }

            // The previous selection is cleared first, so only the touched arrow ends up selected
            // even if it was already selected.
            SelectArrow(_rotaryArrowViews.Find(x => x.Selected), false);
            SelectArrow(touchedView, true);

        }

        private void BackClick(object sender, EventArgs ea)
        {
            this.Dismiss();
        }

        /// <summary>
        /// Null is ignored, so callers can pass the result of Find or LastOrDefault directly.
        /// </summary>
        private void SelectArrow(RotaryArrowView arrowView, bool selected)
        {
            if (arrowView != null)
            {
                arrowView.Selected = selected;
                if (selected)
                {
                    arrowView.ShowCircle();
                }
                else
                {
                    arrowView.HideCircle();
                }
            }
        }

        private void ConfirmScreenshotClick(object sender, EventArgs ea)
        {
            // Disabled first so a second tap cannot start another capture while this one runs.
            _okImageButton.Enabled = false;
            CollectStatistics();
            ConfirmBitmap();
        }

        private void InfoClick(object sender, EventArgs ea)
        {
            // Stops repeated taps from opening several help screens; the button comes back after
            // ApplicationParameters.GuideEnableDelay.
            _infoImageButton.Enabled = false;
            new Handler().PostDelayed(() => _infoImageButton.Enabled = true, ApplicationParameters.GuideEnableDelay);
            var helpCenterFragment = new HelpCenterFragment
            {
                GuideType = GuideType.ImageFlow,
                IsModal = true
            };

            helpCenterFragment.Show(Activity, Activity.IsTablet(), FragmentPresenterExtensions.FragmentTransition.FlowForward);
        }

        /// <summary>
        /// Toggles the arrow toolbox. If drawing was active, it leaves drawing mode, selects the
        /// last arrow and opens the arrow toolbox; hiding the toolbox keeps the current arrow
        /// selection.
        /// </summary>
        private void ArrowClick(object sender, EventArgs ea)
        {
            _arrowToolboxLayout.BringToFront();

            if (_drawToolboxLayout.Visibility == ViewStates.Visible)
            {
                _drawingView.SetDrawingDisabled();
                _drawImageButton.Selected = false;
                _drawToolboxLayout.Visibility = ViewStates.Gone;
                SelectArrow(_rotaryArrowViews.LastOrDefault(), true);
                ToggleBackButtonVisibility(ViewStates.Visible);

            }
            if (_arrowToolboxLayout.Visibility == ViewStates.Gone)
            {
                _arrowImageButton.Selected = true;
                _arrowToolboxLayout.Visibility = ViewStates.Visible;
                _arrowToolboxWasActive = true;
            }
            else
            {
                _arrowImageButton.Selected = false;
                _arrowToolboxLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Toggles drawing mode and resets the colour list first. Opening it closes the arrow
        /// toolbox, clears any arrow selection and starts with the same colour as the Red option.
        /// </summary>
        private void DrawClick(object sender, EventArgs ea)
        {
            _drawToolboxLayout.BringToFront();
            _adapter.Reset();
            if (_arrowToolboxLayout.Visibility == ViewStates.Visible)
            {
                _arrowImageButton.Selected = false;
                _arrowToolboxLayout.Visibility = ViewStates.Gone;
                SelectArrow(_rotaryArrowViews.Find(x => x.Selected), false);
            }
            if (_drawToolboxLayout.Visibility == ViewStates.Gone)
            {
                _drawImageButton.Selected = true;
                _drawToolboxLayout.Visibility = ViewStates.Visible;
                _drawingToolboxWasActive = true;

                _drawingView.SetColor(Android.Graphics.Color.ParseColor("#FF3D00"));
                // Draw mode hides the back button, but only where ToggleBackButtonVisibility
                // applies.
                ToggleBackButtonVisibility(ViewStates.Gone);
            }
            else
            {
                _drawingView.SetDrawingDisabled();
                _drawImageButton.Selected = false;
                _drawToolboxLayout.Visibility = ViewStates.Gone;
                ToggleBackButtonVisibility(ViewStates.Visible);
            }

        }

        /// <summary>
        /// Only acts on screens smaller than the large size class in landscape orientation; on all
        /// other screens the back button keeps its current visibility.
        /// </summary>
        private void ToggleBackButtonVisibility(ViewStates visibility)
        {
            var screenSizeMask = Resources.Configuration.ScreenLayout & ScreenLayout.SizeMask;
            if (screenSizeMask < ScreenLayout.SizeLarge && Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                _backImageButton.Visibility = visibility;
            }
        }

        private void CollectStatistics()
        {
        }

        #endregion

        /// <summary>
        /// Clears the arrow selection and hides toolboxes, buttons and labels before capturing, so
        /// none of them end up in the screenshot. Invisible keeps their space in the layout, so the
        /// image position does not move before the capture.
        /// </summary>
        private void ConfirmBitmap()
        {
            SelectArrow(_rotaryArrowViews.Find(x => x.Selected), false);

            _drawToolboxLayout.Visibility = ViewStates.Gone;
            _arrowToolboxLayout.Visibility = ViewStates.Gone;

            _backImageButton.Visibility = ViewStates.Invisible;
            _arrowImageButton.Visibility = ViewStates.Invisible;
            _infoImageButton.Visibility = ViewStates.Invisible;
            _drawImageButton.Visibility = ViewStates.Invisible;
            _okImageButton.Visibility = ViewStates.Invisible;

            _txtAddAnnotations.Visibility = ViewStates.Invisible;
            _txtDraw.Visibility = ViewStates.Invisible;
            _txtDone.Visibility = ViewStates.Invisible;
            _txtHelp.Visibility = ViewStates.Invisible;
            _txtArrow.Visibility = ViewStates.Invisible;

            Bitmap screenshot = ImageHelpers.TakeScreenshot(_rlImageParentView, _rlImageParentView.Width, _rlImageParentView.Height);
            // Passes the image view's rectangle inside the container and the larger intrinsic
            // dimension of its drawable, for example 3000 for a 3000×2000 image.
            var finalScreenshot = ImageHelpers.ScaleImageSubset(screenshot,
                (int)_imageView.GetX(), (int)_imageView.GetY(),
                _imageView.Width, _imageView.Height, Math.Max(_imageView.Drawable.IntrinsicWidth, _imageView.Drawable.IntrinsicHeight));
            // Shown only after the capture, so the spinner is not in the screenshot.
            _progressBar.Visibility = ViewStates.Visible;
            AddImage?.Invoke(finalScreenshot);
        }

        /// <summary>
        /// Called from OnDestroyView. It unlocks the orientation, releases the bitmap through the
        /// Image setter (which also clears the ImageView) and forces a garbage collection.
        /// </summary>
        void Reset()
        {
            Activity.RequestedOrientation = ScreenOrientation.Unspecified;
            Image?.Dispose();
            Image = null;
            GC.Collect();

        }
    }
}
