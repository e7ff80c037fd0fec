namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// A case update arrived out of order.
/// </summary>
public class UpdateOutOfOrderException : MetaDataClientException
{
    public UpdateOutOfOrderException(string message)
        : base(message)
    {
    }
}
