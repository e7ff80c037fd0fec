namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The role is not valid.
/// </summary>
public class InvalidRoleException : MetaDataClientException
{
    public InvalidRoleException(string message)
        : base(message)
    {
    }
}
