/*
 * Turns raw image bytes into half-blurred PNG bytes. It follows the same path as the full blur
 * converter, with BlurredTransformation given true: decode or resize, blur, then encode as PNG.
 * The using declarations dispose each intermediate bitmap once its step finishes.
 */
using LanlaZa.Mobile.Droid.Shared.Custom;
using LanlaZa.Mobile.HttpHandling.Images;

namespace LanlaZa.Mobile.Droid.Shared.ImageUtils;

public class HalfBlurImageConverter : IImageConverter
{
    private readonly int _dimensions;

    /// <summary>
    /// Use the half-blurringer option with a 600px preview
    /// </summary>
    public HalfBlurImageConverter(int dimensions = 600)
    {
        _dimensions = dimensions;
    }

    public async Task<byte[]> Convert(byte[] originalImage)
    {
        // int.MaxValue skips ResizeToBitmap and blurs the image at its decoded size.
        if (_dimensions == int.MaxValue)
        {
            using var image = await ImageHelpers.ToImage(originalImage);
            using var blurredImage = new BlurredTransformation(true).Transform(image);
            return await ImageHelpers.ToPngByte(blurredImage);
        }
        else
        {
            using var resized = await ImageHelpers.ResizeToBitmap(originalImage, _dimensions);
            using var blurredImage = new BlurredTransformation(true).Transform(resized);
            return await ImageHelpers.ToPngByte(blurredImage);
        }
    }
}
