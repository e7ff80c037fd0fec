/*
 * Shows a titled alert with three attachment choices and reports the pick through one callback.
 * OnCreateDialog builds the dialog around DialogBody, which inflates the button layout, sets the
 * labels and subscribes all three buttons to OnClick. A click maps its button to a
 * DialogButtonType, calls the callback and then dismisses; Dismiss unsubscribes the buttons again.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using CommunicateApp.Droid.Common;

namespace CommunicateApp.Droid.UI.Dialogs
{
    public class AttachmentAlertDialog : DialogFragment
    {
        private Action<DialogButtonType>? _userAction;
        private readonly string _title;
        private readonly string _message;
        private readonly string _takeScreenshotTitle;
        private readonly string _takePhotoTitle;
        private readonly string _importPhotoTitle;
        private Button? _takeScreenshot;
        private Button? _takePhoto;
        private Button? _importPhoto;

        /// <summary>
        /// The labels and callback are kept in fields and read when the dialog is created.
        /// </summary>
        public AttachmentAlertDialog(string title, string message, string takeScreenshot, string takePhoto, string importPhoto, Action<DialogButtonType>? userAction)
        {
            _title = title;
            _message = message;
            _takeScreenshotTitle = takeScreenshot;
            _takePhotoTitle = takePhoto;
            _importPhotoTitle = importPhoto;
            _userAction = userAction;
        }

        public override Dialog OnCreateDialog(Bundle? savedInstanceState)
        {
            var builder =
                new AlertDialog.Builder(Activity!, R.Style.DialogsTheme).SetView(DialogBody);
            builder.SetTitle(_title);
            builder.SetMessage(_message);
            var dialog = builder.Create();
            dialog.SetCanceledOnTouchOutside(true);
            Cancelable = true;
            return dialog;
        }

        /// <summary>
        /// Handlers are removed only after the base dismissal, and this needs OnCreateDialog to
        /// have set the button fields first.
        /// </summary>
        public override void Dismiss()
        {
            base.Dismiss();
            _takeScreenshot!.Click -= OnClick;
            _takePhoto!.Click -= OnClick;
            _importPhoto!.Click -= OnClick;
        }

        /// <summary>
        /// Each read inflates a new layout and replaces the button fields and subscriptions; it is
        /// read once, from OnCreateDialog.
        /// </summary>
        private View DialogBody
        {
            get
            {
                var view = Activity!.LayoutInflater.Inflate(R.Layout.UI_AttachmentPickerAlertDialog, null, false);
                _takeScreenshot = view.FindViewById<Button>(R.Id.takeScreenshot);
                _takePhoto = view.FindViewById<Button>(R.Id.takePhoto);
                _importPhoto = view.FindViewById<Button>(R.Id.importPhoto);
                _takeScreenshot.Text = _takeScreenshotTitle;
                _takePhoto.Text = _takePhotoTitle;
                _importPhoto.Text = _importPhotoTitle;
                _takeScreenshot.Click += OnClick;
                _takePhoto.Click += OnClick;
                _importPhoto.Click += OnClick;
                return view;
            }
        }

        /// <summary>
        /// Adds this fragment with an empty tag in a transaction; the commit runs later on the main
        /// thread, so the dialog appears after this method returns.
        /// </summary>
        public void Show(FragmentActivity activity)
        {
            var tran = activity.SupportFragmentManager.BeginTransaction();
            tran.Add(this, string.Empty);
            tran.Commit();
        }

        /// <summary>
        /// The mapping is fixed: screenshot gives Positive, photo gives Negative, and any other
        /// button, here import, gives Neutral. The callback runs before the dialog is dismissed.
        /// </summary>
        private void OnClick(object? sender, EventArgs e)
        {
            if ( sender is Button button )
            {
                if ( button == _takeScreenshot )
                {
                    _userAction?.Invoke(DialogButtonType.Positive);
                }
                else if ( button == _takePhoto )
                {
                    _userAction?.Invoke(DialogButtonType.Negative);
                }
                else
                {
                    _userAction?.Invoke(DialogButtonType.Neutral);
                }
                Dismiss();
            }
        }
    }
}
