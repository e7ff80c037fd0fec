/*
 * Stamps an outgoing HTTP request with three custom headers taken from the client software
 * information given at construction: short name, version and install id.
 */
namespace LanlaZa.Communicate.MetaDataService.Client.Internal.ClientInformation;

using System.Net.Http;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;

internal class HeaderUtility : IHeaderUtility
{
    private readonly ClientSoftwareInformation _clientSoftwareInformation;

    public HeaderUtility(ClientSoftwareInformation clientSoftwareInformation)
    {
        _clientSoftwareInformation = clientSoftwareInformation;
    }

    public void AddHeaders(HttpRequestMessage requestMessage)
    {
        // Add appends rather than replaces, so calling AddHeaders twice on one message gives each
        // header two values.
        requestMessage.Headers.Add("3SComSoftware", _clientSoftwareInformation.ShortName);
        requestMessage.Headers.Add("3SComSoftwareVersion", _clientSoftwareInformation.Version);
        requestMessage.Headers.Add("3SComSoftwareInstallId", _clientSoftwareInformation.InstallId);
    }
}
