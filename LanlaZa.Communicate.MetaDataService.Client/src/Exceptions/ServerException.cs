namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

using System;

/// <summary>
/// The service failed with an internal server error (500).
/// </summary>
public class ServerException : MetaDataClientException
{
    public ServerException(Exception innerException)
        : base(innerException.Message, innerException)
    {
    }
}
