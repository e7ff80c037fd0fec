/*
 * Client exception whose message reports the given state text as unsupported.
 */
namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

public class UnsupportedStateException : MetaDataClientException
{
    public UnsupportedStateException(string state)
        : base($"Unsupported state: {state}")
    {
    }
}
