/*
 * Converts sizes between dp, sp and px by reading the given context's current display metrics on
 * every call, with no state kept between calls; ConvertDpToSp builds on ConvertDpToPx.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace CommunicateApp.Droid.Helpers
{
	public class MetricsHelper
	{
		public static float ConvertDpToPx(Context context, float valueInDp)
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Dip, valueInDp, context.Resources.DisplayMetrics);
		}

		public static float ConvertSpToPx(Context context, float valueInSp)
		{
			return TypedValue.ApplyDimension(ComplexUnitType.Sp, valueInSp, context.Resources.DisplayMetrics);
		}

		/// <summary>
		/// The conversion goes through px and truncates toward zero. Example: 15 dp at density 2
		/// with scaled density 2.5 gives 30 / 2.5 = 12.
		/// </summary>
		public static int ConvertDpToSp(Context context, float valueInDp)
		{
			return (int)(ConvertDpToPx(context, valueInDp) / context.Resources.DisplayMetrics.ScaledDensity);
		}

		public static float ConvertPxToSp(Context context, float valueInPx)
		{
			// Divides by Density; for example, 30 px at density 2 gives 15.
			return valueInPx / context.Resources.DisplayMetrics.Density;
		}

		public static float ConvertPxToSp(Context context, int dimensionResourceId)
		{
			// GetDimension returns the resource's size already in px, which is then divided by
			// Density in the same way as in the overload above.
			return context.Resources.GetDimension(dimensionResourceId) / context.Resources.DisplayMetrics.Density;
		}
	}
}
