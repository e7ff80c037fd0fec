/*
 * Builds intents for getting an image: a camera capture that writes into a new temporary
 * attachment file, and a gallery pick limited to image types.
 */
using Android.Content;
using Android.Net;
using Android.Provider;
using AndroidX.Core.Content;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;

namespace CommunicateApp.Droid.Helpers
{
    class MediaUtils
    {
        public static Intent CameraIntent(Context context)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // The authority must match this package's declared FileProvider; the camera app gets a
            // content Uri rather than a path, and the read grant lets it open it.
            Uri fileUri = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".provider", ImageHelpers.CreateTempAttachmentFile(context));
            intent.PutExtra(MediaStore.ExtraOutput, fileUri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            return intent;
        }

        public static Intent GalleryIntent()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionPick);
            return intent;
        }
    }
}
