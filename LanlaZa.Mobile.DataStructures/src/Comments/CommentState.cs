/*
 * Delivery state of a comment: new, pending, sent or failed.
 */
namespace LanlaZa.Mobile.DataStructures.Comments
{
    public enum CommentState
    {
        New,
        Pending,
        Sent,
        Error
    }
}
