/*
 * Bridges Firebase Messaging into the app's IPushNotificationCenter. FirebaseService receives new
 * tokens and incoming messages and raises static events; each PushNotificationCenter subscribes to
 * those in its constructor and re-raises them as its own instance events. Tokens are also fetched
 * and deleted directly through FirebaseMessaging.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Extensions;
using Android.OS;
using Firebase.Messaging;
using Java.Lang;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.PushNotifications
{
	public class PushNotificationCenter : IPushNotificationCenter
	{
		#region IPushNotificationCenter

		public PushNotificationCenter()
		{
			FirebaseService.CaseUpdated += OnFirebaseServiceCaseUpdated;
			FirebaseService.TokenRefreshed += OnFirebaseServiceTokenRefreshed;
		}

        ~PushNotificationCenter()
        {
            FirebaseService.CaseUpdated -= OnFirebaseServiceCaseUpdated;
            FirebaseService.TokenRefreshed -= OnFirebaseServiceTokenRefreshed;
        }

		public event System.EventHandler<CasePushNotificationArgs> CaseUpdated;

		public event System.EventHandler<string> TokenRefreshed;

		private void OnFirebaseServiceCaseUpdated(object sender, string e)
		{
			CaseUpdated?.Invoke(this, new CasePushNotificationArgs(e, false));
		}

		/// <summary>
		/// The settings manager is updated before subscribers hear of the new token.
		/// </summary>
		private async void OnFirebaseServiceTokenRefreshed(object sender, string e)
		{
			await UserSettingsManager.Instance.OnFirebaseTokenUpdated(e);
			TokenRefreshed?.Invoke(this, e);
		}

		public async Task<string> GetToken()
		{
			// The platform task yields a Java object, which is cast to string here.
			return (string)await FirebaseMessaging.Instance.GetToken();
		}

		public async Task RemoveToken()
		{
			await FirebaseMessaging.Instance.DeleteToken();
		}

		#endregion
	}

	[Service(Exported = false)]
	[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
	public class FirebaseService : FirebaseMessagingService
	{
		private AndroidX.Core.App.NotificationManagerCompat NotificationManager =>
			AndroidX.Core.App.NotificationManagerCompat.From(this);

		public static event System.EventHandler<string> CaseUpdated;

		public static event System.EventHandler<string> TokenRefreshed;

		public override void OnNewToken(string token)
		{
			base.OnNewToken(token);
			TokenRefreshed?.Invoke(this, token);
		}

		public override void OnMessageReceived(RemoteMessage remoteMessage)
		{
			// Messages are dropped while the user has notifications disabled for the app.
			if (!NotificationManager.AreNotificationsEnabled())
				return;

			// If the key is missing, caseId stays null and the event is still raised with null.
			remoteMessage.Data.TryGetValue("UpdateForCaseId", out var caseId);

			CaseUpdated?.Invoke(this, caseId);
		}
	}
}
