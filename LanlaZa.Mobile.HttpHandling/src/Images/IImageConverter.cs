/*
 * Turns an image's bytes into new bytes asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace LanlaZa.Mobile.HttpHandling.Images
{
    public interface IImageConverter
    {
        Task<byte[]> Convert(byte[] originalImage);
    }
}
