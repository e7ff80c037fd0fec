/*
 * Keeps a static, app-wide list of open dialog fragments so they can all be dismissed at once.
 * Callers add and remove entries themselves, and DismissAllPopups does not remove any.
 */
using System.Collections.Generic;
using AndroidX.Fragment.App;

namespace LanlaZa.Mobile.Droid.Shared.Dialogs;

public class PopupStateHandler
{
    public static List<DialogFragment> OpenedPopups = new();

    public static void AddPopup(DialogFragment popup) => 
        OpenedPopups.Add(popup);

    public static void DismissAllPopups()
    {
        foreach (var popup in OpenedPopups)
        {
            popup.Dismiss();
        }
    }

    public static void RemovePopup(DialogFragment popup) =>
        OpenedPopups.Remove(popup);
}
