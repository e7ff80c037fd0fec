using Android.Content;
using Android.Graphics;

namespace LanlaZa.Mobile.Droid.Shared.Utils
{
    /// <summary>
    /// Picks the app's text font for the current language: Roboto for the languages Open Sans does
    /// not cover (LanguageHelper.IsNotOrdinary), Open Sans otherwise.
    /// </summary>
    public static class ApplicationUISetup
    {
        public static Typeface DefaultFont { get; private set; }

        public static void SetupFonts(Context context)
        {
            DefaultFont = context.Resources.GetFont(LanguageHelper.IsNotOrdinary()
                ? Resource.Font.Roboto_Regular
                : Resource.Font.OpenSans_Regular);
        }
    }
}
