/*
 * Callback contract with one method, which CutoffDialog calls after the cutoff has changed.
 */
namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public interface IOnClearOrders
    {
        void ClearAndDownloadOrders();
    }
}
