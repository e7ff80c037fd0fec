namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The caller may not access the attachment.
/// </summary>
public class AttachmentAuthorizationException : MetaDataClientException
{
    public AttachmentAuthorizationException(string message)
        : base(message)
    {
    }
}
