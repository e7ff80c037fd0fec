namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The company does not exist.
/// </summary>
public class CompanyNotFoundException : MetaDataClientException
{
    public CompanyNotFoundException(string message)
        : base(message)
    {
    }
}
