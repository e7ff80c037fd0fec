/*
 * Builds a regional client for a region id by giving a new cases client the shared HttpClient, the
 * header utility and a callback that resolves the region's service URL. The URL is not looked up
 * when the client is created. Instead, each call of the callback asks the URL provider again,
 * passing that call's cancellation token.
 */
namespace LanlaZa.Communicate.MetaDataService.Client.Internal;

using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using LanlaZa.Communicate.MetaDataService.Client.Internal.ClientInformation;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;

internal class RegionalClientFactory : IRegionalClientFactory
{
    private readonly HttpClient _httpClient;
    private readonly IRegionalServiceUrlProvider _regionalServiceUrlProvider;
    private readonly IHeaderUtility _clientSoftwareHeaderUtility;

    public RegionalClientFactory(
        HttpClient httpClient,
        IRegionalServiceUrlProvider regionalServiceUrlProvider,
        IHeaderUtility clientSoftwareHeaderUtility)
    {
        _httpClient = httpClient;
        _regionalServiceUrlProvider = regionalServiceUrlProvider;
        _clientSoftwareHeaderUtility = clientSoftwareHeaderUtility;
    }

    /// <summary>
    /// Each call builds a new client and caches nothing; the lambda captures regionId.
    /// </summary>
    public RegionalClient Create(int regionId)
        => CreateWithCasesUrlProvider(
            async cancellationToken => (await _regionalServiceUrlProvider.GetUrl(regionId, cancellationToken)));

    /// <summary>
    /// Every client built here shares the same HttpClient and header utility instances.
    /// </summary>
    private RegionalClient CreateWithCasesUrlProvider(
        Func<CancellationToken, Task<string>> serviceUrlProvider)
        => new RegionalClient(
            new RegionalCasesClient(_httpClient, _clientSoftwareHeaderUtility, serviceUrlProvider));
}
