/*
 * Records a case's origin as a country code and a version string.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto.Events
{
    public class CaseOrigin
    {
        public string CountryCode { get; set; }
        public string Version { get; set; }
    }
}
