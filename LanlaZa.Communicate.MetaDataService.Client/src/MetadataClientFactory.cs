/*
 * Builds a metadata client on one shared HttpClient, using the same client software information
 * for the discovery-based region URL provider and for the request header utility that feed the
 * regional client factory.
 */
using System.Net.Http;
using LanlaZa.Communicate.MetaDataService.Client.Internal;
using LanlaZa.Communicate.MetaDataService.Client.Internal.ClientInformation;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;

namespace LanlaZa.Communicate.MetaDataService.Client
{
    public static class MetadataClientFactory
    {
        public static IMetadataClient Create(HttpClient httpClient, ClientSoftwareInformation clientSoftwareInformation, string metadataDiscoveryEndpoint, ICaseOriginCreator caseOriginCreator)
        {
            var regionUrlProvider = RegionalServiceUrlProviderFactory.Create(httpClient, clientSoftwareInformation, metadataDiscoveryEndpoint);
            var headerUtility = new HeaderUtility(clientSoftwareInformation);
            // The caller's origin creator is passed through unchanged and decides which region
            // each case creation goes to.
            return new MetadataClient(new RegionalClientFactory(httpClient, regionUrlProvider, headerUtility), caseOriginCreator);
        }
    }
}
