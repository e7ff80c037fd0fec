/*
 * Extension methods on FragmentActivity that show info or error top alerts through one shared
 * AlertMessageTop, so a new alert from any activity cancels the toast still showing from the
 * previous call. The int overloads look up string resource IDs and then pass the strings to the
 * string versions.
 */
using AndroidX.Fragment.App;

namespace LanlaZa.Mobile.Droid.Shared.Dialogs
{
    public static class DialogActivityExtensions
    {
        private static readonly AlertMessageTop alertMessageTop = new AlertMessageTop();

        public static void ShowMessageInfo(this FragmentActivity activity, string title, string message)
        {
            if (activity.IsDestroyed) return;

            alertMessageTop.Show(activity, title, message, AlertMessageTop.AlertType.Info);
        }

        /// <summary>
        /// Both IDs resolve through the activity's resources, and the strings then go through the
        /// same destroyed-activity check.
        /// </summary>
        public static void ShowMessageInfo(this FragmentActivity activity, int title, int message) =>
            ShowMessageInfo(activity, activity.Resources!.GetString(title)!, activity.Resources.GetString(message)!);

        public static void ShowMessageError(this FragmentActivity activity, string title, string message)
        {
            if (activity.IsDestroyed) return;

            alertMessageTop.Show(activity, title, message, AlertMessageTop.AlertType.Error);
        }

        public static void ShowMessageError(this FragmentActivity activity, int title, string message) =>
            ShowMessageError(activity, activity.Resources!.GetString(title)!, message);

        public static void ShowMessageError(this FragmentActivity activity, string title, int message) =>
            ShowMessageError(activity, title, activity.Resources!.GetString(message)!);

        public static void ShowMessageError(this FragmentActivity activity, int title, int message) =>
            ShowMessageError(activity, activity.Resources!.GetString(title)!, activity.Resources.GetString(message)!);        
    }
}
