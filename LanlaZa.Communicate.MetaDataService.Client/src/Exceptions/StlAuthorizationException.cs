namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The caller may not access the STL file.
/// </summary>
public class StlAuthorizationException : MetaDataClientException
{
    public StlAuthorizationException(string message)
        : base(message)
    {
    }
}
