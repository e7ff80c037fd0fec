/*
 * Adds three custom headers to each outgoing request, carrying the client software's short name,
 * version and install id. ApiRequestHelper calls it on every request before sending, with the
 * values passed unchanged from the ClientSoftwareInformation given at construction.
 */
using System.Net.Http;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation
{
    internal class HeaderUtility : IHeaderUtility
    {
        private readonly ClientSoftwareInformation _clientSoftwareInformation;

        public HeaderUtility(ClientSoftwareInformation clientSoftwareInformation)
        {
            _clientSoftwareInformation = clientSoftwareInformation;
        }

        public void AddHeaders(HttpRequestMessage requestMessage)
        {
            requestMessage.Headers.Add("3SComSoftware", _clientSoftwareInformation.ShortName);
            requestMessage.Headers.Add("3SComSoftwareVersion", _clientSoftwareInformation.Version);
            requestMessage.Headers.Add("3SComSoftwareInstallId", _clientSoftwareInformation.InstallId);
        }
    }
}
