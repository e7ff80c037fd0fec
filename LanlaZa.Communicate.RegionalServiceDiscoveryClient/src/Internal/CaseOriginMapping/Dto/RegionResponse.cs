/*
 * Reply to a region lookup; mapping just returns the region id.
 */
namespace LanlaZa.Communicate.RegionalServiceDiscoveryClient.Internal.CaseOriginMapping.Dto
{
    internal class RegionResponse
    {
        public int RegionId { get; set; }

        public int MapToDomain()
        {
            return RegionId;
        }
    }
}
