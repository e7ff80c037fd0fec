/*
 * Declares a cancellable, disposable download of one attachment's image within a region, which
 * reports progress as a float through a callback.
 */
using System;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Attachments;

namespace LanlaZa.Mobile.HttpHandling.Images
{
    public interface IImageDownloader : IDisposable
    {
        bool InProgress { get; }
        bool IsCancelled { get; }
        Task DownloadImage(string regionId, AttachmentInfo attachment, Action<float> progressClosure);
        void Cancel();
    }
}
