/*
 * Declares cancellable registration of a user's push token and unsubscription of the user, each
 * reporting success as a bool.
 */
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.PushNotifications
{
    public interface INotificationRegistrar
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task<bool> RegisterToken(string userId, string token);
        Task<bool> UnsubscribeUser();
        void Cancel();
    }
}
