/*
 * Holds one data service entry deserialized from the dataservices JSON, with every field kept as
 * text.
 */
namespace LanlaZa.Mobile.HttpHandling.Users.Dto
{
    public class DataService
    {
        public string Uri { get; set; }
        public string RegionId { get; set; }
        public string IdentityRegionId { get; set; }
        public string ServiceType { get; set; }
    }
}
