/*
 * Shows a top-anchored alert as a DialogFragment that closes on a tap, after a delay scaled to the
 * text length, or when the fragment stops. OnCreateDialog builds a non-cancelable dialog from the
 * alert layout with a background chosen by type. OnStart then sizes the window, fills in the text
 * and starts a one-shot timer, and every close path goes through OnAlertDismiss.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Timer = System.Timers.Timer;
using AlertDialog = Android.App.AlertDialog;
using Dialog = Android.App.Dialog;

namespace LanlaZa.Mobile.Droid.Shared.Dialogs
{
    public class CustomAlertDialog : DialogFragment
    {
        public enum AlertType { Unknown, Warning, Error, Info }

        private Timer _timer;
        private string _title = "";
        private string _message = "";
        private AlertType _alertType = AlertType.Unknown;

        /// <summary>
        /// With the parameterless constructor the title and message are empty and the type is
        /// Unknown, which sets neither a background nor text colours.
        /// </summary>
        public CustomAlertDialog() { }
        public CustomAlertDialog(string title, string message, AlertType alertType)
        {
            _title = title;
            _message = message;
            _alertType = alertType;
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            var view = Activity!.LayoutInflater.Inflate(Resource.Layout.alert_view, null, false);
            view.Click += (sender, e) => OnAlertDismiss();
            SetBodyBackgroundByAlertType(_alertType, view);

            var builder = new AlertDialog.Builder(Activity, Resource.Style.AlertCustomTheme);
            builder.SetView(view);

            var dialog = builder.Create();
            // Touching outside and pressing back cannot close it; only the tap handler, the timer
            // or OnStop can.
            dialog.SetCanceledOnTouchOutside(false);
            dialog.SetCancelable(false);
            return dialog;
        }

        public override void OnStart()
        {
            base.OnStart();
            UpdateLayout();
            UpdateText();
            SetAlertCloseTimer();
        }

        public override void OnStop()
        {
            base.OnStop();
            OnAlertDismiss();
        }

        private void SetAlertCloseTimer()
        {
            // The timeout counts the message's characters, and falls back to the title only when
            // the message is null; an empty message counts as zero characters.
            int characters = _message != null ? _message.Length : _title.Length;
            int miliseconds = NotificationTimeout(characters);

            _timer = new Timer(miliseconds);
            _timer.Elapsed += (sender, elapsed) => OnAlertDismiss();
            // With AutoReset false the timer fires once.
            _timer.AutoReset = false;
            _timer.Enabled = true;
            _timer.Start();
        }

        private void UpdateLayout()
        {
            Dialog!.Window!.AddFlags(WindowManagerFlags.TranslucentStatus);
            Dialog.Window.SetGravity(GravityFlags.Top);
            Dialog.Window.SetLayout(WindowManagerLayoutParams.MatchParent, WindowManagerLayoutParams.WrapContent);
            Dialog.Window.ClearFlags(WindowManagerFlags.DimBehind);
        }

        /// <summary>
        /// Turns text length into display time. Up to 40 characters gives 3 s. From 41 to 100
        /// characters it adds 2 s per whole 60 characters, so 50 gives 3 s and 70 gives 5 s. Above
        /// 100 characters it gives 5 s. The result is in milliseconds, as Timer expects.
        /// </summary>
        private int NotificationTimeout(int characters)
        {
            int inSeconds = 3;

            if (characters > 40)
            {
                if (characters > 100)
                    inSeconds = 5;
                else
                    inSeconds += 2 * (characters / 60);
            }

            return inSeconds * 1000;
        }

        /// <summary>
        /// The tap handler, the timer and OnStop all call this, so it can run more than once; the
        /// null check on Dialog skips the dismissal once there is no dialog.
        /// </summary>
        private void OnAlertDismiss()
        {
            _timer.Stop();
            Dialog?.Dismiss();
        }

        private void UpdateText()
        {
            TextView titleView = (TextView)Dialog!.FindViewById(Resource.Id.tvTitle)!;
            titleView.Text = _title;

            TextView messageView = (TextView)Dialog.FindViewById(Resource.Id.tvMessage)!;
            // Only a null message hides the message view; an empty message leaves it visible with
            // no text.
            if (_message != null)
                messageView.Text = _message;
            else
                messageView.Visibility = ViewStates.Gone;

            SetTextColorByAlertType(_alertType, titleView, messageView);
        }

        private void SetBodyBackgroundByAlertType(AlertType alertType, View? body)
        {
            switch (alertType)
            {
                case AlertType.Error:
                    body!.SetBackgroundColor(Color.Red);
                    break;
                case AlertType.Info:
                    body!.SetBackgroundColor(Color.White);
                    break;
            }
        }

        private void SetTextColorByAlertType(AlertType alertType, TextView titleView, TextView msgView)
        {
            switch (alertType)
            {
                case AlertType.Error:
                    titleView!.SetTextColor(Color.White);
                    msgView.SetTextColor(Color.White);
                    break;
                case AlertType.Info:
                    titleView.SetTextColor(Activity!.Resources!.GetColorStateList(Resource.Color.themeColor, null));
                    msgView.SetTextColor(Color.Black);
                    break;
            }
        }

    }
}
