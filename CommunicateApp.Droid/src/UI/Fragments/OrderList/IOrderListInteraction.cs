/*
 * Order list callbacks: open an order by id and optionally force a reload, refresh, or hide the
 * keyboard.
 */
namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public interface IOrderListInteraction
    {
        void ShowOrderItem(string orderId, bool forceReload = false);

        void OnRefresh();

        void HideKeyboard();
    }
}
