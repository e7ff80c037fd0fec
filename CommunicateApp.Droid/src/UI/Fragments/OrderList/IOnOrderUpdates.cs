/*
 * Callback contract for refreshing the list, downloading orders, refreshing one Case and reporting
 * a removed order id.
 */
using LanlaZa.Mobile.DataStructures.Case;

namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public interface IOnOrderUpdates
    {
        void RefreshOrderList();
        void DownloadOrders();
        void RefreshOrderInList(Case @case);
        void OrderWasRemoved(string orderId);
    }
}
