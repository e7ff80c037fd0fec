/*
 * Contract exposing a showcase user type and one EndpointConfiguration each for production,
 * staging and testing.
 */
namespace LanlaZa.Mobile.DataStructures.Settings
{
    public interface IEnvironmentSettings
    {
        ShowcaseUserType ShowcaseUserType { get; set; }
        EndpointConfiguration ProductionConfiguration { get; set; }
        EndpointConfiguration StagingConfiguration { get; set; }
        EndpointConfiguration TestingConfiguration { get; set; }
    }
}
