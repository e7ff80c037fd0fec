namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// An attachment could not be downloaded.
/// </summary>
public class AttachmentDownloadException : MetaDataClientException
{
    public AttachmentDownloadException(string message)
        : base(message)
    {
    }
}
