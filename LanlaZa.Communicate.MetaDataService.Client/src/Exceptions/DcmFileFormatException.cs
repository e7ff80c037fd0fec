namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// A DCM file is not in a valid format.
/// </summary>
public class DcmFileFormatException : MetaDataClientException
{
    public DcmFileFormatException(string message)
        : base(message)
    {
    }
}
