namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The calling client was not accepted.
/// </summary>
public class ClientAuthorizationException : MetaDataClientException
{
    public ClientAuthorizationException(string message)
        : base(message)
    {
    }
}
