/*
 * Assembles an active regions client by chaining a header utility into a request helper and the
 * helper into the client, the same wiring as the client's public constructor. Each call builds a
 * fresh chain that shares only the given HttpClient.
 */
using System.Net.Http;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal;
using LanlaZa.Communicate.ActiveRegions.Client;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.ClientInformation;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient
{
    public static class ActiveRegionsClientFactory
    {
        public static IActiveRegionsClient Create(HttpClient httpClient, ClientSoftwareInformation clientSoftwareInformation, string activeRegionsServiceEndpoint)
        {
            HeaderUtility clientSoftwareInformationHelper = new HeaderUtility(clientSoftwareInformation);
            ApiRequestHelper apiRequestHelper = new ApiRequestHelper(httpClient, clientSoftwareInformationHelper);
            return new ActiveRegionsClient(apiRequestHelper, activeRegionsServiceEndpoint);
        }
    }
}
