/*
 * Builds each handler from the managers passed in, wiring fresh metadata clients. Their settings
 * come from AuthorizedSetup at creation time, and their token comes from a closure read on each
 * request. User details, the treatment group and the endpoints are copied when the handler is
 * built. A handler made before a user or server change therefore keeps the old values; only the
 * token follows the user manager.
 */
using LanlaZa.Mobile.Apps.Shared.AppSetup;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using LanlaZa.Mobile.HttpHandling.Images;
using LanlaZa.Mobile.HttpHandling.Models;
using LanlaZa.Mobile.HttpHandling.Regions;
using LanlaZa.Mobile.Managers;

namespace LanlaZa.Mobile.Droid.Shared
{
    /// <summary>
    /// The case services the screens use, for the signed-in user and the endpoints set now. Each
    /// asks the user manager for the current token per request.
    /// </summary>
    public static class HandlersFactory
    {
        /// <summary>
        /// Keeps the case list in step with every active region of the user's treatment group.
        /// </summary>
        public static ICaseDownloader CreateCasesDownloadHandler(CaseManager caseManager, UserManager userManager)
        {
            var settings = AuthorizedSetup.MetadataSettings(userManager);
            // The case list downloader gets separate single-case and multi-case clients sharing
            // one settings object, plus an active-regions client for the user's treatment group.
            return new CaseListDownloader(
                caseManager,
                new CaseMetadataClient(settings, () => userManager.Token),
                new CasesMetadataClient(settings, () => userManager.Token),
                new ActiveRegionsClient(new ActiveRegionsSettings
                {
                    ActiveRegionsEndpoint = userManager.UserSettingsManager.ActiveRegionsApiEndPoint,
                    ClientSoftwareInformation = userManager.UserSettingsManager.ClientSoftwareInformation,
                    TreatmentGroupId = userManager.User.TreatmentGroupId
                }, () => userManager.Token),
                User(userManager),
                SupportedModelTypes.SupportedModelTypesForLabClinic);
        }

        public static ICaseUpdater CreateCaseUpdateHandler(CaseManager caseManager, UserManager userManager) =>
            new CaseUpdater(caseManager, CaseClient(userManager), User(userManager), SupportedModelTypes.SupportedModelTypesForLabClinic);

        /// <summary>
        /// The case manager's disk storage serves as the image cache the queue writes into.
        /// </summary>
        public static IImageQueueDownloader CreateImageDownloadHandler(CaseManager caseManager, UserManager userManager) =>
            new ImageQueueDownloader(CaseClient(userManager), caseManager.ImageDiskStorage);

        /// <summary>
        /// The case manager itself acts as the model cache.
        /// </summary>
        public static IModelDownloader CreateModelDownloadHandler(CaseManager caseManager, UserManager userManager) =>
            new ModelDownloader(CaseClient(userManager), caseManager);

        public static ICaseCreator CreateCaseCreationHandler(CaseManager caseManager, UserManager userManager) =>
            new CaseCreator(CaseClient(userManager));

        /// <summary>
        /// Creates a new client for each handler, so handlers share no client state.
        /// </summary>
        private static CaseMetadataClient CaseClient(UserManager userManager) =>
            new CaseMetadataClient(AuthorizedSetup.MetadataSettings(userManager), () => userManager.Token);

        /// <summary>
        /// Copies the account id, name and clinic and lab flags into a UserInfo snapshot.
        /// </summary>
        private static UserInfo User(UserManager userManager)
        {
            var user = userManager.User;
            return new UserInfo(user.AccountID, user.FullName, user.IsClinic, user.IsLab);
        }
    }
}
