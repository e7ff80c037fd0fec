namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The case does not exist.
/// </summary>
public class CaseNotFoundException : MetaDataClientException
{
    public CaseNotFoundException(string message)
        : base(message)
    {
    }
}
