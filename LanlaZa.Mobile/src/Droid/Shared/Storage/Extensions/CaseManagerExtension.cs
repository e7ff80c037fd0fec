/*
 * Holds one static LRU cache and ImageCache that every CaseManager shares. Until SetCustomCache
 * runs, ImageCache builds a new instance on each call over that shared cache.
 */
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared.Storage.Extensions;

public static class CaseManagerExtension
{
    public static void SetCustomCache(this CaseManager caseManager, uint totalCostInKb)
    {
        // Converts kilobytes to the byte count, for example 512 becomes 524288.
        _cache.Setup((int)totalCostInKb * 1024);
        _imageCache = new ImageCache(caseManager.ImageDiskStorage, _cache);
    }
    
    public static ImageCache ImageCache(this CaseManager caseManager)
    {
        return _imageCache ?? new ImageCache(caseManager.ImageDiskStorage, _cache);
    }

    private static ImageCache? _imageCache;
    private static readonly LruCacheHandler _cache = new(20 * 1024);
}
