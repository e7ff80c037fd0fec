/*
 * Two item kinds: an existing attachment or an add-attachment entry.
 */
namespace CommunicateApp.Droid.UI.Adapters
{
    public enum ViewType
    {
        Attachment,
        AddAttachment
    }
}
