using System;
using System.Net.Http;
using System.Threading.Tasks;
using LanlaZa.Communicate.Connections.Client;
using LanlaZa.Identity.Data.Client;
using LanlaZa.Identity.TreatmentGroups.Client;
using LanlaZa.Mobile.HttpHandling;
using LanlaZa.Mobile.HttpHandling.Consents;
using LanlaZa.Mobile.HttpHandling.PushNotifications;
using LanlaZa.Mobile.HttpHandling.PushNotifications.Clients;
using LanlaZa.Mobile.HttpHandling.Users;
using LanlaZa.Mobile.HttpHandling.Users.Clients;
using LanlaZa.Mobile.HttpHandling.Users.Implementation;

namespace LanlaZa.Mobile.Managers
{
    /// <summary>
    /// Builds the user-side services from the endpoints the settings hold now; UserManager asks again
    /// whenever the endpoints change. Every service asks the user manager for the current token per call.
    /// </summary>
    public class HandlerFactory
    {
        private const int ClientTimeOut = 90;

        public IUserService CreateUserHandler(UserManager userManager)
        {
            UserSettingsManager settings = userManager.UserSettingsManager;
            Func<Task<string>> getUserToken = () => userManager.Token;
            string dataServiceEndPoint = settings.DataServiceEndPoint;
            string treatmentGroupServiceEndPoint = settings.TreatmentGroupServiceEndPoint;
            string connectionServiceEndPoint = settings.ConnectionServiceEndPoint;
            HttpClient httpClient = HttpClientFactory.CreateDefaultHttpClient(ClientTimeOut);

            // The identity and connection clients need their service's discovery document first, so
            // each is made on first use; all three share one HttpClient.
            return new UserHandler(
                new UserDataClient(getUserToken, ClientTimeOut, () => settings.UserApiEndPoint),
                new LazyDataClient<IIdentityDataClient>(async () =>
                    new IdentityDataClient(await httpClient.GetDiscoveryDocumentAsync(dataServiceEndPoint), httpClient)),
                new LazyDataClient<ITreatmentGroupsClient>(() =>
                    Task.FromResult<ITreatmentGroupsClient>(new TreatmentGroupsClient(treatmentGroupServiceEndPoint, httpClient))),
                new LazyDataClient<IConnectionServiceClient>(async () =>
                    new ConnectionServiceClient(await httpClient.GetDiscoveryDocumentAsync(
                        new Communicate.Connections.Client.DiscoveryDocumentRequest(connectionServiceEndPoint)), httpClient)),
                getUserToken);
        }

        public INotificationRegistrar CreateNotificationHandler(UserManager userManager)
        {
            return new NotificationRegistrar(
                new SubscriptionDataClient(userManager.UserSettingsManager.UserApiEndPoint, () => userManager.Token));
        }

        public IConsentsDataClient CreateConsentsClient(UserManager userManager)
        {
            return new ConsentsDataClient(userManager.UserSettingsManager.ConsentsApiEndPoint, () => userManager.Token);
        }
    }
}
