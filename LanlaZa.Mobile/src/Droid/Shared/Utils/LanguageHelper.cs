/*
 * Applies the user's chosen language or the system language by building a context whose
 * configuration carries the chosen locale. CreateLanguageContext reads the selection type from
 * UserSettingsManager, records the codes in use and sets the default display locale, and
 * ChangeLanguage does the same and then raises LanguageChanged. IsNotOrdinary checks the active
 * code against a fixed list of languages.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using LanlaZa.Mobile.Managers;
using Application = Android.App.Application;
using Java.Util;

namespace LanlaZa.Mobile.Droid.Shared.Utils
{
    public static class LanguageHelper
    {
        /// <summary>
        /// Raised by ChangeLanguage after the locale context has been rebuilt.
        /// </summary>
        public static event Action LanguageChanged;

        private static string _languageCode;
        private static string _systemLanguageCode;
        /// <summary>
        /// Matched by exact string equality against the active language code.
        /// </summary>
        private static string[] _notOrdinaryCodes = new[] { "el", "uk", "ja", "ko", "zh-Hans" };
        private static Context _languageContext;

        public static bool IsNotOrdinary()
        {
            // System mode uses the recorded system code; otherwise the stored user code is used,
            // falling back to the system code when no user code has been set yet.
            var languageCode = UserSettingsManager.Instance.LanguageType == (int)UserSettingsManager.LanguageSelectionType.System
                ? _systemLanguageCode
                : _languageCode ?? _systemLanguageCode;

            return _notOrdinaryCodes.Any(l => l == languageCode);
        }

        public static Context CreateLanguageContext(Context context)
        {
            if (UserSettingsManager.Instance.LanguageType == (int)UserSettingsManager.LanguageSelectionType.System)
            {
                _systemLanguageCode = Locale.Default.Language;
                SetLocale(context, _systemLanguageCode);
            }
            else
            {
                // Set user language
                var studioLanguageCode = UserSettingsManager.Instance.LanguageCode;
                // When no user code is stored, the locale is left as it was and any context built
                // earlier is returned below.
                if (studioLanguageCode != null)
                    SetLocale(context, studioLanguageCode);
            }

            // Fonts are set up on the context passed in, on every call.
            ApplicationUISetup.SetupFonts(context);

            // The returned context stays cached across calls, so later calls that change nothing
            // return the last one built.
            return _languageContext ?? context;
        }

        public static string LanguageCode => _languageCode;

        public static void InitLocale(Context context)
        {
            // Records the system language separately, so it stays available for IsNotOrdinary and
            // system mode.
            _systemLanguageCode = Locale.Default.Language;
            var studioLanguageCode = UserSettingsManager.Instance.LanguageCode;
            if (studioLanguageCode != null)
                SetLocale(context, studioLanguageCode);
        }

        public static void ChangeLanguage(Context context)
        {
            CreateLanguageContext(context);
            LanguageChanged?.Invoke();
        }

        private static void SetLocale(Context context, string languageCode)
        {
            _languageCode = languageCode;
            var locale = new Locale(languageCode);
            // Changes only the display category of the process-wide default locale.
            Locale.SetDefault(Locale.Category.Display, locale);
            var configuration = new Configuration(context.Resources.Configuration);
            configuration.SetLocale(locale);
            // The new configuration reaches resources only through this returned context, so
            // callers must use the context that CreateLanguageContext returns.
            _languageContext = context.CreateConfigurationContext(configuration);
        }
    }
}
