namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// A file's encryption is not valid.
/// </summary>
public class InvalidFileEncryptionException : MetaDataClientException
{
    public InvalidFileEncryptionException(string message)
        : base(message)
    {
    }
}
