namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The service reported an error this client has no type for.
/// </summary>
public class UnknownErrorException : MetaDataClientException
{
    public UnknownErrorException(string message)
        : base(message)
    {
    }
}
