namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The caller may not access the DCM file.
/// </summary>
public class DcmAuthorizationException : MetaDataClientException
{
    public DcmAuthorizationException(string message)
        : base(message)
    {
    }
}
