namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// An attachment could not be uploaded.
/// </summary>
public class AttachmentUploadException : MetaDataClientException
{
    public AttachmentUploadException(string message)
        : base(message)
    {
    }
}
