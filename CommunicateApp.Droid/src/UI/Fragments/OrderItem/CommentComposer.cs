/*
 * Runs the comment bar under an order: it switches between a start layout with an add-comment
 * button and the composer, allows sending only when there is text or an image, and posts the
 * comment with its images through CaseManager's comment handler. Photos come in through
 * activity-result launchers. A missing permission first launches a permission request, whose
 * granted result re-enters TakePhoto or ImportFromPhoto. An acquired image goes to
 * BottomViewListener for editing, and AddImage later takes the edited bitmap. Launchers are
 * registered in the constructor, so it must run while the fragment can still register for results.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using CommunicateApp.Droid.Helpers.Contracts;
using CommunicateApp.Droid.UI.Custom;
using CommunicateApp.Droid.UI.Dialogs;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Activity.Result;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using LanlaZa.Droid.Extensions;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Droid.Shared.Utils;
using LanlaZa.Mobile.Managers;
using Uri = Android.Net.Uri;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem
{
    /// <summary>
    /// Derives from Java.Lang.Object so it can be handed to Java as the result callback; one
    /// instance serves all four launchers.
    /// </summary>
    public class CommentComposer : Java.Lang.Object, IActivityResultCallback
    {
        /// <summary>
        /// Passed into the permission contracts and returned as AcquiredPermission.Id, so the
        /// callback knows which action to resume.
        /// </summary>
        private const int TakePhotoPermissionCode = 100;
        private const int SelectPhotoPermissionCode = 101;
        /// <summary>
        /// PNG streams of attached but unsent images; they are handed to AddCommentAsync on send,
        /// which disposes them.
        /// </summary>
        private readonly List<MemoryStream> _newImages;
        private readonly InputMethodManager _inputMethodManager;
        private readonly ActivityResultLauncher _takePhotoLauncher;
        private readonly ActivityResultLauncher _takePhotoPermissionLauncher;
        private readonly ActivityResultLauncher _selectPhotoLauncher;
        private readonly ActivityResultLauncher _selectPhotoPermissionLauncher;

        private readonly BaseFragment _fragment;
        private readonly string _orderId;
        private readonly RelativeLayout _initializationLayout, _commentLayout;
        private readonly ImageButton _addCommentButton;
        private readonly StateEditText _commentInput;
        private readonly ImageButton _addImageButton, _sendButton;
        private readonly LinearLayout _imagesPreview;

        private UserManager UserManager => UserManager.Instance;
        private CaseManager CaseManager => CaseManager.Instance;

        private bool _needComposer;
        private bool _canApproveOrReject;
        /// <summary>
        /// Set before use: the 3D-model option and every acquired image call it directly.
        /// </summary>
        public IBottomViewListener BottomViewListener;

        private FragmentActivity Activity => _fragment.Activity;
        private Context Context => _fragment.Activity;
        private Context ResourceContext => _fragment.ResourceContext;

        /// <summary>
        /// Besides storing the flag, each assignment refreshes composer and preview-strip
        /// visibility, re-checks the send button and hides the keyboard.
        /// </summary>
        public bool NeedComposer
        {
            get => _needComposer;
            private set
            {
                _needComposer = value;
                _commentLayout.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
                _imagesPreview.Visibility = _imagesPreview.ChildCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                UpdateSendButton();
                Activity?.HideKeyboard();
            }
        }

        public bool CanApproveOrReject
        {
            get => _canApproveOrReject;
            set
            {
                _canApproveOrReject = value;
                UpdateComposer();
            }
        }

        /// <summary>
        /// E.g. text "   " with no images gives false; empty text with one image gives true.
        /// </summary>
        private bool CanComment => !string.IsNullOrWhiteSpace(_commentInput.Text) || _newImages.Any();

        public CommentComposer(BaseFragment fragment, string orderId, RelativeLayout commentLayout, RelativeLayout createApproveRejectLayout)
        {
            _newImages = new List<MemoryStream>();
            _fragment = fragment;
            _orderId = orderId;
            _initializationLayout = createApproveRejectLayout;
            _commentLayout = commentLayout;
            _inputMethodManager = (InputMethodManager)Context.GetSystemService(Context.InputMethodService);

            _addCommentButton = _initializationLayout.FindViewById<ImageButton>(Resource.Id.buttonAddComment);
            _commentInput = _commentLayout.FindViewById<StateEditText>(Resource.Id.commentInput);
            _addImageButton = _commentLayout.FindViewById<ImageButton>(Resource.Id.buttonAddImage);
            _sendButton = _commentLayout.FindViewById<ImageButton>(Resource.Id.buttonSend);
            _imagesPreview = _commentLayout.FindViewById<LinearLayout>(Resource.Id.imagesPreview);

            // This object is the callback for all four registrations, and OnActivityResult tells
            // them apart by result type and id.
            _takePhotoLauncher = fragment.RegisterForActivityResult(new TakePhotoContract(fragment.Activity), this);
            _selectPhotoLauncher = fragment.RegisterForActivityResult(new SelectPhotoContract(fragment.Activity), this);
            _takePhotoPermissionLauncher = fragment.RegisterForActivityResult(new AcquirePhotoPermissionContract(TakePhotoPermissionCode), this);
            _selectPhotoPermissionLauncher = fragment.RegisterForActivityResult(new AcquirePhotoPermissionContract(SelectPhotoPermissionCode), this);

            // Gives a defined start; because CanApproveOrReject is still false here,
            // UpdateComposer opens the composer rather than the start layout.
            Clear();
            UpdateComposer();

            // Handlers are attached after the initial Clear, so its text reset and focus clear do
            // not call back into them.
            _commentInput.TextChanged += OnTextChanged;
            _commentInput.BackPressed += OnBackPressed;
            _commentInput.FocusChange += OnFocusChange;
            _addCommentButton.Click += OnAddComment;
            _addImageButton.Click += OnCameraClick;
            _sendButton.Click += OnSendClick;
        }

        /// <summary>
        /// Runs when the input gains focus. NeedComposer's setter hides the keyboard, so
        /// ShowSoftInput has to come after it.
        /// </summary>
        private void InitComment()
        {
            NeedComposer = true;
            _initializationLayout.Visibility = ViewStates.Gone;

            Activity.Window.SetSoftInputMode(SoftInput.AdjustResize);
            _inputMethodManager.ShowSoftInput(_commentInput, ShowFlags.Implicit);
        }

        /// <summary>
        /// Opens the composer; the focus request then fires OnFocusChange, which runs InitComment
        /// and shows the keyboard.
        /// </summary>
        public void ShowComment()
        {
            _initializationLayout.Visibility = ViewStates.Gone;
            NeedComposer = true;
            _commentInput.RequestFocus();
        }

        /// <summary>
        /// With permissions missing, only the request is launched; a granted result comes back
        /// through OnActivityResult with TakePhotoPermissionCode and calls this again.
        /// </summary>
        private async void TakePhoto()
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
        /// Android 13 (Tiramisu) and later need only Camera; below that WriteExternalStorage is
        /// required as well, and the S and older branches check the same pair.
        /// </summary>
        private bool CheckTakePhotoPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
            {
                var cam = Context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                return cam;
            }
            else if ( Build.VERSION.SdkInt >= BuildVersionCodes.S)
            {
                var write = Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                var cam = Context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                return  write && cam;
            }
            else
            {
                var write = Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
                var cam = Context.CheckSelfPermission(Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted;
                return write && cam;
            }            
        }
        /// <summary>
        /// From Android 13 picking needs no permission here; older versions require
        /// WriteExternalStorage.
        /// </summary>
        private bool CheckImportPhotoPermissions()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
                return true;

            return Context.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted;
        }

        /// <summary>
        /// The composer shows when there is a draft to keep or when approve/reject is not offered.
        /// E.g. CanApproveOrReject true with an empty draft shows the start layout, while the same
        /// with one image keeps the composer.
        /// </summary>
        public void UpdateComposer()
        {
            NeedComposer = CanComment || !CanApproveOrReject;
            _initializationLayout.Visibility = NeedComposer ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Hides both layouts; a later UpdateComposer brings one back.
        /// </summary>
        public void HideAll()
        {
            _initializationLayout.Visibility = ViewStates.Gone;
            NeedComposer = false;
        }

        public void CancelComment()
        {
            // Skips the work once the fragment is no longer added to an activity.
            if (!_fragment.IsAdded) return;
            Activity?.HideKeyboard();
            UpdateComposer();
        }

        /// <summary>
        /// Resizes through PNG bytes, disposes the caller's original, keeps a PNG stream for
        /// sending and appends a preview; the caller must not use originalBitmap afterwards.
        /// </summary>
        public async Task AddImage(Bitmap originalBitmap)
        {
            // 5 dp in pixels, e.g. density 2.75 gives 13 because the cast truncates 13.75.
            var padding = (int)(5f * Context.Resources.DisplayMetrics.Density);

            using var bitmap = await (await originalBitmap.ToPngByte()).ResizeToBitmap(600);
            originalBitmap.Dispose();

            var imageStream = new MemoryStream();
            // PNG is lossless, so Android ignores the quality value for this format.
            await bitmap.CompressAsync(Bitmap.CompressFormat.Png, 100, imageStream);
            _newImages.Add(imageStream);

            var imageContainer = Activity.LayoutInflater.Inflate(Resource.Layout.image_preview_layout, _imagesPreview, false);
            imageContainer?.FindViewById<ImageView>(Resource.Id.previewImage)?.SetImageBitmap(bitmap);
            imageContainer?.SetPadding(padding, padding, 0, padding);
            _imagesPreview.AddView(imageContainer);
            // Opens the composer so the new preview shows and the send button is re-checked.
            NeedComposer = true;
        }

        /// <summary>
        /// Disposes every stream whether the upload completes or throws, so this call owns the list
        /// it is given.
        /// </summary>
        private async Task AddCommentAsync(Comment comment, IReadOnlyList<MemoryStream> images)
        {
            try
            {
                await CaseManager.CommentHandler.AddCommentAsync(comment, images);
            }
            finally
            {
                foreach (var image in images)
                    await image.DisposeAsync();
            }
        }

        private void Clear()
        {
            _commentInput.Text = string.Empty;
            _commentInput.ClearFocus();

            _newImages.Clear();
            ClearImageView();
        }

        /// <summary>
        /// Each preview's drawable is unset before the views are removed, so none still holds its
        /// bitmap.
        /// </summary>
        private void ClearImageView()
        {
            for (int i = 0; i < _imagesPreview.ChildCount; i++)
                _imagesPreview.GetChildAt(i)?.FindViewById<ImageView>(Resource.Id.previewImage)?.SetImageDrawable(null);

            _imagesPreview?.RemoveAllViews();
        }

        private void UpdateSendButton()
        {
            _sendButton.Enabled = CanComment;
        }

        private void OnAddComment(object sender, EventArgs ea)
        {
            _commentInput.RequestFocus();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateSendButton();
        }

        /// <summary>
        /// Hides the keyboard and falls back to the start layout if there is nothing to keep.
        /// </summary>
        private void OnBackPressed(object sender, EventArgs e)
        {
            Activity?.HideKeyboard();
            UpdateComposer();
        }

        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
                InitComment();
        }

        /// <summary>
        /// Dialog mapping: positive opens the 3D model, negative takes a picture, neutral imports a
        /// photo.
        /// </summary>
        private void OnCameraClick(object sender, EventArgs ea)
        {
            var message = ResourceContext.GetString(Resource.String.comment_preview_title);
            var positiveButton = ResourceContext.GetString(Resource.String.three_D_model);
            var neutral = ResourceContext.GetString(Resource.String.import_photo);
            var negative = ResourceContext.GetString(Resource.String.take_picture);
            var cancel = ResourceContext.GetString(Resource.String.cancel);

            new AttachmentAlertDialog(message, null, positiveButton, negative, neutral, action =>
            {
                if (action == DialogButtonType.Positive)
                {
                    BottomViewListener.Show3DModel();
                }
                else if (action == DialogButtonType.Negative)
                {
                    TakePhoto();
                }
                else if (action == DialogButtonType.Neutral)
                {
                    ImportFromPhoto();
                }
            }).Show(Activity);
        }

        private void OnSendClick(object sender, EventArgs ea)
        {
            if (!CanComment) return;
            var comment = new Comment(_orderId, _commentInput.Text, UserManager.User.Username, DateTime.UtcNow, CommentState.New);
            // ToList copies the list, not the streams, so Clear can empty _newImages while the
            // upload keeps the same streams open.
            var images = _newImages.ToList();
            // Started without awaiting, so the input resets at once while the upload continues.
            AddCommentAsync(comment, images);
            Activity?.HideKeyboard();
            Clear();
            UpdateComposer();
        }

        /// <summary>
        /// A result with a non-null Image goes to the editor, and an AcquiredImage without one is
        /// ignored. A granted permission resumes the action its id names; a refused one shows a
        /// toast.
        /// </summary>
        public void OnActivityResult(Java.Lang.Object result)
        {
            if (result is AcquiredImage { Image: { } })
            {
                BottomViewListener.ShowEditImage(((AcquiredImage)result).Image);
            }
            else if (result is AcquiredPermission)
            {
                if (((AcquiredPermission)result).Granted)
                {
                    var id = ((AcquiredPermission)result).Id;
                    switch (id)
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
                    Android.Widget.Toast.MakeText(Activity, ResourceContext.GetString(Resource.String.permission_rejected), Android.Widget.ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// Pending streams are disposed before Clear empties the list, since afterwards nothing
        /// would reference them.
        /// </summary>
        public void Destroy()
        {
            _commentInput.TextChanged -= OnTextChanged;
            _commentInput.BackPressed -= OnBackPressed;
            _addCommentButton.Click -= OnAddComment;
            _addImageButton.Click -= OnCameraClick;
            _sendButton.Click -= OnSendClick;
            foreach (var image in _newImages)
                image.Dispose();
            Clear();
        }
    }
}
