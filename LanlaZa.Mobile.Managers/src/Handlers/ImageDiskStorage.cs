/*
 * Maps an attachment to three repository keys (full image, blurred and case-list) and reads,
 * writes and checks each one through the injected ImageRepository. The full-image key includes the
 * case id. The other two depend on the hash alone, so every case holding that hash shares them.
 * The async methods only move the synchronous calls onto the thread pool.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.HttpHandling.Images;
using LanlaZa.Mobile.Managers.Repositories;
namespace LanlaZa.Mobile.Managers.Handlers
{
    public class ImageDiskStorage : IImageCache
    {
        private readonly ImageRepository _repository;

        public ImageDiskStorage(ImageRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// The blocking repository read runs on the thread pool, and the bytes come back as a
        /// stream positioned at the start.
        /// </summary>
        public async Task<Stream> ImageStreamFromDiskAsync(AttachmentInfo attachment)
        {
            var data = await Task.Run(() => ImageFromDisk(attachment)).ConfigureAwait(false);
            var img = new MemoryStream(data);
            img.SetLength(data.Length);
            img.Position = 0;
            return img;
        }

        public byte[] ImageFromDisk(AttachmentInfo attachment)
        {
            var key = KeyForImage(attachment);
            return Get(key);
        }

        public byte[] BlurredImageFromDisk(AttachmentInfo attachment)
        {
            var key = KeyForBlurredImage(attachment);
            return Get(key);
        }

        public byte[] CaseListImageFromDisk(AttachmentInfo attachment)
        {
            var key = KeyForCaseListImage(attachment);
            return Get(key);
        }

        public bool ImageExistsOnDisk(AttachmentInfo attachment)
        {
            var key = KeyForImage(attachment);
            return _repository.ImageExists(key);
        }

        public bool BlurredImageExistsOnDisk(AttachmentInfo attachment)
        {
            var key = KeyForBlurredImage(attachment);
            return _repository.ImageExists(key);
        }

        public bool CaseListImageExistsOnDisk(AttachmentInfo attachment)
        {
            var key = KeyForCaseListImage(attachment);
            return _repository.ImageExists(key);
        }

        public void WriteImageToDisk(AttachmentInfo attachment, byte[] data)
        {
            var key = KeyForImage(attachment);
            Save(key, data);
        }

        /// <summary>
        /// The image cache the downloaders write to: the full image, off the calling thread.
        /// </summary>
        public Task WriteImageAsync(byte[] image, AttachmentInfo attachment)
        {
            // Faults from the write appear on the returned task.
            return Task.Run(() => WriteImageToDisk(attachment, image));
        }

        public void WriteBlurredImageToDisk(AttachmentInfo attachment, byte[] data)
        {
            var key = KeyForBlurredImage(attachment);
            Save(key, data);
        }

        public void WriteCaseListImageToDisk(AttachmentInfo attachment, byte[] data)
        {
            var key = KeyForCaseListImage(attachment);
            Save(key, data);
        }

        /// <summary>
        /// Delegates to the repository's Clear instead of deleting entries one attachment at a
        /// time.
        /// </summary>
        public void DeleteFromDisk()
        {
            _repository.Clear();
        }

        public string KeyForCaseListImage(AttachmentInfo attachment)
        {
            return attachment.Hash.ToLower() + "_case_overview";
        }

        public string KeyForBlurredImage(AttachmentInfo attachment)
        {
            return attachment.Hash.ToLower() + "_blurred";
        }

        /// <summary>
        /// Example: CaseId "42" and Hash "AB12" give "42_ab12", with "ab12_blurred" and
        /// "ab12_case_overview" for the variants. Hash must be non-null, and lowercasing makes the
        /// keys independent of the hash's case.
        /// </summary>
        public string KeyForImage(AttachmentInfo attachment)
        {
            return attachment.CaseId + "_" + attachment.Hash.ToLower();
        }

        private void Save(string key, byte[] data)
        {
            _repository.AddImage(key, data);
        }

        private byte[] Get(string key)
        {
            return _repository.GetImage(key);
        }
    }
}
