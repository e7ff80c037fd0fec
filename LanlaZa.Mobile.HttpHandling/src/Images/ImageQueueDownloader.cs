/*
 * Keeps a locked queue of pending downloads and at most one background loop draining it.
 * AddToQueue enqueues under the lock and starts the loop only if none is running. The loop
 * dequeues under the same lock and clears the running flag there when the queue is empty. An item
 * added at that moment is therefore either taken by the old loop or starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.HttpHandling.Exceptions;

namespace LanlaZa.Mobile.HttpHandling.Images
{
    /// <summary>
    /// Downloads queued images one at a time, in the order they were added. An image that fails
    /// is skipped. Cancel drops the queue and stops the current download; images added afterwards
    /// are downloaded again.
    /// </summary>
    public sealed class ImageQueueDownloader : HandlerBase<IMetadataClient>, IImageQueueDownloader
    {
        private readonly IImageCache _imageCache;
        /// <summary>
        /// Also serves as the lock object guarding both the queue and _running; each item keeps the
        /// token that was current when it was added.
        /// </summary>
        private readonly Queue<(string RegionId, AttachmentInfo Attachment, IImageConverter Converter, Action<AttachmentInfo> OnImageDownloaded, CancellationToken Token)> _queue
            = new Queue<(string, AttachmentInfo, IImageConverter, Action<AttachmentInfo>, CancellationToken)>();
        private bool _running;

        public ImageQueueDownloader(IMetadataClient metadataClient, IImageCache imageCache)
            : base(metadataClient)
        {
            _imageCache = imageCache;
        }

        public void AddToQueue(string regionId, AttachmentInfo attachment, IImageConverter converter, Action<AttachmentInfo> onImageDownloaded = null)
        {
            lock (_queue)
            {
                RenewCancellationIfCancelled();
                _queue.Enqueue((regionId, attachment, converter, onImageDownloaded, CancellationTokenSource.Token));
                if (_running)
                {
                    return;
                }

                _running = true;
            }

            // Started outside the lock and not awaited; only the caller that flipped _running to
            // true reaches this line.
            _ = Execute(DownloadQueued);
        }

        public override void Cancel()
        {
            lock (_queue)
            {
                // Clearing and cancelling under one lock keeps the loop from dequeuing an item
                // between the two steps.
                _queue.Clear();
                base.Cancel();
            }
        }

        private async Task DownloadQueued()
        {
            while (true)
            {
                (string RegionId, AttachmentInfo Attachment, IImageConverter Converter, Action<AttachmentInfo> OnImageDownloaded, CancellationToken Token) item;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        _running = false;
                        return;
                    }

                    item = _queue.Dequeue();
                }

                try
                {
                    await ImageDownloader.Download(DataClient, _imageCache, item.Converter, item.RegionId, item.Attachment, null, item.Token);
                    item.OnImageDownloaded?.Invoke(item.Attachment);
                }
                catch (Exception e)
                {
                    // Any failure, including one thrown by the callback, is logged unless it is a
                    // cancellation, and the loop moves on to the next item.
                    if (!e.IsCancelationType())
                    {
                        Console.WriteLine(e);
                    }
                }
            }
        }
    }
}
