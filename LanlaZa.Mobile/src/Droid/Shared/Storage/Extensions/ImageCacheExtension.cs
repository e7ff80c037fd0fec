/*
 * Gives the image-loading calls Bitmap return types for Android code. Each method passes the
 * attachment to the imageCache member of the same name and returns its Bitmap, or null.
 */
using Android.Graphics;
using LanlaZa.Mobile.DataStructures.Attachments;

namespace LanlaZa.Mobile.Droid.Shared.Storage.Extensions;

public static class ImageCacheExtension
{
    public static async Task<Bitmap?> CaseListImageAsync(this ImageCache imageCache, AttachmentInfo attachmentInfo)
    {
        return await imageCache.CaseListImageAsync(attachmentInfo);
    }
    
    public static async Task<Bitmap?> ImageAsync(this ImageCache imageCache, AttachmentInfo attachmentInfo)
    {
        return await imageCache.ImageAsync(attachmentInfo);
    }

    public static async Task<Bitmap?> BlurredImageAsync(this ImageCache imageCache, AttachmentInfo attachmentInfo)
    {
        return await imageCache.BlurredImageAsync(attachmentInfo);
    }

    /// <summary>
    /// Unlike the other three methods, this one returns without awaiting, so the caller gets the
    /// bitmap or null directly.
    /// </summary>
    public static Bitmap? BlurredImage(this ImageCache imageCache, AttachmentInfo attachmentInfo)
    {
        return imageCache.BlurredImage(attachmentInfo);
    }
}
