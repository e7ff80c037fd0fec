namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

using System;

/// <summary>
/// Base of every error the metadata client raises for a failed request.
/// </summary>
public class MetaDataClientException : Exception
{
    public MetaDataClientException(string message)
        : base(message)
    {
    }

    public MetaDataClientException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
