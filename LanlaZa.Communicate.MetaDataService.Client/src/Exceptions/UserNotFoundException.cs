namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The user does not exist.
/// </summary>
public class UserNotFoundException : MetaDataClientException
{
    public UserNotFoundException(string message)
        : base(message)
    {
    }
}
