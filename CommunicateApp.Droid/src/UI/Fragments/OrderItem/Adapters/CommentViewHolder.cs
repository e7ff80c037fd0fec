/*
 * Binds one comment to a row: author, creation date, text, and a strip of images for its
 * attachments. Setting Comment fills the texts and starts UpdateAttachments, which empties the
 * strip and then, attachment by attachment, awaits the image cache and adds each bitmap it
 * returns. The comment is captured before the loop so images for a comment the row no longer shows
 * are skipped.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using LanlaZa.Mobile.Apps.Shared;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.Droid.Shared.Storage.Extensions;
using LanlaZa.Mobile.Managers;
using Microsoft.Maui.ApplicationModel;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    /// <summary>
    /// A comment row: author, time, text and the images attached, kept in the row view's Tag.
    /// </summary>
    public class CommentViewHolder : Java.Lang.Object
    {
        private readonly TextView _author;
        private readonly TextView _date;
        private readonly TextView _text;
        private readonly LinearLayout _attachments;
        private Comment _comment;

        public CommentViewHolder(View view)
        {
            _author = view.FindViewById<TextView>(Resource.Id.comment_author);
            _date = view.FindViewById<TextView>(Resource.Id.comment_date);
            _text = view.FindViewById<TextView>(Resource.Id.comment_text);
            _attachments = view.FindViewById<LinearLayout>(Resource.Id.comment_attachments);
        }

        /// <summary>
        /// Set only; each set also reloads the attachment strip.
        /// </summary>
        public Comment Comment
        {
            set
            {
                _comment = value;
                _author.Text = value.Author;
                _date.Text = DateTimeHelper.GetCreationDate(value.TimeStamp);
                _text.Text = value.Text;
                UpdateAttachments();
            }
        }

        /// <summary>
        /// False when there is no comment or it has no attachments.
        /// </summary>
        public bool ContainsAttachment(string attachmentId) =>
            _comment?.Attachments?.Any(a => a.AttachmentId == attachmentId) ?? false;

        /// <summary>
        /// Shows the attachments' images that are on disk; the others appear once downloaded.
        /// </summary>
        public async void UpdateAttachments()
        {
            // Cleared first, since a reused row still holds the previous comment's images.
            _attachments.RemoveAllViews();
            if (_comment?.Attachments == null)
                return;

            // Kept so the check after each await can tell whether the row has been rebound to
            // another comment.
            var comment = _comment;
            foreach (var attachment in comment.Attachments)
            {
                // Attachments are awaited one after another, so images are added in the order of
                // the list.
                var bitmap = await CaseManager.Instance.ImageCache().ImageAsync(attachment);
                // A null bitmap adds nothing for that attachment; the loop goes on with the next
                // one.
                if (bitmap == null || comment != _comment)
                    continue;

                // New image views are added on the main thread, since views must be changed there.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var image = new ImageView(_attachments.Context);
                    image.SetImageBitmap(bitmap);
                    _attachments.AddView(image);
                });
            }
        }
    }
}
