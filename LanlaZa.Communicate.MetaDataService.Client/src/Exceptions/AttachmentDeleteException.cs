namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// An attachment could not be deleted.
/// </summary>
public class AttachmentDeleteException : MetaDataClientException
{
    public AttachmentDeleteException(string message)
        : base(message)
    {
    }
}
