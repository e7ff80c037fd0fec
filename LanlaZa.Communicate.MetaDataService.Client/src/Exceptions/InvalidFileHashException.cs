namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// A file's hash does not match its content.
/// </summary>
public class InvalidFileHashException : MetaDataClientException
{
    public InvalidFileHashException(string message)
        : base(message)
    {
    }
}
