/*
 * Collects the redirect URIs and per-environment client settings. Each environment property pairs
 * a client id and secret with an EndpointConfiguration. Production and staging set every service
 * endpoint. Testing sets only the credentials and server choice.
 */
using LanlaZa.Mobile.DataStructures.Settings;

namespace CommunicateApp.Droid;

internal static class ApplicationSettings
{
    public const string DataScheme = "https";
    public const string DataHost = "mobileapps.vendor.example";
    public const string AuthDataPath = "/android/communicate/auth";
    public const string LogoutDataPath = "/android/communicate/logout";

    /// <summary>
    /// Joins scheme, "://", host and path with nothing in between, so each path constant must begin
    /// with a slash. Both URIs share scheme and host and differ only in path.
    /// </summary>
    public static string AuthenticationRedirectUri => $"{DataScheme}://{DataHost}{AuthDataPath}";
    public static string LogoutRedirectUri => $"{DataScheme}://{DataHost}{LogoutDataPath}";

    public const string PRODUCTION_CLIENT_APP_ID = "Communicate.App.Android.Production";      
    public const string PRODUCTION_CLIENT_APP_SECRET = "YOUR_PRODUCTION_CLIENT_SECRET";

    public const string STAGING_CLIENT_APP_ID = "Communicate.App.Android.Staging";
    public const string STAGING_CLIENT_APP_SECRET = "secret";

    /// <summary>
    /// The testing client uses the same id and secret values as staging.
    /// </summary>
    public const string TESTING_CLIENT_APP_ID = "Communicate.App.Android.Staging";
    public const string TESTING_CLIENT_APP_SECRET = "secret";

    public const string UNITE_CLOUD_APP_URL = "https://play.google.com/store/apps/details?id=com.lanlaza.unitecloud";

    /// <summary>
    /// The expression-bodied getter builds a new EndpointConfiguration on each read, so a caller
    /// that changes the returned object does not affect later reads.
    /// </summary>
    public static EndpointConfiguration ProductionConfiguration => new EndpointConfiguration(
        PRODUCTION_CLIENT_APP_ID, PRODUCTION_CLIENT_APP_SECRET)
    {
        CaseApiServerChoice = ServerChoice.Production,
        IdentityApiEndPoint = "https://identity.vendor.example",
        DataServiceEndPoint = "https://data.identity.vendor.example",
        TreatmentGroupsServiceEndpoint = "https://treatmentgroups.identity.vendor.example",
        ConnectionServiceEndPoint = "https://connections.casecloud.example",
        IntegrationApiEndPoint = "https://integrations.casecloud.example",
        CaseOriginApiEndPoint = "https://caseorigin.casecloud.example/api",
        MetadataDiscoveryApiEndPoint = "https://metadatadiscovery.casecloud.example/api",
        ActiveRegionsApiEndPoint = "https://activeregions.casecloud.example/api",
        ConsentsApiEndPoint = "https://consents.vendor.example"
    };


    /// <summary>
    /// Staging mirrors production field by field, with "staging-" prefixed hosts and the Staging
    /// server choice.
    /// </summary>
    public static EndpointConfiguration StagingConfiguration => new EndpointConfiguration(
        STAGING_CLIENT_APP_ID, STAGING_CLIENT_APP_SECRET)
    {
        CaseApiServerChoice = ServerChoice.Staging,
        IdentityApiEndPoint = "https://staging-identity.vendor.example",
        DataServiceEndPoint = "https://staging-data.identity.vendor.example",
        TreatmentGroupsServiceEndpoint = "https://staging-treatmentgroups.identity.vendor.example",
        ConnectionServiceEndPoint = "https://staging-connections.casecloud.example",
        IntegrationApiEndPoint = "https://staging-integrations.casecloud.example",
        CaseOriginApiEndPoint = "https://staging-caseorigin.casecloud.example/api",
        MetadataDiscoveryApiEndPoint = "https://staging-metadatadiscovery.casecloud.example/api",
        ActiveRegionsApiEndPoint = "https://staging-activeregions.casecloud.example/api",
        ConsentsApiEndPoint = "https://staging-consents.vendor.example"
    };

    /// <summary>
    /// Only the credentials and server choice are set here. Every endpoint property keeps whatever
    /// value the EndpointConfiguration constructor gives it.
    /// </summary>
    public static EndpointConfiguration TestingConfiguration => new EndpointConfiguration(
        TESTING_CLIENT_APP_ID, TESTING_CLIENT_APP_SECRET)
    {
        CaseApiServerChoice = ServerChoice.Testing
    };
}
