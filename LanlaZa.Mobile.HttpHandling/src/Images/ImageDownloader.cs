/*
 * Fetches one attachment to a temporary file through the metadata client, loads its bytes,
 * optionally converts them, and stores them in the image cache. The public method runs inside the
 * handler base's Execute with this instance's converter and token. The static Download does the
 * actual work and is shared with ImageQueueDownloader, which supplies a converter and token for
 * each item.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Attachments;

namespace LanlaZa.Mobile.HttpHandling.Images
{
    /// <summary>
    /// Downloads one image attachment, passes it through the converter when there is one, and
    /// writes the result to the image cache.
    /// </summary>
    public sealed class ImageDownloader : HandlerBase<IMetadataClient>, IImageDownloader
    {
        private readonly IImageCache _imageCache;
        private readonly IImageConverter _converter;

        public ImageDownloader(IMetadataClient metadataClient, IImageCache imageCache, IImageConverter converter = null)
            : base(metadataClient)
        {
            _imageCache = imageCache;
            _converter = converter;
        }

        public async Task DownloadImage(string regionId, AttachmentInfo attachment, Action<float> progressClosure)
        {
            await Execute(() => Download(DataClient, _imageCache, _converter, regionId, attachment, progressClosure, CancellationTokenSource.Token));
        }

        internal static async Task Download(IMetadataClient client, IImageCache imageCache, IImageConverter converter, string regionId,
            AttachmentInfo attachment, Action<float> progress, CancellationToken cancellationToken)
        {
            // GetFile returns a temporary file path; the file is deleted as soon as its bytes are
            // in memory, before conversion, so a later failure leaves no file behind.
            var tempFile = await client.GetFile(regionId, attachment.CaseId, attachment.AttachmentId, progress, cancellationToken);
            var image = await File.ReadAllBytesAsync(tempFile);
            File.Delete(tempFile);
            if (converter != null)
            {
                image = await converter.Convert(image);
            }

            await imageCache.WriteImageAsync(image, attachment);
        }
    }
}
