using Android.App;
using Android.Content;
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
    }
}
