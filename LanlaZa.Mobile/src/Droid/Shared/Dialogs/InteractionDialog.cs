/*
 * Shows a modal alert with a title, a message and up to three optional buttons, and reports every
 * outcome through one callback as a ButtonActionType. Constructors store the labels and callback,
 * and Show adds the fragment so that OnCreateDialog builds the alert. Button taps come back to
 * OnClick because the fragment registers itself as each button's listener. Cancelling reaches
 * OnCancel, and Dismiss reports after closing.
 */
using System;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using AlertDialog = Android.App.AlertDialog;
using Dialog = Android.App.Dialog;

namespace LanlaZa.Mobile.Droid.Shared.Dialogs
{
    public class InteractionDialog : DialogFragment, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Confirm and Full share Positive's value, so a callback cannot tell them apart from
        /// Positive.
        /// </summary>
        public enum ButtonActionType { Dismiss, Cancel, Positive, Negative, Neutral, Confirm = Positive, Full = Positive, }

        /// <summary>
        /// The callback may be null, and every report then does nothing because each call is
        /// null-conditional.
        /// </summary>
        private Action<ButtonActionType> _userAction;
        private readonly string _title;
        private readonly string _message;
        private readonly string _positive;
        private readonly string _negative;
        private readonly string _neutral;
        
        /// <summary>
        /// The empty tag means the fragment cannot be found by tag later.
        /// </summary>
        public void Show(FragmentActivity activity)
        {
            var ft = activity.SupportFragmentManager.BeginTransaction();
    
            ft.Add(this, "");
    
            ft.Commit();
        }
        
        /// <summary>
        /// This leaves every label and the callback null, so the dialog has no title, message or
        /// buttons and reports nothing.
        /// </summary>
        public InteractionDialog()
        {
        }

        /// <summary>
        /// With this overload _neutral stays null, so OnCreateDialog adds no neutral button.
        /// </summary>
        public InteractionDialog(string title, string message, string positive, string negative, Action<ButtonActionType> userAction)
        {
            _title = title;
            _message = message;
            _positive = positive;
            _negative = negative;
            _userAction = userAction;
        }
        
        /// <summary>
        /// The neutral button appears only when this constructor gets a non-empty label.
        /// </summary>
        public InteractionDialog(string title, string message, string positive, string negative, string neutral, Action<ButtonActionType> userAction) : this(title, message, positive, negative, userAction)
        {
            _neutral = neutral;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity, Resource.Style.InteractionAlertDialogStyle);

            builder.SetTitle(_title);
            builder.SetMessage(_message);

            // A null or empty label leaves that button out. With all three left out, the dialog
            // can only be closed by cancelling it.
            if (!string.IsNullOrEmpty(_positive))
                builder.SetPositiveButton(_positive, this);
            
            if (!string.IsNullOrEmpty(_negative))
                builder.SetNegativeButton(_negative, this);
            
            if (!string.IsNullOrEmpty(_neutral))
                builder.SetNeutralButton(_neutral, this);

            AlertDialog dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(true);
            // Back press and outside taps both cancel, which reports Cancel through OnCancel.
            Cancelable = true;
            return dialog;
        }

        /// <summary>
        /// Dismiss reports Dismiss to the callback after every call, including one made from code.
        /// </summary>
        public override void Dismiss()
        {
            base.Dismiss();

            _userAction?.Invoke(ButtonActionType.Dismiss);
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);

            _userAction?.Invoke(ButtonActionType.Cancel);
        }

        /// <summary>
        /// The three DialogButtonType constants are negative, so these cases never overlap the 0
        /// and 1 cases below.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                // Tapping the positive button passes -1 here, which is reported as Positive.
                case (int)DialogButtonType.Positive:
                    _userAction?.Invoke(ButtonActionType.Positive);
                    break;
                case (int)DialogButtonType.Negative:
                    _userAction?.Invoke(ButtonActionType.Negative);
                    break;
                case (int)DialogButtonType.Neutral:
                    _userAction?.Invoke(ButtonActionType.Neutral);
                    break;
                case 1:
                    _userAction?.Invoke(ButtonActionType.Dismiss);
                    break;
                case 0:
                    _userAction?.Invoke(ButtonActionType.Cancel);
                    break;
                // Any other value, for example 2, is reported as Cancel, the same as 0.
                default:
                    _userAction?.Invoke(ButtonActionType.Cancel);
                    break;
            }
        }
    }
}
