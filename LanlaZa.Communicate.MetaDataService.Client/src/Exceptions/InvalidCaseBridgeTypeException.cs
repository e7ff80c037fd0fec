namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The case bridge type is not valid.
/// </summary>
public class InvalidCaseBridgeTypeException : MetaDataClientException
{
    public InvalidCaseBridgeTypeException(string message)
        : base(message)
    {
    }
}
