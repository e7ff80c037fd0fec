using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LanlaZa.Mobile.Apps.Shared.Models;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Apps.Shared
{
    /// <summary>
    /// Whether the app follows the device's language or one chosen in the app. The values are the
    /// ones UserSettingsManager.LanguageType keeps.
    /// </summary>
    public enum LanguageType
    {
        Default,
        Custom,
        // The device's language, as LanguageSettingsActivity names Default.
        Device = Default
    }

    public interface ILanguageService
    {
        LanguageType SelectedLanguageType { get; set; }

        string LanguageCode { set; }

        IList<LanguageOptionModel> GetLanguages();
    }

    /// <summary>
    /// The language choice as kept in the user settings, and the languages the app offers.
    /// </summary>
    public class LanguageService : ILanguageService
    {
        /// <summary>
        /// The languages the app has texts for. Open Sans lacks the letters of the last five, so
        /// they are shown in another font.
        /// </summary>
        private static readonly string[] OrdinaryCodes = { "en", "de", "es", "fr", "it", "pt" };
        private static readonly string[] NotOrdinaryCodes = { "el", "uk", "ja", "ko", "zh-Hans" };

        public LanguageType SelectedLanguageType
        {
            get => (LanguageType)UserSettingsManager.Instance.LanguageType;
            set => UserSettingsManager.Instance.LanguageType = (int)value;
        }

        public string LanguageCode
        {
            set => UserSettingsManager.Instance.LanguageCode = value;
        }

        public IList<LanguageOptionModel> GetLanguages()
        {
            var selected = UserSettingsManager.Instance.LanguageCode;
            return OrdinaryCodes.Select(code => Option(code, true, selected))
                .Concat(NotOrdinaryCodes.Select(code => Option(code, false, selected)))
                .ToList();
        }

        private static LanguageOptionModel Option(string code, bool isOrdinary, string selected) => new LanguageOptionModel
        {
            Code = code,
            Name = CultureInfo.GetCultureInfo(code).NativeName,
            IsOrdinary = isOrdinary,
            IsSelected = code == selected
        };
    }
}
