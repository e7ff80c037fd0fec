namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The scan file type is not valid.
/// </summary>
public class InvalidScanFileTypeException : MetaDataClientException
{
    public InvalidScanFileTypeException(string message)
        : base(message)
    {
    }
}
