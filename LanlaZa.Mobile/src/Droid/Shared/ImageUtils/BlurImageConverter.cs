/*
 * Turns raw image bytes into fully blurred PNG bytes. The input is decoded, or first resized to
 * the configured dimension, then run through BlurredTransformation with false and re-encoded as
 * PNG.
 */
using LanlaZa.Mobile.Droid.Shared.Custom;
using LanlaZa.Mobile.HttpHandling.Images;

namespace LanlaZa.Mobile.Droid.Shared.ImageUtils;

public class BlurImageConverter : IImageConverter
{
    private readonly int _dimensions;
    
    public BlurImageConverter(int dimensions = 600)
    {
        _dimensions = dimensions;
    }
    public async Task<byte[]> Convert(byte[] originalImage)
    {
        // int.MaxValue skips resizing, so the image is blurred at its decoded size.
        if (_dimensions == int.MaxValue)
        {
            using var image = await ImageHelpers.ToImage(originalImage);
            using var blurredImage = new BlurredTransformation(false).Transform(image);
            return await ImageHelpers.ToPngByte(blurredImage);
        }
        else
        {
            using var resized = await ImageHelpers.ResizeToBitmap(originalImage, _dimensions);
            using var blurredImage = new BlurredTransformation(false).Transform(resized);
            return await ImageHelpers.ToPngByte(blurredImage);
        }
    }
}
