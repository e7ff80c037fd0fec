/*
 * Plain holder for the showcase user type and the production, staging and testing endpoint sets.
 */
namespace LanlaZa.Mobile.DataStructures.Settings
{
    public class EnvironmentConfigurations : IEnvironmentSettings
    {
        public ShowcaseUserType ShowcaseUserType { get; set; }
        public EndpointConfiguration ProductionConfiguration { get; set; }
        public EndpointConfiguration StagingConfiguration { get; set; }
        public EndpointConfiguration TestingConfiguration { get; set; }
    }
}
