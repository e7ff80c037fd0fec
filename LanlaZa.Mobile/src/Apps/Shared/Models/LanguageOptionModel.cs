/*
 * Plain data for one language choice: a selection flag, a display name, a code and IsOrdinary.
 */
namespace LanlaZa.Mobile.Apps.Shared.Models
{
    public class LanguageOptionModel
    {
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsOrdinary { get; set; }
    }
}
