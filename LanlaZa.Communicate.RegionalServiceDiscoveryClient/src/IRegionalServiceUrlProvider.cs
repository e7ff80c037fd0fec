/*
 * Contract for resolving a region id to its service URL, plus a call marked obsolete that returns
 * the whole region-to-URL map.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient
{
    public interface IRegionalServiceUrlProvider
    {
        Task<string> GetUrl(int regionId, CancellationToken cancellationToken = default);

        [Obsolete("This method should only be used from the user service!")]
        Task<IDictionary<int, string>> GetAllUrls(CancellationToken cancellationToken = default);
    }
}
