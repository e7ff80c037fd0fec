using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;

namespace LanlaZa.Droid.Extensions
{
    public static class ContextExtensions
    {
        /// <summary>
        /// A screen whose shorter side is at least 600 dp counts as a tablet, whatever its
        /// orientation.
        /// </summary>
        public static bool IsTablet(this Context context)
        {
            return context.Resources.Configuration.SmallestScreenWidthDp >= 600;
        }

        public static bool IsLandscape(this Activity activity)
        {
            return activity.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
        }

        /// <summary>
        /// Closes the soft keyboard of the view that has the focus; without one there is nothing to
        /// close.
        /// </summary>
        public static void HideKeyboard(this Activity activity)
        {
            var focus = activity.CurrentFocus;
            if (focus == null)
                return;

            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(focus.WindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// The window's size in pixels, as the display reports it.
        /// </summary>
        public static (int width, int height) GetWindowSize(this Activity activity)
        {
            var metrics = activity.Resources.DisplayMetrics;
            return (metrics.WidthPixels, metrics.HeightPixels);
        }

        /// <summary>
        /// The soft keyboard counts as shown when it covers more than a sixth of the window.
        /// </summary>
        public static bool KeyboardVisible(this View view)
        {
            var root = view.RootView;
            var visible = new Rect();
            root.GetWindowVisibleDisplayFrame(visible);
            return root.Height - visible.Height() > root.Height / 6;
        }
    }
}
