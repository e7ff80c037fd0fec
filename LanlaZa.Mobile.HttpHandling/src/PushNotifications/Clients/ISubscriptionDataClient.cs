/*
 * Declares a disposable client that subscribes or unsubscribes the user and pairs a Firebase token
 * or unpairs from it.
 */
using System;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.PushNotifications.Clients
{
    public interface ISubscriptionDataClient : IDisposable
    {
        Task SubscribeUser();
        Task UnsubscribeUser();
        Task PairToFirebase(string firebaseToken);
        Task UnpairFromFirebase();
    }
}
