/*
 * Declares asynchronous token retrieval and removal, plus events for case updates and token
 * refreshes.
 */
using System;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.Managers
{
    public interface IPushNotificationCenter
    {
        Task<string> GetToken();
        Task RemoveToken();

        event EventHandler<CasePushNotificationArgs> CaseUpdated;
        event EventHandler<string> TokenRefreshed;
    }
}
