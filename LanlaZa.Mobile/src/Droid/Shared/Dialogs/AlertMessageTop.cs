/*
 * Shows a short custom-styled toast at the top of the screen with a title and an optional message,
 * red for errors and white for info. Show moves onto the UI thread, cancels any toast this
 * instance still holds, and replaces it with one from SetupToast. SetupToast inflates the alert
 * layout, applies the colours and sets the text width from AlertWidth.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using LanlaZa.Mobile.Droid.Shared.Utils;

namespace LanlaZa.Mobile.Droid.Shared.Dialogs
{
    public class AlertMessageTop
    {
        public enum AlertType { Error, Info }
        /// <summary>
        /// Holds the last toast this instance showed, so the next Show can cancel it and leave at
        /// most one of its alerts on screen.
        /// </summary>
        private Toast _toast;

        public AlertMessageTop()
        {
        }

        public void Show(FragmentActivity activity, string title, string message, AlertType alertType)
        {
            if (activity.IsDestroyed) return;

            activity.RunOnUiThread(() =>
            {
                // The cancel and the reassignment both run inside the UI-thread callback, so calls
                // made from other threads touch _toast only on that thread.
                _toast?.Cancel();

                _toast = SetupToast(activity, title, message, alertType);

                _toast.Show();
            });
        }


        private static Toast SetupToast(FragmentActivity activity, string title, string message, AlertType alertType)
        {
            View view = activity.LayoutInflater.Inflate(Resource.Layout.alert_view,
                activity.FindViewById<ViewGroup>(Resource.Id.toastAlert));

            var alertWidth = AlertWidth(activity);

            var alert = view.FindViewById(Resource.Id.toastAlert);
            var titleView = (TextView)view.FindViewById(Resource.Id.tvTitle);
            titleView.Text = title;
            titleView.SetWidth(alertWidth);

            var messageView = (TextView)view.FindViewById(Resource.Id.tvMessage);

            // A null or empty message hides its view with Gone, so only the title shows and that
            // view's width is never set.
            if (string.IsNullOrEmpty(message))
            {
                messageView.Visibility = ViewStates.Gone;
            }
            else
            {
                messageView.Text = message;
                messageView.SetWidth(alertWidth);
            }

            switch (alertType)
            {
                case AlertType.Error:
                    Drawable backgroundError =
                        activity.GetDrawable(Resource.Drawable.rounded_dialog_red_color);
                    alert.Background = backgroundError;
                    titleView.SetTextColor(Colors3S.White);
                    messageView.SetTextColor(Colors3S.White);
                    break;
                case AlertType.Info:
                    Drawable backgroundInfo =
                        activity.GetDrawable(Resource.Drawable.rounded_dialog_white_color);
                    alert.Background = backgroundInfo;
                    titleView.SetTextColor(Colors3S.Theme);
                    messageView.SetTextColor(Colors3S.Theme);
                    break;
            }

            var toast = new Toast(activity.ApplicationContext);

            toast.SetGravity(GravityFlags.Top, 0, 0);
            toast.Duration = ToastLength.Short;
            toast.View = view;

            return toast;
        }

        private static int AlertWidth(FragmentActivity activity)
        {
            var windowManager = activity.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            var display = windowManager.DefaultDisplay;

            var size = new Point();
            try
            {
                // GetRealSize reports the full display size including system bars; the catch falls
                // back to the obsolete GetSize when the runtime lacks that method.
                display.GetRealSize(size);
            }
            catch (Java.Lang.NoSuchMethodError)
            {
#pragma warning disable CS0618
                display.GetSize(size);
#pragma warning restore CS0618
            }

            var margin = 50;

            // Width is the screen width minus a fixed 50-pixel margin, capped at 1000: a
            // 1080-pixel screen gives 1000 and a 720-pixel screen gives 670.
            return Math.Min(size.X - margin, 1000);
        }
    }
}
