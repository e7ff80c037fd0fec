/*
 * Contract with a Clear call and a DownloadOrders call that takes a DownloadType.
 */
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;

namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public interface IOrdersDownloader
    {
        void Clear();

        void DownloadOrders(DownloadType downloadType);
    }
}
