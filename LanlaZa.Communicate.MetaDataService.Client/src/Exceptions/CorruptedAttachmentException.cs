namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// An attachment is corrupted.
/// </summary>
public class CorruptedAttachmentException : MetaDataClientException
{
    public CorruptedAttachmentException(string message)
        : base(message)
    {
    }
}
