namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// An image could not be read.
/// </summary>
public class InvalidImageException : MetaDataClientException
{
    public InvalidImageException(string message)
        : base(message)
    {
    }
}
