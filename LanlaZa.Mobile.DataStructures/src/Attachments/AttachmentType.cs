/*
 * Lists the kinds of attachment a case item can be.
 */
namespace LanlaZa.Mobile.DataStructures.Attachments
{
    public enum AttachmentType
    {
        File,
        Comment,
        Jpg
    }
}
