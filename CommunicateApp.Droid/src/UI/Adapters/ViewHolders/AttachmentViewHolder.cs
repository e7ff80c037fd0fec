/*
 * Shows an attachment image in a recycled row: a placeholder appears at once, then the image is
 * fetched from the case image cache, scaled, and set on the main thread.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using LanlaZa.Mobile.Droid.Shared.Storage.Extensions;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.Managers;

namespace CommunicateApp.Droid.UI.Adapters.ViewHolders
{
    public class AttachmentViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Maximum dimension passed to ScaleImage for displayed images.
        /// </summary>
        private const int IMAGE_DISPLAY_MAX_DIM = 640;

        public ImageView AttachmentImage { get; set; }

        private AttachmentInfo _boundAttachment;

        public AttachmentViewHolder(View itemView) : base(itemView)
        {
            AttachmentImage = itemView.FindViewById<ImageView>(Resource.Id.iv_info_image);
        }

        public void SetImageAttachmentAsync(AttachmentInfo attachmentInfo)
        {
            AttachmentImage.SetImageResource(Resource.Drawable.image_placeholder);
            // Remembers the latest binding, so a slow load for an earlier attachment can be
            // dropped after the holder is recycled and rebound.
            _boundAttachment = attachmentInfo;
            Microsoft.Maui.ApplicationModel.MainThread.InvokeOnMainThreadAsync(async () =>
             {
                 var image = await CaseManager.Instance.ImageCache().ImageAsync(attachmentInfo);
                 if (!ReferenceEquals(_boundAttachment, attachmentInfo))
                     return;
                 var bitmap = ImageHelpers.ScaleImage(image, IMAGE_DISPLAY_MAX_DIM);
                 AttachmentImage.SetImageBitmap(bitmap);
                 AttachmentImage.Tag = attachmentInfo.AttachmentId;
             });

        }
    }
}
