namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The access token was not accepted.
/// </summary>
public class AuthenticationException : MetaDataClientException
{
    public AuthenticationException(string message)
        : base(message)
    {
    }
}
