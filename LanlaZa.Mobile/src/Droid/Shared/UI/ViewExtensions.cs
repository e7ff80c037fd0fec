/*
 * Fades a view in or out over a given number of milliseconds, with a default of 700. Showing makes
 * the view visible at once and fades it in, while hiding fades it out and applies the new
 * visibility only when the fade ends.
 */
using Android.Views;
using Android.Views.Animations;

namespace LanlaZa.Mobile.Droid.Shared.UI
{
    public static class ViewExtensions
    {
        public static void AnimateVisibility(this View view, ViewStates toViewState, int duration = 700)
        {
            // Skips the work only when no animation is attached and the view is already in the
            // target state, so a pending animation is always replaced.
            if (view.Animation == null && view.Visibility == toViewState)
            {
                return;
            }

            if (toViewState == ViewStates.Visible)
            {
                // Visibility is set first so the fade-in can actually be seen.
                view.Visibility = toViewState;
                var fadeIn = new AlphaAnimation(0.0f, 1.0f) { Duration = duration };
                view.StartAnimation(fadeIn);
            }
            else
            {
                var fadeOut = new AlphaAnimation(1.0f, 0.0f) { Duration = duration };
                view.StartAnimation(fadeOut);
                // The view stays visible during the fade-out and takes the target state, Invisible
                // or Gone, once the animation ends.
                view.Animation.AnimationEnd += (o, e) => { view.Visibility = toViewState; };
            }
        }
    }
}
