namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The actor has no role on the case.
/// </summary>
public class NoRoleForActorException : MetaDataClientException
{
    public NoRoleForActorException(string message)
        : base(message)
    {
    }
}
