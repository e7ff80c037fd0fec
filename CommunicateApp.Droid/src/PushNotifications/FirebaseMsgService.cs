/*
 * Handles Firebase Cloud Messaging callbacks. A new registration token goes to
 * DeviceTokenRequestsHandler, with failures sent to the application's exception handler. Each data
 * message, unless notifications are disabled, passes its UpdateForCaseId value to the application.
 */
using Android.App;
using Android.Util;
using Firebase.Messaging;
using LanlaZa.Mobile.HttpHandling.PushNotifications;

namespace CommunicateApp.Droid.PushNotifications
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseMsgService : FirebaseMessagingService
    {
        private AndroidX.Core.App.NotificationManagerCompat NotificationManager => AndroidX.Core.App.NotificationManagerCompat.From(this);

        public override async void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // Save & update token
            await DeviceTokenRequestsHandler.RegisterToken(token, MyApplication.Instance.OnException);
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            // Check if notifications are enabled in device settings
            if (!NotificationManager.AreNotificationsEnabled())
            {
                return;
            }

            // When the key is missing, caseId stays null and is still forwarded.
            remoteMessage.Data.TryGetValue("UpdateForCaseId", out var caseId);
            ((MyApplication)Application)?.OnUpdateForCaseReceived(caseId);
        }
    }
}
