namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The dongle of the sending system is blocked.
/// </summary>
public class DongleIsBlockedException : MetaDataClientException
{
    public DongleIsBlockedException(string message)
        : base(message)
    {
    }
}
