using System;
using LanlaZa.Mobile.DataStructures.Attachments;

namespace LanlaZa.Mobile.HttpHandling.Images
{
    /// <summary>
    /// Queues images so downloads run in turn.
    /// </summary>
    public interface IImageQueueDownloader
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        /// <summary>
        /// onImageDownloaded is optional and receives the finished attachment.
        /// </summary>
        void AddToQueue(string regionId, AttachmentInfo attachment, IImageConverter converter, Action<AttachmentInfo> onImageDownloaded = null);
        void Cancel();
    }
}
