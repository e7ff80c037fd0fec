/*
 * Callbacks for a dialog's positive, negative and neutral buttons and for cancellation and
 * dismissal, where cancel and dismiss also receive an int named which.
 */
using Android.Content;

namespace CommunicateApp.Droid.UI.Dialogs
{
    public interface ISimpleDialogsListener
    {
        void SimplePositiveClick(IDialogInterface dialog);

        void SimpleNegativeClick(IDialogInterface dialog);

        void SimpleNeutralClick(IDialogInterface dialog);

        void SimpleCancel(IDialogInterface dialog, int which);

        void SimpleDismiss(int which);
    }
}
