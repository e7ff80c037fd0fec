namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The case is not valid.
/// </summary>
public class InvalidCaseException : MetaDataClientException
{
    public InvalidCaseException(string message)
        : base(message)
    {
    }
}
