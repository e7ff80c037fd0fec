/*
 * Builds the two case-fetching handlers, one for a single case and one for the case list. Each is
 * wired to the shared CaseManager and UserSettingsManager singletons, new metadata clients, the
 * configured case API endpoints, the lab/clinic model types and the signed-in user. Both read
 * UserManager.Instance.User, so they need a signed-in user.
 */
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Models;
using LanlaZa.Mobile.Managers.Models.Case;
using LanlaZa.Mobile.Managers.Models.User;

namespace CommunicateApp.Droid.Factories
{
    internal class CaseHandlersFactory
    {
        public static CaseFetchHandler CreateCaseFetchHandler()
        {
            var supportedModelTypes = LanlaZa.Mobile.Managers.Models.SupportedModelTypes.SupportedModelTypesForLabClinic;
            // The user's id and name are copied into UserInfo now, so the handler keeps this
            // identity even if the signed-in user later changes.
            UserInfo userInfo = new UserInfo(UserManager.Instance.User.AccountID, UserManager.Instance.User.FullName);
            var caseManager = CaseManager.Instance;
            var caseMetadataClient = new CaseMetadataClient();
            var caseApiEndpoints = UserSettingsManager.Instance.CaseApiEndPoints;
            // The token is passed as a delegate, so each call reads UserManager's current token
            // instead of a value fixed at creation.
            return new CaseFetchHandler(caseManager, caseMetadataClient, caseApiEndpoints, () => UserManager.Instance.Token, userInfo, supportedModelTypes);
        }

        public static CasesFetchHandler CreateCasesFetchHandler()
        {
            var supportedModelTypes = LanlaZa.Mobile.Managers.Models.SupportedModelTypes.SupportedModelTypesForLabClinic;
            UserInfo userInfo = new UserInfo(UserManager.Instance.User.AccountID, UserManager.Instance.User.FullName);
            var caseManager = CaseManager.Instance;
            var caseMetadataClient = new CaseMetadataClient();
            var casesMetadataClient = new CasesMetadataClient();
            var userSettingsManager = UserSettingsManager.Instance;
            var caseApiEndpoints = UserSettingsManager.Instance.CaseApiEndPoints;
            return new CasesFetchHandler(caseManager, caseMetadataClient, casesMetadataClient, userSettingsManager, caseApiEndpoints, () => UserManager.Instance.Token, userInfo, supportedModelTypes);
        }
    }
}
