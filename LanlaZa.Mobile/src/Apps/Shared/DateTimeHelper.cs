using System;
using System.Globalization;

namespace LanlaZa.Mobile.Apps.Shared
{
    /// <summary>
    /// Dates as the screens show them, in the app's language when one is given.
    /// </summary>
    public static class DateTimeHelper
    {
        /// <summary>
        /// Formats with composite format items, e.g. "{0:dd}.{0:MMM}"; a missing or unknown
        /// language code uses the current culture.
        /// </summary>
        public static string GetFormatDate(string format, string languageCode, DateTime date)
        {
            return string.Format(Culture(languageCode), format, date);
        }

        public static string GetDMYDate(string languageCode, DateTime date)
        {
            return GetFormatDate("{0:dd} {0:MMM} {0:yyyy}", languageCode, date.ToLocalTime());
        }

        public static string GetCreationDate(DateTime date)
        {
            return GetDMYDate(null, date);
        }

        private static CultureInfo Culture(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
                return CultureInfo.CurrentCulture;

            try
            {
                return CultureInfo.GetCultureInfo(languageCode);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.CurrentCulture;
            }
        }
    }
}
