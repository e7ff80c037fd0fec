/*
 * Holds the app's fixed color values as hex strings and as parsed colors, plus helpers for
 * pixel-to-dp conversion and status bar height.
 */
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using Math = System.Math;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Util;

namespace LanlaZa.Mobile.Droid.Shared.Utils
{
    public static class Colors3S
    {
        public const string GrayHex = "#E0E1E3";
        public const string ThemeHex = "#d0004c";
        public const string BlackHex = "#000000";
        public const string WhiteHex = "#FFFFFF";
        public const string EditImageBgHex = "#F5F5F5";
        /// <summary>
        /// Each getter parses its hex string again on every access.
        /// </summary>
        public static Color Gray => Color.ParseColor(GrayHex);
        public static Color Red => Color.Red;
        public static Color Black => Color.ParseColor(BlackHex);
        public static Color White => Color.ParseColor(WhiteHex);
        public static Color Theme => Color.ParseColor(ThemeHex);
        public static Color EditImageBg => Color.ParseColor(EditImageBgHex);
        public static Color Transparent => Color.Transparent;

        public static int ConvertPixelsToDp(float px, Context context)
        {
            // Divides by the density factor DensityDpi / 160; at 480 dpi the factor is 3, so 90 px
            // gives 30 dp, and the result is rounded to the nearest whole number.
            return (int) Math.Round(px / ((int) context.Resources.DisplayMetrics.DensityDpi / 160f));
        }

        public static int GetStatusBarHeight(Window window)
        {
            var rectangle = new Rect();
            // Fills the rectangle with the window's visible area, whose top edge lies below the
            // status bar.
            window.DecorView.GetWindowVisibleDisplayFrame(rectangle);

            // Returns the frame's top offset in pixels, which is 0 when nothing covers the top of
            // the window.
            return rectangle.Top;
        }
    }
}
