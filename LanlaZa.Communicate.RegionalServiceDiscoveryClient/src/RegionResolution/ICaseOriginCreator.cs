/*
 * Contract for looking up a country code's case origin together with its region.
 */
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution
{
    public interface ICaseOriginCreator
    {
        Task<OriginAndRegion> GetOrigin(string identityToken, string countryCode, CancellationToken cancellationToken = default);
    }
}
