namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The case command type is not known.
/// </summary>
public class InvalidCaseCommandTypeException : MetaDataClientException
{
    public InvalidCaseCommandTypeException(string message)
        : base(message)
    {
    }
}
