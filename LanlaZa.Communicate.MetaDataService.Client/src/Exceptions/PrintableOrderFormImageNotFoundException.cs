namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The printable order form image does not exist.
/// </summary>
public class PrintableOrderFormImageNotFoundException : MetaDataClientException
{
    public PrintableOrderFormImageNotFoundException(string message)
        : base(message)
    {
    }
}
