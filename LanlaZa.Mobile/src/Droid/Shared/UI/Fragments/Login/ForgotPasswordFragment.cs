/*
 * Builds the forgot-password sheet, where the close button only dismisses it and the action button
 * dismisses it and then opens the reset-password web address from the user settings through a view
 * intent.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using Uri = Android.Net.Uri;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.UI.Fragments.Login {
    /// <summary>
    /// Fragment for showing the Forgot Password UI, using the form sheet dialog presentation style.
    /// </summary>
    public class ForgotPasswordFragment : FormSheetFragment {

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // Passing false leaves attaching to the fragment framework, which adds the returned
            // view itself.
            View view = inflater.Inflate(Resource.Layout.forgot_password_fragment, container, false);

            Button closeButton = view.FindViewById<Button>(Resource.Id.close_button);
            closeButton.Click += (sender, e) => Dismiss();

            Button actionButton = view.FindViewById<Button>(Resource.Id.action_button);
            actionButton.Click += (sender, e) => {
                Dismiss();
                // The using block disposes the managed Uri wrapper once the intent has been
                // started.
                using (var uri = Uri.Parse(UserSettingsManager.Instance.ResetPasswordWebUrl)) {
                    var intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                }
            };
            
            return view;
        }
    }
}
