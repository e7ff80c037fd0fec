namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The case version is not valid.
/// </summary>
public class InvalidCaseVersionException : MetaDataClientException
{
    public InvalidCaseVersionException(string message)
        : base(message)
    {
    }
}
