namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The attachment does not exist.
/// </summary>
public class AttachmentNotFoundException : MetaDataClientException
{
    public AttachmentNotFoundException(string message)
        : base(message)
    {
    }
}
