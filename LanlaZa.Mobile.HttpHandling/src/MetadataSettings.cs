using System;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;

namespace LanlaZa.Mobile.HttpHandling
{
    /// <summary>
    /// What the metadata clients need: the discovery and case-origin endpoints the metadata client
    /// is built from, and the company country and treatment group the case calls are made for.
    /// </summary>
    public class MetadataSettings
    {
        public string MetadataDiscoveryApiEndPoint { get; set; }
        public string CaseOriginApiEndPoint { get; set; }
        public ClientSoftwareInformation ClientSoftwareInformation { get; set; }
        public string CompanyCountry { get; set; }
        public Guid TreatmentGroupId { get; set; }
    }
}
