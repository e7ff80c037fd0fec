namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The request's input failed validation.
/// </summary>
public class ValidationException : MetaDataClientException
{
    public ValidationException(string message)
        : base(message)
    {
    }
}
