namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

using System;

/// <summary>
/// A gateway in front of the service failed or timed out (502, 504).
/// </summary>
public class GatewayException : MetaDataClientException
{
    public GatewayException(Exception innerException)
        : base(innerException.Message, innerException)
    {
    }
}
