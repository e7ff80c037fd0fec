/*
 * Sizes, positions and paints the translucent bands above and below a centred square whose side
 * equals the screen width. CalculateTopAndBottomFadeViewHeight drives it: both views get the band
 * height, the bottom one is pinned to its RelativeLayout parent's bottom, and then each gets
 * either a plain colour or a bitmap rendered from the view and passed through
 * BlurredTransformation. SetShadowToView is a separate helper that builds a rounded, shadowed
 * background for any view.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Graphics.Drawables;
using LanlaZa.Mobile.Droid.Shared.Custom;
using Android.Graphics.Drawables.Shapes;
using Android.Widget;
using Android.Util;
using AndroidX.Core.Content;

namespace CommunicateApp.Droid.Helpers
{
    internal class BlurredViewCalculationHelper
    {
        /// <summary>
        /// Screen height minus screen width, halved. On a 1080×2340 portrait screen this is (2340 −
        /// 1080) / 2 = 630 px per band; in landscape it goes negative, e.g. (1080 − 2340) / 2 =
        /// −630.
        /// </summary>
        public static int GetFadedViewHeight(Context context)
        {
            var displayMetrics = context.Resources.DisplayMetrics;
            int squareHeightWidth = displayMetrics.WidthPixels;
            int heightOfScreen = displayMetrics.HeightPixels;
            return (heightOfScreen - squareHeightWidth) / 2;
        }

        public static void SetBgAsBlurred(Context context, View blurredView)
        {
            // The colour is set as the background first so that, when the view is drawn into the
            // bitmap below, it paints this colour; the bitmap drawable then replaces it as the
            // final background.
            blurredView.SetBackgroundResource(Resource.Color.BottomBlurredBg);
            var bgColor = new Color(context.GetColor(Resource.Color.BottomBlurredBg));
            var bitmapForBackground = CreateBitmapForViewBackground(blurredView, bgColor);
            // The transform's return value is not kept; the drawable wraps the same bitmap object
            // that was handed to it.
            new BlurredTransformation(false).Transform(bitmapForBackground);
            Drawable bitmapDr = new BitmapDrawable(context.Resources, bitmapForBackground);
            blurredView.Background = bitmapDr;
        }

        public static void SetBgAsBlurredWithAnimationColor(Context context, View blurredView, Color animationColor)
        {
            // Same steps as SetBgAsBlurred, but the colour comes from the caller instead of a
            // resource.
            blurredView.SetBackgroundColor(animationColor);
            var bitmapForBackground = CreateBitmapForViewBackground(blurredView, animationColor);
            new BlurredTransformation(false).Transform(bitmapForBackground);
            Drawable bitmapDr = new BitmapDrawable(context.Resources, bitmapForBackground);
            blurredView.Background = bitmapDr;
        }

        public static void SetBgAsBlurredNoAlpha(View blurredView)
        {
            blurredView.SetBackgroundResource(Resource.Color.NoAlpha);
        }

        public static void SetBlurredViewHeight(Context context, View blurredView)
        {
            int savedHeight = GetFadedViewHeight(context);
            // Negative heights, as in landscape where width exceeds height, are clamped to zero so
            // the band takes no space.
            if (savedHeight < 0)
            {
                blurredView.LayoutParameters.Height = 0;
            }
            else
            {
                blurredView.LayoutParameters.Height = savedHeight;
            }
            // Replacing the parameters with a RelativeLayout.LayoutParams copy lets
            // SetAndPositionBottomBlurredView cast them to that type, and assigning the property
            // makes the view pick up the new height. The view must already have layout parameters,
            // or the height assignment above throws.
            blurredView.LayoutParameters = new RelativeLayout.LayoutParams(blurredView.LayoutParameters);
        }

        public static void SetAndPositionBottomBlurredView(Context context, View blurredView)
        {
            SetBlurredViewHeight(context, blurredView);
            // The cast relies on SetBlurredViewHeight having just installed RelativeLayout
            // parameters.
            var bottomLayoutParams = (RelativeLayout.LayoutParams)blurredView.LayoutParameters;
            bottomLayoutParams.AddRule(LayoutRules.AlignParentBottom);
            // Assigning a copy, rather than only mutating the rules, makes the view apply the new
            // bottom alignment.
            blurredView.LayoutParameters = new RelativeLayout.LayoutParams(bottomLayoutParams);
        }

        public static void CalculateTopAndBottomFadeViewHeight(Context context, View bottomBlurredView, View topBlurredView, bool isInEditImage = false)
        {
            SetBlurredViewHeight(context, topBlurredView);
            SetAndPositionBottomBlurredView(context, bottomBlurredView);
            // Edit-image mode skips the bitmap render and gives both bands the NoAlpha colour.
            if (isInEditImage)
            {
                SetBgAsBlurredNoAlpha(topBlurredView);
                SetBgAsBlurredNoAlpha(bottomBlurredView);
            }
            else
            {
                SetBgAsBlurred(context, topBlurredView);
                SetBgAsBlurred(context, bottomBlurredView);
            }
        }

        public static void SetShadowToView(Context context, View view, int shadowColor, int shadowBlurDp = 0, int radiusDp = 0, int x = 0, int y = 0)
        {
            // shadowColor is a colour resource id, resolved here to the ARGB value that tints the
            // shape.
            int color = AndroidX.Core.Content.ContextCompat.GetColor(context, shadowColor);

            var drawable = new ShapeDrawable();
            drawable.SetTint(color);
            float blurInPx = MetricsHelper.ConvertDpToPx(context, shadowBlurDp);
            // The shadow itself is drawn in white; the blur radius is converted from dp, while the
            // x and y offsets are passed as pixels unchanged.
            drawable.Paint.SetShadowLayer(blurInPx, x, y, Android.Graphics.Color.White);
            var radiusPx = MetricsHelper.ConvertDpToPx(context, radiusDp);
            // Eight values give an x and a y radius for each of the four corners, all equal here.
            var corners = new[]
            {
                radiusPx, radiusPx,
                radiusPx, radiusPx,
                radiusPx, radiusPx,
                radiusPx, radiusPx,
            };

            drawable.Shape = new RoundRectShape(corners, null, null);
            var layerDrawable = new LayerDrawable(new Drawable[] { drawable });

            var bottom = view.PaddingBottom;
            // The shape is inset on all four sides by the view's bottom padding, e.g. 12 px of
            // padding leaves a 12 px margin around it for the shadow to spread into.
            layerDrawable.SetLayerInset(0, bottom, bottom, bottom, bottom);
            view.Background = layerDrawable;
        }

        private static Bitmap CreateBitmapForViewBackground(View view, Color colorToDraw)
        {
            // The view is rendered into a fixed 500×200 bitmap whatever its real size; Layout
            // forces the view to those bounds so Draw has an area to paint, and the canvas is
            // pre-filled with the colour so any part the view leaves undrawn still carries it.
            var shadowHorizontal = 500;
            var shadowVertical = 200;
            var bitmap = Bitmap.CreateBitmap(shadowHorizontal, shadowVertical, Bitmap.Config.Argb8888);
            var animationCanvas = new Canvas(bitmap);
            animationCanvas.DrawColor(colorToDraw);
            view.Layout(0, 0, shadowHorizontal, shadowVertical);
            view.Draw(animationCanvas);
            return bitmap;
        }
    }
}
