/*
 * Wraps the subscription calls in the base class's Execute and yields true once both steps of a
 * registration or unsubscription have completed.
 */
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.PushNotifications.Clients;

namespace LanlaZa.Mobile.HttpHandling.PushNotifications
{
    /// <summary>
    /// Subscribes the signed-in user to push messages and pairs the subscription with the device's
    /// Firebase token; unsubscribing undoes both.
    /// </summary>
    public class NotificationRegistrar : HandlerBase<ISubscriptionDataClient>, INotificationRegistrar
    {
        public NotificationRegistrar(ISubscriptionDataClient subscriptionDataClient)
            : base(subscriptionDataClient)
        {
        }

        public async Task<bool> RegisterToken(string userId, string token)
        {
            return await Execute(async () =>
            {
                // Subscribing comes before pairing, so if SubscribeUser throws, no Firebase
                // pairing is sent.
                await DataClient.SubscribeUser();
                await DataClient.PairToFirebase(token);
                return true;
            });
        }

        public async Task<bool> UnsubscribeUser()
        {
            return await Execute(async () =>
            {
                // Undoes registration in reverse order, removing the Firebase pairing before the
                // subscription itself.
                await DataClient.UnpairFromFirebase();
                await DataClient.UnsubscribeUser();
                return true;
            });
        }
    }
}
