/*
 * Immutable pair of a case origin and its region id, as returned by an origin lookup.
 */
namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.RegionResolution
{
    public class OriginAndRegion
    {
        public readonly CaseOrigin CaseOrigin;
        public readonly int RegionId;

        public OriginAndRegion(CaseOrigin caseOrigin, int regionId)
        {
            CaseOrigin = caseOrigin;
            RegionId = regionId;
        }
    }
}
