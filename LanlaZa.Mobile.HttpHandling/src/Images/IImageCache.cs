/*
 * Writes image bytes asynchronously, keyed by the attachment they belong to.
 */
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Attachments;

namespace LanlaZa.Mobile.HttpHandling.Images
{
    public interface IImageCache
    {
        Task WriteImageAsync(byte[] image, AttachmentInfo attachment);
    }
}
