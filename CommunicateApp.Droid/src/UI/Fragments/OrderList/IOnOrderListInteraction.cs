/*
 * Callback contract for selecting a Case, with a forceReload flag, and for hiding the keyboard.
 */
using LanlaZa.Mobile.DataStructures.Case;

namespace CommunicateApp.Droid.UI.Fragments.OrderList
{
    public interface IOnOrderListInteraction
    {
        void OrderSelected(Case @case, bool forceReload);
        void HideKeyboard();
    }
}
