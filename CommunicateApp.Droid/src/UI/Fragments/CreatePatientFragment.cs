/*
 * Runs a form sheet where the user enters a patient's first and last name, attaches photos taken
 * with the camera or picked from the gallery, and creates a smile design case from them. A photo
 * arrives through the shared activity-result callback, is JPEG-encoded, hashed and cached as an
 * AttachmentInfo, and is also written to a temp file whose Uri is kept for upload. The two lists
 * grow together, and the adapter, page indicator and create button are refreshed after each
 * addition. CreatePatient then shows a blocking progress dialog and hands the names and temp Uris
 * to the case creation handler. On success the sheet switches to a "navigate to cases" view. On
 * failure Reset clears the form and deletes the temp files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.Runtime;
using Android.Views;
using Android.Text;
using AndroidX.Activity.Result;
using AndroidX.RecyclerView.Widget;
using AndroidX.Transitions;
using CommunicateApp.Droid.Helpers;
using CommunicateApp.Droid.Helpers.Contracts;
using CommunicateApp.Droid.UI.Adapters;
using CommunicateApp.Droid.UI.Dialogs;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.DataStructures;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.Droid.Shared;
using LanlaZa.Mobile.Droid.Shared.Adapters;
using LanlaZa.Mobile.Droid.Shared.Custom;
using LanlaZa.Mobile.Droid.Shared.Dialogs;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Droid.Shared.Storage.Extensions;
using LanlaZa.Mobile.Droid.Shared.UI.Fragments;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.Managers;
using Uri = System.Uri;

namespace CommunicateApp.Droid.UI.Fragments
{
    public class CreatePatientFragment : FormSheetFragment, IActivityResultCallback
    {
        /// <summary>
        /// Request codes given to the two permission contracts. OnActivityResult matches them
        /// against the returned permission Id to know which action to retry.
        /// </summary>
        private const int TakePhotoPermissionCode = 100;
        private const int SelectPhotoPermissionCode = 101;

        /// <summary>
        /// Temp file Uris written by WriteTmpImage, later sent to case creation and deleted by
        /// RemoveImageData.
        /// </summary>
        private List<Uri> _images;
        /// <summary>
        /// Cached attachment metadata shown by the adapter. AddImage appends to this list and to
        /// _images in the same call.
        /// </summary>
        private List<AttachmentInfo> _attachments;
        private ActivityResultLauncher _takePhotoLauncher;
        private ActivityResultLauncher _takePhotoPermissionLauncher;
        private ActivityResultLauncher _selectPhotoLauncher;
        private ActivityResultLauncher _selectPhotoPermissionLauncher;

        private View _inflatedView;
        private RelativeLayout _smileDesignCreationView;
        private RelativeLayout _navigateToCasesView;
        private RelativeLayout _attachmentsContainer;
        private RelativeLayout _addAttachmentView;
        private RecyclerView _attachmentRecycler;
        private SmileDesignAttachmentsAdapter _attachmentsAdapter;
        private LinearLayoutManager _attachmentsLayoutManager;
        private PageIndicator _pageIndicator;
        private ClearLoginText _patientFirstNameText;
        private ClearLoginText _patientLastNameText;
        private Button _createPatientButton;
        private Button _navigateToCasesButton;
        private CustomProgressDialog _progressDialog;
        private ProgressBar _progressBar;
        private TextView _caseCreatedTitleTextView;
        private TextView _addImageTextView;

        private bool _caseReady;

        public Action NavigateToCasesAction { get; set; }
        public Action RevealMenuAction { get; set; }

        /// <summary>
        /// True only when both name fields are non-empty and at least one attachment exists.
        /// OnTextChanged and AddAttachment re-read it to enable the create button.
        /// </summary>
        public bool CanCreate => !string.IsNullOrEmpty(_patientFirstNameText.Text) &&
                                 !string.IsNullOrEmpty(_patientLastNameText.Text) &&
                                 _attachments.Any();

        /// <summary>
        /// Exactly one of the navigate-to-cases view and the creation view is visible. Setting the
        /// value swaps them with an animated delayed transition.
        /// </summary>
        public bool CaseReady
        {
            get => _caseReady;
            private set
            {
                _caseReady = value;
                TransitionManager.BeginDelayedTransition(_inflatedView as ViewGroup);
                _navigateToCasesView.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                _smileDesignCreationView.Visibility = !value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private bool _showAttachments;

        /// <summary>
        /// Swaps the attachment carousel with the add-attachment placeholder, so exactly one of the
        /// two is shown.
        /// </summary>
        public bool ShowAttachments
        {
            get => _showAttachments;
            private set
            {
                _showAttachments = value;
                TransitionManager.BeginDelayedTransition(_inflatedView as ViewGroup);
                _attachmentsContainer.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                _addAttachmentView.Visibility = !value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        /// <summary>
        /// All four launchers are registered here, before the fragment starts, as the Activity
        /// Result API requires. They all report to this fragment, and OnActivityResult tells the
        /// results apart by their type and by the permission Id.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            
            _takePhotoLauncher = RegisterForActivityResult(new TakePhotoContract(Activity), this);
            _selectPhotoLauncher = RegisterForActivityResult(new SelectPhotoContract(Activity), this);
            _takePhotoPermissionLauncher = RegisterForActivityResult(new AcquirePhotoPermissionContract(TakePhotoPermissionCode), this);
            _selectPhotoPermissionLauncher = RegisterForActivityResult(new AcquirePhotoPermissionContract(SelectPhotoPermissionCode), this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _inflatedView = inflater.Inflate(Resource.Layout.create_patient, container, false);
            // Runs before the view is returned, so every field that later handlers touch is
            // assigned by then.
            InitViews();
            return _inflatedView;
        }

        public override void InitLocalizedResources()
        {
            _caseCreatedTitleTextView.Text = ResourceContext.GetString(Resource.String.create_case_congratulations_case_created_text);
            _caseCreatedTitleTextView.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.xLgLTitle);

            _addImageTextView.Text = ResourceContext.GetString(Resource.String.create_case_smile_design_add_attachments);
            _addImageTextView.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.body);

            _createPatientButton.Text = ResourceContext.GetString(Resource.String.create_case_button);
            _createPatientButton.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.pBig);

            _navigateToCasesButton.Text = ResourceContext.GetString(Resource.String.create_case_title_navigate);
            _navigateToCasesButton.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.pBig);

            _patientFirstNameText.EditText.Hint = ResourceContext.GetText(Resource.String.dialog_patient_title_first_name);
            _patientFirstNameText.EditText.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.pMed);

            _patientLastNameText.EditText.Hint = ResourceContext.GetText(Resource.String.dialog_patient_title_last_name);
            _patientLastNameText.EditText.TextSize = MetricsHelper.ConvertPxToSp(ResourceContext, Resource.Dimension.pMed);
        }

        #region private methods
        /// <summary>
        /// Builds fresh lists each time the view is created, looks up the views, sets up a
        /// horizontal snapping carousel, and wires the event handlers. The create button starts
        /// disabled because CaseReady is false at this point.
        /// </summary>
        private void InitViews()
        {
            _images = new List<Uri>();
            _attachments = new List<AttachmentInfo>();
            SetStyle(StyleNoTitle, 0);

            Activity.HideKeyboard();
            // AdjustPan keeps the focused name field visible above the keyboard. OnDestroyView
            // restores AdjustNothing.
            Activity.Window.SetSoftInputMode(SoftInput.AdjustPan);

            _caseCreatedTitleTextView = _inflatedView.FindViewById<TextView>(Resource.Id.createPatientTitle);
            _addImageTextView = _inflatedView.FindViewById<TextView>(Resource.Id.addImageTextView);
            _smileDesignCreationView = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.smileDesignCreationContainer);
            _navigateToCasesView = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.navigateToCasesContainer);
            _attachmentsContainer = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.attachmentsContainer);
            _addAttachmentView = _inflatedView.FindViewById<RelativeLayout>(Resource.Id.addAttachmentRelativeLayout);
            _attachmentRecycler = _inflatedView.FindViewById<RecyclerView>(Resource.Id.attachmentsRecycler);
            _pageIndicator = _inflatedView.FindViewById<PageIndicator>(Resource.Id.smileDesignPageIndicator);
            _patientFirstNameText = _inflatedView.FindViewById<ClearLoginText>(Resource.Id.patientFirstNameText);
            _patientFirstNameText.EditText.Hint = Resources.GetText(Resource.String.dialog_patient_title_first_name);
            _patientLastNameText = _inflatedView.FindViewById<ClearLoginText>(Resource.Id.patientLastNameText);
            _patientLastNameText.EditText.Hint = Resources.GetText(Resource.String.dialog_patient_title_last_name);
            _createPatientButton = _inflatedView.FindViewById<Button>(Resource.Id.patientCreateButton);
            _navigateToCasesButton = _inflatedView.FindViewById<Button>(Resource.Id.navigateToCasesButton);
            _progressBar = _inflatedView.FindViewById<ProgressBar>(Resource.Id.patientCreationProgress);
            
            _attachmentsLayoutManager = new LinearLayoutManager(Activity) { Orientation = LinearLayoutManager.Horizontal };
            _attachmentRecycler.SetLayoutManager(_attachmentsLayoutManager);
            // PagerSnapHelper makes the carousel settle on one attachment per swipe, which is what
            // lets the page indicator track a single position.
            new PagerSnapHelper().AttachToRecyclerView(_attachmentRecycler);

            // The adapter receives AddAttachmentDialog as a callback, so it can open the same
            // add-photo dialog from inside the carousel.
            _attachmentsAdapter = new SmileDesignAttachmentsAdapter(AddAttachmentDialog);
            _attachmentRecycler.SetAdapter(_attachmentsAdapter);

            _createPatientButton.Enabled = CaseReady;
            // False here because the list was just created, so the add-attachment placeholder is
            // shown first.
            ShowAttachments = _attachments.Any();
            ProgressBarHelper.SetProgressBarColor(_progressBar, Activity);

            SetupPageIndicator();

            _attachmentRecycler.ScrollChange += OnAttachmentSlide;
            _addAttachmentView.Click += OnAddAttachmentTap;
            _navigateToCasesButton.Click += OnNavigateToCasesTap;
            ((View)_createPatientButton.Parent).Touch += delegate 
            { 
                Activity.HideKeyboard();
            };
            // The click handler is an async lambda. Failures inside CreatePatientTask are caught
            // there and are not propagated to the click.
            _createPatientButton.Click += async (s, e) => await CreatePatient();
            
            _patientFirstNameText.EditText.TextChanged += OnTextChanged;
            _patientLastNameText.EditText.TextChanged += OnTextChanged;

            // On tablets the back button reveals the menu instead, the title is set, and the
            // bottom create-case layout is hidden.
            if (Activity.IsTablet())
            {
                var backBtn = _inflatedView.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageButton>(Resource.Id.backView);
                backBtn.Click += delegate { RevealMenuAction?.Invoke(); };
                _inflatedView.FindViewById<TextView>(Resource.Id.titleCreatePatient).Text =
                    ResourceContext.GetString(Resource.String.create_case_title);
                _inflatedView.FindViewById<RelativeLayout>(Resource.Id.bottomCreateCaseLayout).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Offers two sources. The Negative action starts the camera flow, the Positive action
        /// starts the gallery import, and any other action does nothing.
        /// </summary>
        private void AddAttachmentDialog()
        {
            var title = ResourceContext.GetString(Resource.String.add_attachment_dialog_title);
            var cancelButton = ResourceContext.GetString(Resource.String.add_attachment_dialog_cancel_button);
            var firstOptionButton = ResourceContext.GetString(Resource.String.add_attachment_dialog_first_button);
            var secondOptionButton =
                ResourceContext.GetString(Resource.String
                    .add_attachment_dialog_second_button);
            new InteractionDialog(title, null, secondOptionButton, firstOptionButton, cancelButton, action =>
            {
                if (action == InteractionDialog.ButtonActionType.Negative)
                {
                    AddImageToPatient(CustomOptions.TakePhoto);
                }
                else if (action == InteractionDialog.ButtonActionType.Positive)
                {
                    AddImageToPatient(CustomOptions.ImportPhoto);
                }
            }).Show(Activity);
        }

        private void OnAddAttachmentTap(object sender, EventArgs e)
        {
            AddAttachmentDialog();
        }

        private void OnNavigateToCasesTap(object sender, EventArgs e)
        {
            NavigateToCasesAction?.Invoke();
        }
        
        /// <summary>
        /// Updates the dots only when the last visible item differs from the active dot. For
        /// example, with 3 attachments and a swipe to the second one, the position becomes 1 while
        /// ActiveDot is 0, so Update(3, 1) runs.
        /// </summary>
        private void OnAttachmentSlide(object sender, View.ScrollChangeEventArgs e)
        {
            if (_attachmentsLayoutManager.FindLastVisibleItemPosition() != _pageIndicator.ActiveDot)
            {
                _pageIndicator.Update(_attachmentsAdapter.ItemCount, _attachmentsLayoutManager.FindLastVisibleItemPosition());
            }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _createPatientButton.Enabled = CanCreate;
        }

        private void AddImageToPatient(CustomOptions optionType)
        {
            switch (optionType)
            {
                case CustomOptions.TakePhoto:
                    TakePhoto();
                    break;
                case CustomOptions.ImportPhoto:
                    ImportFromPhoto();
                    break;
            }
        }
       
        /// <summary>
        /// When permissions are missing, only the permission request is launched. After a grant,
        /// OnActivityResult calls this method again, which re-checks and then opens the camera.
        /// </summary>
        private void TakePhoto()
        {
            if (!CheckTakePhotoPermissions())
            {
                _takePhotoPermissionLauncher.Launch(null);
                return;
            }

            _takePhotoLauncher.Launch(null);
        }

        private void ImportFromPhoto()
        {
            if (!CheckImportPhotoPermissions())
            {
                _selectPhotoPermissionLauncher.Launch(null);
                return;
            }

            _selectPhotoLauncher.Launch(null);
        }

        /// <summary>
        /// From Tiramisu on, only the camera permission is checked. On earlier versions both the
        /// external storage write permission and the camera permission must be granted.
        /// </summary>
        private bool CheckTakePhotoPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                return Context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted;
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                return Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted &&
                       Context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted;
            }

            return Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted &&
                   Context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Permission.Granted;
        }

        /// <summary>
        /// From Tiramisu on, no permission is checked and true is returned. On earlier versions the
        /// external storage write permission is required.
        /// </summary>
        private bool CheckImportPhotoPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                return true;
            }
                
            var buildVersion = Build.VERSION.SdkInt;

            return Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted;
        }

        /// <summary>
        /// An AcquiredImage that carries an exception shows an error, and its Image is still
        /// processed if it is non-null. An AcquiredPermission retries the matching action when
        /// granted and shows a toast when denied.
        /// </summary>
        public async void OnActivityResult(Java.Lang.Object result)
        {
            if (result is AcquiredImage image)
            {
                if (image.Exception != null)
                {
                    Activity.ShowMessageError(Resource.String.create_case_smile_design_add_attachments, image.Exception.Parse(Activity));
                }

                if (image.Image != null)
                {
                    // The continuation looks at the antecedent's fault itself, so awaiting it does
                    // not rethrow. On failure it moves to the UI thread to show the message and
                    // hide the progress bar, which CreateAttachmentInfoLocally left visible.
                    await AddImage(image.Image)
                        .ContinueWith(completionTask =>
                        {
                            if (completionTask.Exception != null)
                            {
                                Activity.RunOnUiThread(() =>
                                {
                                    Activity.ShowMessageError(Resource.String.create_case_smile_design_add_attachments, completionTask.Exception.Message);
                                    _progressBar.Visibility = ViewStates.Invisible;
                                });
                            }
                        });
                }
            }
            else if (result is AcquiredPermission permission)
            {
                if (permission.Granted)
                {
                    switch (permission.Id)
                    {
                        case TakePhotoPermissionCode:
                            TakePhoto();
                            break;
                        case SelectPhotoPermissionCode:
                            ImportFromPhoto();
                            break;
                    }
                }
                else
                {
                    Toast.MakeText(
                        Activity, 
                        ResourceContext.GetString(Resource.String.patient_smile_design_permission_denied), 
                        ToastLength.Long)
                    .Show();
                }
            }
        }
        #endregion

        /// <summary>
        /// The attachment is cached before the temp file is written. Both lists are appended only
        /// after both writes succeed, so a failure in either step adds nothing.
        /// </summary>
        private async Task AddImage(Bitmap image)
        {
            var attachment = await CreateAttachmentInfoLocally(image);
            var tmpImgPath = await WriteTmpImage(image);
            _images.Add(tmpImgPath);
            AddAttachment(attachment);
        }

        /// <summary>
        /// Refreshes everything that depends on the attachment count. After the first addition the
        /// carousel replaces the placeholder and the create button may become enabled.
        /// </summary>
        private void AddAttachment(AttachmentInfo attachment)
        {
            _attachments.Add(attachment);
            
            ShowAttachments = _attachments.Any();

            _attachmentsAdapter.Update(_attachments);
            _pageIndicator.Update(_attachmentsAdapter.ItemCount, _attachmentsLayoutManager.FindLastVisibleItemPosition());
            _createPatientButton.Enabled = CanCreate;
        }

        /// <summary>
        /// Shows the progress bar, encodes the bitmap to JPEG, hashes the bytes, and writes them to
        /// the case image cache under an AttachmentInfo with a fixed order id string. The bar is
        /// hidden only when the method finishes without an exception.
        /// </summary>
        private async Task<AttachmentInfo> CreateAttachmentInfoLocally(Bitmap image)
        {
            _progressBar.Visibility = ViewStates.Visible;
            var imageData = await image.ToJpegByte();
            AttachmentInfo attachment;

            using (var imageStream = new MemoryStream(imageData))
            {
                // The hash is taken from the same JPEG bytes that are cached, so the cache entry
                // and the hash match.
                var hash = AttachmentValidator.CalculateHash(imageStream);
                attachment = new AttachmentInfo("order_id_not_available", hash, AttachmentType.Jpg, ImageType.Undefined);
                await CaseManager.Instance.ImageCache().WriteImageAsync(imageData, attachment);
            }

            _progressBar.Visibility = ViewStates.Gone;
            return attachment;
        }

        /// <summary>
        /// Encodes the bitmap to JPEG a second time and writes it to a file in the temp directory
        /// named with a new GUID and no extension. It returns a Uri built from that path, which
        /// RemoveImageData later resolves through AbsolutePath.
        /// </summary>
        private async Task<Uri> WriteTmpImage(Bitmap image)
        {
            var tmpFilePath = $"{System.IO.Path.GetTempPath()}/{Guid.NewGuid()}";
            // The await using declaration disposes the file stream when the method ends, after the
            // write and after the Uri is created.
            await using var file = File.Create(tmpFilePath);
            var imageData = await image.ToJpegByte();
            await file.WriteAsync(imageData, 0, imageData.Length);
            return new Uri(tmpFilePath);
        }

        /// <summary>
        /// Draws the initial dots from the current item count. Dot spacing is 18 on tablets and 20
        /// otherwise.
        /// </summary>
        private void SetupPageIndicator()
        {
            _pageIndicator.Update(_attachmentsAdapter.ItemCount, _attachmentsLayoutManager.FindLastVisibleItemPosition());
            _pageIndicator.DotSpacing = Activity.IsTablet() ? 18 : 20;
            _pageIndicator.DotDrawable = Activity.Resources.GetDrawable(Resource.Drawable.active_dot, null);
        }

        /// <summary>
        /// Demo users get an error message, and no case or dialog is created. Otherwise a
        /// non-cancelable progress dialog blocks input until CreatePatientTask dismisses it.
        /// </summary>
        private async Task CreatePatient()
        {
            if (UserManager.Instance.IsDemoUser)
            {
                var title = ResourceContext.GetString(Resource.String.dialog_caption_message_demo_account);
                var message = ResourceContext.GetString(Resource.String.account_demo_mode_disabled);
                Activity.ShowMessageError(title, message);
                return;
            }
            
            _progressDialog = new CustomProgressDialog(Activity)
            {
                Title = ResourceContext.GetString(Resource.String.patient_processing),
                Message = ResourceContext.GetString(Resource.String.create_case_button),
                IsCancelable = false
            }.Show();

            await CreatePatientTask(_patientFirstNameText.EditText.Text, _patientLastNameText.EditText.Text);
        }

        /// <summary>
        /// A new handler is created for each attempt. CaseReady is set only when the user is not a
        /// demo user.
        /// </summary>
        private async Task CreatePatientTask(string firstName, string lastName)
        {
            var caseCreationHandler = HandlersFactory.CreateCaseCreationHandler(CaseManager.Instance, UserManager.Instance);
            
            try
            {
                await caseCreationHandler.CreateSmileDesignCase(firstName, lastName, _images);

                if (!UserManager.Instance.IsDemoUser)
                {
                    CaseReady = true;
                }
            }
            catch (Exception e)
            {
                // Any failure clears the names, the attachments and the temp files, so the user
                // starts over.
                Reset();
                
                // Cancellations and failures after the fragment is detached return without a
                // message. The finally block still runs, so the dialog is dismissed.
                if (e.IsCancelationType() || !IsAdded)
                {
                    return;
                }
            
                Activity.ShowMessageError(Resource.String.patient_dialog_title, e.Parse(Activity));
            }
            finally
            {
                _progressDialog.Dismiss();
                // The null-conditional guards the case where the fragment has been detached from
                // its activity while the case was being created.
                Activity?.HideKeyboard();
            }
        }

        /// <summary>
        /// Clearing the name fields raises TextChanged, which disables the create button. The
        /// adapter is null-checked because it exists only after InitViews. The sheet returns to the
        /// creation view with the placeholder shown.
        /// </summary>
        public void Reset()
        {
            _patientFirstNameText.EditText.Text = string.Empty;
            _patientLastNameText.EditText.Text = string.Empty;
            RemoveImageData();
            _attachments.Clear();
            _attachmentsAdapter?.Update(_attachments);
            ShowAttachments = false;
            CaseReady = false;
        }

        /// <summary>
        /// Deletes only the temp files that still exist, then empties the list whether or not any
        /// were deleted.
        /// </summary>
        private void RemoveImageData()
        {
            foreach (var file in _images.Where(f => File.Exists(f.AbsolutePath)))
            {
                File.Delete(file.AbsolutePath);
            }
            _images.Clear();
        }

        /// <summary>
        /// Clears all form state and temp files, restores the window's soft-input mode and
        /// orientation, and detaches the named handlers that InitViews registered.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            Reset();
            PopupStateHandler.RemovePopup(this);
            Activity.Window.SetSoftInputMode(SoftInput.AdjustNothing);
            Activity.RequestedOrientation = ScreenOrientation.Unspecified;
            _attachmentRecycler.ScrollChange -= OnAttachmentSlide;
            _patientFirstNameText.EditText.TextChanged -= OnTextChanged;
            _patientLastNameText.EditText.TextChanged -= OnTextChanged;
            _addAttachmentView.Click -= OnAddAttachmentTap;
            _navigateToCasesButton.Click -= OnNavigateToCasesTap;
        }
    }
}
