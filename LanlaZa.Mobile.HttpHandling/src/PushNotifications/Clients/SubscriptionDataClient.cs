using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.PushNotifications.Clients
{
    /// <summary>
    /// Push subscription of the signed-in user (the one the token names) at the user service:
    /// {endpoint}/subscriptions/me, and the pairing with a Firebase token at .../me/firebase.
    /// </summary>
    public class SubscriptionDataClient : DataClient, ISubscriptionDataClient
    {
        private readonly string _endpoint;

        public SubscriptionDataClient(string endpoint, Func<Task<string>> getUserToken, int clientTimeOut = 90)
            : base(getUserToken, clientTimeOut)
        {
            _endpoint = endpoint;
        }

        public Task SubscribeUser() => SendAsync(HttpMethod.Put, $"{_endpoint}/subscriptions/me");

        public Task UnsubscribeUser() => SendAsync(HttpMethod.Delete, $"{_endpoint}/subscriptions/me");

        public Task PairToFirebase(string firebaseToken) =>
            SendAsync(HttpMethod.Put, $"{_endpoint}/subscriptions/me/firebase", new { token = firebaseToken });

        public Task UnpairFromFirebase() => SendAsync(HttpMethod.Delete, $"{_endpoint}/subscriptions/me/firebase");
    }
}
