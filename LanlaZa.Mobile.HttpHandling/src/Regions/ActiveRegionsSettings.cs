using System;
using LanlaZa.Communicate.RegionalServiceDiscoveryClient;

namespace LanlaZa.Mobile.HttpHandling.Regions
{
    /// <summary>
    /// The active regions endpoint, the client information sent with each request, and the
    /// treatment group whose regions are asked for.
    /// </summary>
    public class ActiveRegionsSettings
    {
        public string ActiveRegionsEndpoint { get; set; }
        public ClientSoftwareInformation ClientSoftwareInformation { get; set; }
        public Guid TreatmentGroupId { get; set; }
    }
}
