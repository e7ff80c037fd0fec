/*
 * Shows a progress dialog whose title and message come from properties read in OnCreateDialog, so
 * they must be set before Show; changing them later does not update the shown views. Show adds the
 * fragment with a fade transition through the activity given to the constructor and returns this
 * for chaining.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using CommunicateApp.Droid.Common;

namespace CommunicateApp.Droid.UI.Dialogs
{
    public class CustomProgressDialog : DialogFragment
    {
        private readonly FragmentActivity _context;

        public string? Title { get; set; }

        public string? Message { get; set; }

        /// <summary>
        /// One flag drives touch-outside, the dialog's own cancelable flag and the fragment's
        /// Cancelable, so the back key and outside taps behave alike.
        /// </summary>
        public bool IsCancelable { get; set; } = true;

        public CustomProgressDialog(FragmentActivity context)
        {
            _context = context;
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            var mainView = Activity!.LayoutInflater.Inflate(R.Layout.UI_CustomProgressDialog, null, false);

            var title   = mainView.FindViewById<TextView>(R.Id.titleTextView);
            var message = mainView.FindViewById<TextView>(R.Id.messageTextView);

            title.Text = Title;
            message.Text = Message;

            var builder = new AlertDialog.Builder(Activity, R.Style.CustomProgressDialogTheme);

            builder.SetView(mainView);

            var dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(IsCancelable);
            dialog.SetCancelable(IsCancelable);
            Cancelable = IsCancelable;

            return dialog;
        }

        public CustomProgressDialog Show()
        {
            _context.SupportFragmentManager
                    .BeginTransaction()
                    .Add(this, string.Empty)
                    .SetTransition((int)FragmentTransit.FragmentFade)
                    .Commit();

            return this;
        }
    }
}
