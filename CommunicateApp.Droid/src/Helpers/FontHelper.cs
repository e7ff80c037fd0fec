/*
 * Resolves the app's four text styles, regular, medium, italic and medium italic, to bundled font
 * resources, choosing Roboto when LanguageHelper.IsNotOrdinary() is true and Open Sans otherwise.
 */
using Android.Content;
using Android.Graphics;
using LanlaZa.Mobile.Droid.Shared.Utils;

namespace CommunicateApp.Droid.Helpers
{
	public static class FontHelper
	{
		/// <summary>
		/// The language check runs on every call and nothing is cached, so a change in its result
		/// switches fonts on the next lookup.
		/// </summary>
		public static Typeface RegularFont(Context context)
		{
			return LanguageHelper.IsNotOrdinary() ? RegularFontNotOrdinary(context) : RegularFontOrdinary(context);
		}

		public static Typeface MediumFont(Context context)
		{
			return LanguageHelper.IsNotOrdinary() ? MediumFontNotOrdinary(context) : MediumFontOrdinary(context);
		}

		/// <summary>
		/// Returns the regular-weight italic face.
		/// </summary>
		public static Typeface ItalicFont(Context context)
		{
			return LanguageHelper.IsNotOrdinary() ? RegularItalicFontNotOrdinary(context) : RegularItalicFontOrdinary(context);
		}

		public static Typeface MediumItalicFont(Context context)
		{
			return LanguageHelper.IsNotOrdinary() ? MediumItalicFontNotOrdinary(context) : MediumItalicFontOrdinary(context);
		}

		/// <summary>
		/// Each private getter loads one font resource through the context's Resources; the
		/// Ordinary set uses Open Sans and the NotOrdinary set uses Roboto, with matching weight
		/// and style.
		/// </summary>
		private static Typeface RegularFontOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.OpenSans_Regular);
		}

		private static Typeface MediumFontOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.OpenSans_Medium);
		}

		private static Typeface RegularItalicFontOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.OpenSans_Italic);
		}

		private static Typeface MediumItalicFontOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.OpenSans_MediumItalic);
		}

		private static Typeface RegularFontNotOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.Roboto_Regular);
		}

		private static Typeface MediumFontNotOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.Roboto_Medium);
		}

		private static Typeface RegularItalicFontNotOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.Roboto_Italic);
		}

		private static Typeface MediumItalicFontNotOrdinary(Context context)
		{
			return context.Resources.GetFont(Resource.Font.Roboto_MediumItalic);
		}
	}
}
