/*
 * Links a case list with its owner: rows report a hidden Case, a selected OrderViewHolder and a
 * swipe with an expand flag, while SelectedCaseChanged carries a string.
 */
using System;
using LanlaZa.Mobile.DataStructures.Case;

namespace CommunicateApp.Droid.UI.Fragments.CaseOverview.OrderList.Adapters
{
    public interface ICaseItemListInteraction
    {
        event Action<string> SelectedCaseChanged;

        void OnItemHidden(Case order);

        void OnItemSelected(OrderViewHolder itemSelected);

        void OnItemSwiped(OrderViewHolder item, bool expand);
    }
}
