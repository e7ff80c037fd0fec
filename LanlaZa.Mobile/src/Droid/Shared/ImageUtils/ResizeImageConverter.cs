/*
 * Decodes image bytes through ImageHelpers.ResizeToBitmap at a power-of-two sample size chosen
 * against a bound, 600 by default, then re-encodes the bitmap as PNG and disposes it.
 */
using Android.Graphics;
using System;
using System.Threading.Tasks;
using LanlaZa.Mobile.HttpHandling.Images;

namespace LanlaZa.Mobile.Droid.Shared.ImageUtils;

public class ResizeImageConverter : IImageConverter
{
    private readonly int _dimensions;

    public ResizeImageConverter(int dimensions = 600)
    {
        _dimensions = dimensions;
    }

    public async Task<byte[]?> Convert(byte[] originalImage)
    {
        using Bitmap? image = await ImageHelpers.ResizeToBitmap(originalImage, _dimensions);

        return await image.ToPngByte();
    }
}
