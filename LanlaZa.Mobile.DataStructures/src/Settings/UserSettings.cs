/*
 * Serializable per-user settings: client credentials, service addresses, case filtering
 * preferences, language and notification state. Every address starts with a production default.
 * Update overwrites the credentials, the server choice and all addresses from an
 * EndpointConfiguration in one step, and leaves every other setting as it was.
 */
namespace LanlaZa.Mobile.DataStructures.Settings
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class UserSettings
    {
        /// <summary>
        /// Placeholder text until a constructor or Update supplies the credentials.
        /// </summary>
        public string ClientApplicationId { get; set; } = "<not set>";
        public string ClientApplicationSecret { get; set; } = "<not set>";
        public string UserApiEndPoint { get; set; } = "https://users.communicate.example";
        public string DataServiceEndPoint { get; set; } = "https://data.identity.vendor.example";
        public string TreatmentGroupsServiceEndPoint { get; set; } = "https://treatmentgroups.identity.vendor.example";
        public string ConnectionServiceEndPoint { get; set; } = "https://connections.communicate.example";
        public string IdentityApiEndPoint { get; set; } = "https://identity.vendor.example";
        public string IntegrationApiEndPoint { get; set; } = "https://integrations.communicate.example";
        public string ResetPasswordWebUrl { get; set; } = "https://identity.vendor.example/account/forgotpassword";
        public string CaseOriginApiEndPoint { get; set; } = "https://caseorigin.communicate.example/api";

        /// <summary>
        /// These four addresses are public fields rather than properties, but Update sets them in
        /// the same way.
        /// </summary>
        public string MetadataDiscoveryApiEndPoint = "https://metadatadiscovery.communicate.example/api";
        public string ActiveRegionsApiEndPoint = "https://activeregions.communicate.example/api";
        public string ConsentsApiEndPoint = "https://consents.vendor.example";

        public string UserProfileUrl = "https://profile.identity.vendor.example/user";

        public CutOffDate Cutoff { get; set; } = CutOffDate.TwoWeeks;
        public bool ShowWelcomeGuide { get; set; } = true;
        /// <summary>
        /// Starts as an empty dictionary so that callers can add filters without a null check; the
        /// setter can still replace it with null.
        /// </summary>
        public Dictionary<ActiveCase, object> ActiveFilters { get; set; } = new Dictionary<ActiveCase, object>();

        public UserSettings()
        {
        }

        /// <summary>
        /// Sets only the credentials; every address and CaseApiServerChoice keep their initial
        /// values.
        /// </summary>
        public UserSettings(string clientApplicationId, string clientApplicationSecret)
        {
            ClientApplicationId = clientApplicationId;
            ClientApplicationSecret = clientApplicationSecret;
        }

        /// <summary>
        /// The field initializers run first and Update then replaces them, so every address ends up
        /// as it is in conf, null included.
        /// </summary>
        public UserSettings(EndpointConfiguration conf)
        {
            Update(conf);
        }

        /// <summary>
        /// Copies field by field, so null strings from a default EndpointConfiguration replace the
        /// built-in addresses; TreatmentGroupsServiceEndpoint feeds TreatmentGroupsServiceEndPoint.
        /// </summary>
        public void Update(EndpointConfiguration conf)
        {
            ClientApplicationId = conf.ClientApplicationId;
            ClientApplicationSecret = conf.ClientApplicationSecret;
            CaseApiServerChoice = conf.CaseApiServerChoice;
            UserApiEndPoint = conf.UserApiEndPoint;
            DataServiceEndPoint = conf.DataServiceEndPoint;
            TreatmentGroupsServiceEndPoint = conf.TreatmentGroupsServiceEndpoint;
            ConnectionServiceEndPoint = conf.ConnectionServiceEndPoint;
            IdentityApiEndPoint = conf.IdentityApiEndPoint;
            IntegrationApiEndPoint = conf.IntegrationApiEndPoint;
            CaseOriginApiEndPoint = conf.CaseOriginApiEndPoint;
            MetadataDiscoveryApiEndPoint = conf.MetadataDiscoveryApiEndPoint;
            ActiveRegionsApiEndPoint = conf.ActiveRegionsApiEndPoint;
            UserProfileUrl = conf.UserProfileUrl;
            ResetPasswordWebUrl = conf.ResetPasswordWebUrl;
            ConsentsApiEndPoint = conf.ConsentsApiEndPoint;
        }

        /// <summary>
        /// No constructor and no Update call touches these, so they start at zero or null.
        /// </summary>
        public long LatestModifiedCaseDate { get; set; }
        public ServerChoice CaseApiServerChoice { get; set; }
        public string LanguageCode { get; set; }
        public int LanguageType { get; set; }
        public NotificationsState RemoteNotifications { get; set; }
    }
}
