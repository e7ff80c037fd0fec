using Microsoft.Maui.ApplicationModel;

namespace LanlaZa.Droid.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The version shown to the user, with the build number, e.g. "2.4.1 (310)".
        /// </summary>
        public static string AppVersion => $"{AppInfo.VersionString} ({AppInfo.BuildString})";
    }
}
