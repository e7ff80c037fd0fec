/*
 * Pairs a result with the id of the region that produced it.
 */
namespace LanlaZa.Communicate.MetaDataService.Client
{
    public class RegionalResult<T>
    {
        public readonly int RegionId;
        public readonly T Data;
        public RegionalResult(int regionId, T data)
        {
            RegionId = regionId;
            Data = data;
        }
    }
}
