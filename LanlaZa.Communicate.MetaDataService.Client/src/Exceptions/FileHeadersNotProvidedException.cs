namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The file headers were not sent.
/// </summary>
public class FileHeadersNotProvidedException : MetaDataClientException
{
    public FileHeadersNotProvidedException(string message)
        : base(message)
    {
    }
}
