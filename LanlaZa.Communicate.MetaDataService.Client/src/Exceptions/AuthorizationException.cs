namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The caller may not perform the action.
/// </summary>
public class AuthorizationException : MetaDataClientException
{
    public AuthorizationException(string message)
        : base(message)
    {
    }
}
