/*
 * Reply to an origin lookup, converted to OriginAndRegion; if the JSON has no case origin object,
 * the nested property is null and mapping throws NullReferenceException.
 */
using LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution;

namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping.Dto
{
    internal class CaseOriginResponse
    {
        public CaseOrigin CaseOrigin { get; set; }
        public int RegionId { get; set; }

        public OriginAndRegion MapToDomain()
        {
            return new OriginAndRegion(this.CaseOrigin.MapToDomain(), RegionId);
        }
    }
}
