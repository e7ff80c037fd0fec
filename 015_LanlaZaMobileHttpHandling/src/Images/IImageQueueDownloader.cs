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
        /// The notification is optional and receives the finished attachment.
        /// </summary>
        void AddToQueue(string regionId, AttachmentInfo attachment, IImageConverter converter, Action<AttachmentInfo> notification = null);
        void Cancel();
    }
}
