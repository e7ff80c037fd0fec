namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The caller may not access the case.
/// </summary>
public class CaseAuthorizationException : MetaDataClientException
{
    public CaseAuthorizationException(string message)
        : base(message)
    {
    }
}
