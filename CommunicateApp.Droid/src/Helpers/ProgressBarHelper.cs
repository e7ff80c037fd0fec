/*
 * Tints both the indeterminate and the determinate drawables of a progress bar with the
 * greenNumbers colour, using SrcIn so the colour takes each drawable's own shape and alpha.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace CommunicateApp.Droid.Helpers {
    public static class ProgressBarHelper {
        public static void SetProgressBarColor(ProgressBar progressBar, Context context) {
            progressBar.IndeterminateDrawable.SetColorFilter(context.Resources.GetColor(Resource.Color.greenNumbers, null), PorterDuff.Mode.SrcIn);
            progressBar.ProgressDrawable.SetColorFilter(context.Resources.GetColor(Resource.Color.greenNumbers, null), PorterDuff.Mode.SrcIn);
        }
    }
}
