/*
 * Resolves each of three image variants, normal, case-list and blurred, through one Load helper.
 * Load takes a memory-cache key and a disk reader, both from the disk storage. Only successfully
 * decoded bitmaps enter the memory cache; writes and existence checks go straight to disk.
 */
using Android.Graphics;
using LanlaZa.Mobile.DataStructures.Attachments;
using LanlaZa.Mobile.HttpHandling.Images;
using LanlaZa.Mobile.Managers.Handlers;

namespace LanlaZa.Mobile.Droid.Shared.Storage;

/// <summary>
/// A case's images as bitmaps: from memory when decoded before, else read from disk and decoded.
/// A missing image gives null.
/// </summary>
public class ImageCache : IImageCache
{
    private readonly ImageDiskStorage _diskStorage;
    private readonly LruCacheHandler _memoryCache;

    public ImageCache(ImageDiskStorage diskStorage, LruCacheHandler memoryCache)
    {
        _diskStorage = diskStorage;
        _memoryCache = memoryCache;
    }

    /// <summary>
    /// Runs the lookup on the thread pool so disk reads and decoding stay off the caller's thread.
    /// </summary>
    public Task<Bitmap?> CaseListImageAsync(AttachmentInfo attachmentInfo) =>
        Task.Run(() => Load(_diskStorage.KeyForCaseListImage(attachmentInfo),
            () => _diskStorage.CaseListImageExistsOnDisk(attachmentInfo) ? _diskStorage.CaseListImageFromDisk(attachmentInfo) : null));

    public Task<Bitmap?> ImageAsync(AttachmentInfo attachmentInfo) =>
        Task.Run(() => Load(_diskStorage.KeyForImage(attachmentInfo),
            () => _diskStorage.ImageExistsOnDisk(attachmentInfo) ? _diskStorage.ImageFromDisk(attachmentInfo) : null));

    public Task<Bitmap?> BlurredImageAsync(AttachmentInfo attachmentInfo) => Task.Run(() => BlurredImage(attachmentInfo));

    public Bitmap? BlurredImage(AttachmentInfo attachmentInfo) =>
        Load(_diskStorage.KeyForBlurredImage(attachmentInfo),
            () => _diskStorage.BlurredImageExistsOnDisk(attachmentInfo) ? _diskStorage.BlurredImageFromDisk(attachmentInfo) : null);

    /// <summary>
    /// Checks the disk only, not the memory cache.
    /// </summary>
    public bool ImageExists(AttachmentInfo attachmentInfo) => _diskStorage.ImageExistsOnDisk(attachmentInfo);

    public Task WriteImageAsync(byte[] image, AttachmentInfo attachment) => _diskStorage.WriteImageAsync(image, attachment);

    private Bitmap? Load(string key, Func<byte[]?> read)
    {
        var bitmap = _memoryCache.Get(key);
        if (bitmap != null)
            return bitmap;

        var data = read();
        // Null or empty bytes end the lookup with null and nothing is cached, so a later call
        // reads the disk again.
        if (data == null || data.Length == 0)
            return null;

        bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
        // A failed decode also returns null without caching.
        if (bitmap != null)
            _memoryCache.Put(key, bitmap);
        return bitmap;
    }
}
