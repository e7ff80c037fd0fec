/*
 * Value type carrying the client credentials and the base address of each remote service, with the
 * two-argument constructor filling in production defaults. Because it is a struct, copies are
 * independent: changing a property on a copy, such as one read from IEnvironmentSettings, leaves
 * the stored value unchanged.
 */
namespace LanlaZa.Mobile.DataStructures.Settings
{
    using User;

    public struct EndpointConfiguration
    {
        /// <summary>
        /// Chaining to this() zero-initializes the struct so that every auto-property can be
        /// assigned inside the constructor; the default parameterless value skips this constructor
        /// and leaves every address null.
        /// </summary>
        public EndpointConfiguration(string clientApplicationId, string clientApplicationSecret) : this()
        {
            ClientApplicationId = clientApplicationId;
            ClientApplicationSecret = clientApplicationSecret;
            // The case API defaults to production; only the credentials come from the arguments.
            CaseApiServerChoice = ServerChoice.Production;
            UserApiEndPoint = "https://users.communicate.example";
            DataServiceEndPoint = "https://data.identity.vendor.example";
            TreatmentGroupsServiceEndpoint = "https://treatmentgroups.identity.vendor.example";
            ConnectionServiceEndPoint = "https://connections.communicate.example";
            IdentityApiEndPoint = "https://identity.vendor.example";
            IntegrationApiEndPoint = "https://integrations.communicate.example";
            CaseOriginApiEndPoint = "https://caseorigin.communicate.example/api";
            MetadataDiscoveryApiEndPoint = "https://metadatadiscovery.communicate.example/api";
            ActiveRegionsApiEndPoint = "https://activeregions.communicate.example/api";
            UserProfileUrl = "https://profile.identity.vendor.example/user";
            ResetPasswordWebUrl = "https://identity.vendor.example/account/forgotpassword";
            ConsentsApiEndPoint = "https://consents.vendor.example";
        }

        public string ClientApplicationId { get; set; }
        public string ClientApplicationSecret { get; set; }
        public ServerChoice CaseApiServerChoice { get; set; }
        public string UserApiEndPoint { get; set; }
        public string DataServiceEndPoint { get; set; }
        /// <summary>
        /// Spelled Endpoint here but EndPoint in UserSettings; UserSettings.Update maps one to the
        /// other.
        /// </summary>
        public string TreatmentGroupsServiceEndpoint { get; set; }
        public string ConnectionServiceEndPoint { get; set; }
        public string IdentityApiEndPoint { get; set; }
        public string IntegrationApiEndPoint { get; set; }
        public string CaseOriginApiEndPoint { get; set; }
        public string MetadataDiscoveryApiEndPoint { get; set; }
        public string ActiveRegionsApiEndPoint { get; set; }
        public string ConsentsApiEndPoint { get; set; }
        public string UserProfileUrl { get; set; }
        public string ResetPasswordWebUrl { get; set; }
    }
}
