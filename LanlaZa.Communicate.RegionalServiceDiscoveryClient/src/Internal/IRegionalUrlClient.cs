/*
 * Contract for fetching the full map from region id to regional service URL in one call.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal
{
    internal interface IRegionalUrlClient
    {
        Task<IDictionary<int, string>> GetRegionalServiceUrls(CancellationToken cancellationToken);
    }
}
