/*
 * Contract for resolving a known case origin to its region id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution
{
    public interface ICaseOriginMapper
    {
        Task<int> GetRegion(string identityToken, CaseOrigin caseOrigin, CancellationToken cancellationToken = default);
    }
}
