/*
 * Shows the drawable of the ImageView in CurrentImage in a full-screen TouchImageView, animating
 * it from the thumbnail's on-screen rectangle to the fragment's own bounds, and animates it back
 * before closing. OnCreateView hides the back button and waits for the first global layout, which
 * runs CalculateBounds and then the zoom-in animation; the back button fades in when that
 * animation ends. A tap on back runs CloseAnimation, which measures the bounds again, shrinks the
 * image back to the thumbnail rectangle and then pops the back stack. _currentAnimator is shared
 * by both animations so that starting one cancels any that is still running. CurrentImage must be
 * set before the first layout, or CalculateBounds closes the fragment.
 */
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Fragment.App;
using CommunicateApp.Droid.UI.Custom;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    public class FullScreenImageFragment : Fragment, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Bundle key for the Tag of CurrentImage, saved in OnSaveInstanceState and copied back
        /// into Arguments on recreation.
        /// </summary>
        private const string ImageKey = "current_image";

        private View _inflatedView;
        private ImageButton _backFullScreenImageButton;
        public ImageView CurrentImage { get; set; }

        private TouchImageView _expandedTouchImageView;

        private Animator _currentAnimator;
        /// <summary>
        /// Set once by CloseAnimation and never cleared, so only the first close request runs.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Thumbnail rectangle after CalculateBounds: it is trimmed by the image matrix
        /// translation, expanded to the final aspect ratio and made relative to this fragment's
        /// view.
        /// </summary>
        private Rect _startBounds;
        private Rect _finalBounds;
        /// <summary>
        /// Scale at which the full view exactly covers _startBounds; the zoomed-in end scale is 1.
        /// </summary>
        private float _startScale;
        private Point _globalOffsetPoint;

        public override View OnCreateView(LayoutInflater inflater,
            ViewGroup container, Bundle savedInstanceState)
        {
            // Without a container the fragment has no view to show, so no layout is inflated.
            if (container == null)
            {
                return null;
            }
            if (savedInstanceState != null)
            {
                // Copies the saved key back into Arguments, using an empty string when it was not
                // saved.
                Arguments.PutString(ImageKey, savedInstanceState.GetString(ImageKey, string.Empty));
            }
            Activity.Window.SetBackgroundDrawableResource(Resource.Color.transparentDarkGray);

            _inflatedView = inflater.Inflate(Resource.Layout.FullScreenImageLayout, container, false);
            _backFullScreenImageButton = _inflatedView.FindViewById<ImageButton>(Resource.Id.ibBackFullScreenImage);
            // A zero-length fade to 0 with FillAfter hides the button at once until the zoom-in
            // finishes.
            AnimateBackButtonVisibility(false, 0);
            _expandedTouchImageView = _inflatedView.FindViewById<TouchImageView>(Resource.Id.imageView);
            if (_inflatedView.ViewTreeObserver.IsAlive)
            {
                _inflatedView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            }

            _backFullScreenImageButton.Click += (sender, args) =>
            {
                CloseAnimation();
            };
            return _inflatedView;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Stores the thumbnail's Tag as a string, or null when there is no image or no tag.
            outState.PutString(ImageKey, CurrentImage?.Tag?.ToString());
        }

        public void OnGlobalLayout()
        {
            // Runs the zoom-in after the first layout, when the global rectangles are known, and
            // unregisters so it runs only once.
            ZoomImageFromThumb();
            if (_inflatedView.ViewTreeObserver.IsAlive)
            {
                _inflatedView.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            }
        }

        private void AnimateBackButtonVisibility(bool visible, long duration)
        {
            if (_backFullScreenImageButton == null)
            {
                return;
            }

            AlphaAnimation alphaAnimation;
            if (visible)
            {
                alphaAnimation = new AlphaAnimation(0, 1);
            }
            else
            {
                alphaAnimation = new AlphaAnimation(1, 0);
            }

            alphaAnimation.Duration = duration;
            // FillAfter keeps the final alpha after the animation ends; without it the button
            // would jump back to its previous look.
            alphaAnimation.FillAfter = true;
            _backFullScreenImageButton.StartAnimation(alphaAnimation);
        }

        private void CalculateBounds()
        {
            // If there's an animation in progress, cancel it immediately and
            // proceed with this one.
            if (_currentAnimator != null)
            {
                _currentAnimator.Cancel();
            }

            _startBounds = new Rect();
            _finalBounds = new Rect();
            _globalOffsetPoint = new Point();

            // The start bounds are the global visible rectangle of the thumbnail,
            // and the final bounds are the global visible rectangle of the container
            // view. Also set the container view's offset as the origin for the
            // bounds, since that's the origin for the positioning animation
            // properties (X, Y).
            if (Activity == null)
            {
                // Without an activity the rectangles stay empty and nothing is shown.
                return;
            }

            if (CurrentImage == null)
            {
                Close();
                return;
            }

            // Narrows the thumbnail rectangle by the image's horizontal matrix translation on both
            // sides. Example: left 100, right 500 and translation 50 give left 150 and right 450.
            CurrentImage.GetGlobalVisibleRect(_startBounds);
            float[] values = new float[9];
            CurrentImage.ImageMatrix.GetValues(values);

            float globalTranslateX = values[Matrix.MtransX];
            _startBounds.Left = _startBounds.Left + (int)globalTranslateX;
            _startBounds.Right = _startBounds.Right - (int)globalTranslateX;

            _inflatedView.GetGlobalVisibleRect(_finalBounds, _globalOffsetPoint);
            // Both rectangles are moved to the origin of this fragment's view, because X and Y are
            // animated in that view's coordinates.
            _startBounds.Offset(-_globalOffsetPoint.X, -_globalOffsetPoint.Y);
            _finalBounds.Offset(-_globalOffsetPoint.X, -_globalOffsetPoint.Y);

            // Adjust the start bounds to be the same aspect ratio as the final
            // bounds using the "center crop" technique. This prevents undesirable
            // stretching during the animation. Also calculate the start scaling
            // factor (the end scaling factor is always 1.0).
            if ((_finalBounds.Width() / (float)_finalBounds.Height() > _startBounds.Width() / (float)_startBounds.Height()))
            {
                // Example for the other branch: final 1000×2000 (ratio 0.5) against start 300×300
                // (ratio 1) gives scale 300/1000 = 0.3, height 600, and 150 px added above and
                // below, so the start rectangle becomes 300×600.
                _startScale = _startBounds.Height() / (float)_finalBounds.Height();
                float startWidth = _startScale * _finalBounds.Width();
                float deltaWidth = (startWidth - _startBounds.Width()) / 2;
                _startBounds.Left -= (int)deltaWidth;
                _startBounds.Right += (int)deltaWidth;
            }
            else
            {
                _startScale = _startBounds.Width() / (float)_finalBounds.Width();
                float startHeight = _startScale * _finalBounds.Height();
                float deltaHeight = (startHeight - _startBounds.Height()) / 2;
                _startBounds.Top -= (int)deltaHeight;
                _startBounds.Bottom += (int)deltaHeight;
            }

            // Show the zoomed-in view. When the animation begins, it will
            // position the zoomed-in view in the place of the thumbnail.
            _expandedTouchImageView.SetImageDrawable(CurrentImage.Drawable);
            _expandedTouchImageView.Visibility = ViewStates.Visible;
        }

        private void ZoomImageFromThumb()
        {
            CalculateBounds();

            // Set the pivot point for SCALE_X and SCALE_Y transformations to the
            // top-left corner of the zoomed-in view (the default is the center of
            // the view).
            _expandedTouchImageView.PivotX = 0f;
            // Scaling from the top-left corner makes X and Y match the rectangle's left and top
            // edges at every scale.
            _expandedTouchImageView.PivotY = 0f;

            // Construct and run the parallel animation of the four translation and
            // scale properties (X, Y, SCALE_X, and SCALE_Y).
            AnimatorSet set = new AnimatorSet();
            set.Play(ObjectAnimator.OfFloat(_expandedTouchImageView, View.X, _startBounds.Left,
                    _finalBounds.Left))
                .With(ObjectAnimator.OfFloat(_expandedTouchImageView, View.Y, _startBounds.Top,
                        _finalBounds.Top))
                .With(ObjectAnimator.OfFloat(_expandedTouchImageView, View.ScaleXs.Name, _startScale, 1f))
                .With(ObjectAnimator.OfFloat(_expandedTouchImageView, View.ScaleYs.Name, _startScale,
                        1f));
            // One second with deceleration; when it ends the back button fades in over another
            // second.
            set.SetDuration(1000);
            set.SetInterpolator(new DecelerateInterpolator());
            set.AnimationEnd += (sender, e) =>
            {
                AnimateBackButtonVisibility(true, 1000);
                _currentAnimator = null;
            };
            set.AnimationCancel += (sender, e) =>
            {
                _currentAnimator = null;
            };
            set.Start();
            _currentAnimator = set;
        }

        /// <summary>
        /// Re-measures the thumbnail with CalculateBounds, because it may have moved since the
        /// zoom-in, then animates X, Y and scale from their current values back to the start
        /// rectangle and scale.
        /// </summary>
        public void CloseAnimation()
        {
            if (_isClosing)
            {
                return;
            }
            _isClosing = true;
            CalculateBounds();
            AnimateBackButtonVisibility(false, 300);
            AnimatorSet set = new AnimatorSet();
            if (_expandedTouchImageView.IsZoomed())
            {
                // When the user has zoomed in, AnimateClose gets an 800 ms head start before the
                // shrink begins.
                set.StartDelay = 800;
            }
            _expandedTouchImageView.AnimateClose();
            set.Play(ObjectAnimator.OfFloat(_expandedTouchImageView, View.X, _startBounds.Left))
                .With(ObjectAnimator.OfFloat(_expandedTouchImageView, View.Y, _startBounds.Top))
                .With(ObjectAnimator.OfFloat(_expandedTouchImageView, View.ScaleXs.Name, _startScale))
                .With(ObjectAnimator.OfFloat(_expandedTouchImageView, View.ScaleYs.Name, _startScale));
            set.SetDuration(1000);
            set.SetInterpolator(new DecelerateInterpolator());
            // Whether the shrink ends or is cancelled, the fragment is popped and the expanded
            // view hidden.
            set.AnimationEnd += (sender, e) =>
            {
                Close();
                if (_expandedTouchImageView != null)
                {
                    _expandedTouchImageView.Visibility = ViewStates.Gone;
                }
                _currentAnimator = null;
            };
            set.AnimationCancel += (sender, e) =>
            {
                Close();
                _expandedTouchImageView.Visibility = ViewStates.Gone;
                _currentAnimator = null;
            };
            set.Start();
            _currentAnimator = set;
        }

        public void Close()
        {
            // Does nothing once the fragment is detached from its activity.
            Activity?.SupportFragmentManager.PopBackStack();
        }
    }
}
