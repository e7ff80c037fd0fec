/*
 * Wire shape of a case origin inside service replies, with settable properties for JSON binding;
 * MapToDomain converts it to the immutable public CaseOrigin.
 */
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping.Dto
{
    internal class CaseOrigin
    {
        public string CountryCode { get; set; }
        public int Version { get; set; }

        public RegionResolution.CaseOrigin MapToDomain()
        {
            return new RegionResolution.CaseOrigin(CountryCode, Version);
        }
    }
}
