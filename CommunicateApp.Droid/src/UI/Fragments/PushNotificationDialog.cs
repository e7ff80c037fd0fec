using System;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using AlertDialog = Android.App.AlertDialog;
using Dialog = Android.App.Dialog;

namespace CommunicateApp.Droid.UI.Fragments
{
    /// <summary>
    /// Tells about a case update that arrived while the main screen was open; its one button opens
    /// the case. Closing it any other way leaves the case for later.
    /// </summary>
    public class PushNotificationDialog : DialogFragment
    {
        private readonly string _title;
        private readonly string _body;
        private readonly string _confirmText;
        private readonly Action _onConfirm;

        public PushNotificationDialog(string title, string body, string confirmText, Action onConfirm)
        {
            _title = title;
            _body = body;
            _confirmText = confirmText;
            _onConfirm = onConfirm;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(_title);
            builder.SetMessage(_body);
            builder.SetPositiveButton(_confirmText, (sender, e) => _onConfirm?.Invoke());

            return builder.Create();
        }
    }
}
