namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The type id's type class is not valid.
/// </summary>
public class InvalidTypeIdTypeClassException : MetaDataClientException
{
    public InvalidTypeIdTypeClassException(string message)
        : base(message)
    {
    }
}
