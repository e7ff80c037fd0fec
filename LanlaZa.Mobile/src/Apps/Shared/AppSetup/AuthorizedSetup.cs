using System.Collections.Generic;
using System.IO;
using LanlaZa.Mobile.DataStructures.Case;
using LanlaZa.Mobile.DataStructures.Comments;
using LanlaZa.Mobile.HttpHandling;
using LanlaZa.Mobile.HttpHandling.Cases.Clients;
using LanlaZa.Mobile.HttpHandling.Cases.Implementation;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Handlers;
using LanlaZa.Mobile.Managers.Repositories;
using Microsoft.Maui.Storage;

namespace LanlaZa.Mobile.Apps.Shared.AppSetup
{
    /// <summary>
    /// What needs a signed-in user: the case store and the case service, which is asked with the
    /// user's company country and treatment group.
    /// </summary>
    public static class AuthorizedSetup
    {
        /// <summary>
        /// Where images and model files are kept; the app start sets it.
        /// </summary>
        public static string CacheDirectory { get; set; } = FileSystem.CacheDirectory;

        /// <summary>
        /// Runs on every login. A new login may be another user, so the case store is set up again
        /// (the cached cases are read back from disk); a re-login keeps it.
        /// </summary>
        public static void Setup(UserManager userManager, CaseManager caseManager, bool newLogin)
        {
            if (caseManager.IsReady && !newLogin)
                return;

            var dataDirectory = FileSystem.AppDataDirectory;
            var imageDiskStorage = new ImageDiskStorage(new ImageRepository(new DataHandler<byte[]>(Path.Combine(CacheDirectory, "Images"))));
            var caseRepository = new CaseRepository(
                new DataHandler<List<Case>>(Path.Combine(dataDirectory, "Cases")),
                new ResourceHandler(Path.Combine(CacheDirectory, "Resources")));
            var caseModifier = new CaseModifier(caseManager, new CaseMetadataClient(MetadataSettings(userManager), () => userManager.Token));
            var commentHandler = new CommentHandler(
                caseManager,
                imageDiskStorage,
                new PendingDataRepository(new DataHandler<List<PendingComment>>(Path.Combine(dataDirectory, "PendingComments"))),
                caseModifier);

            caseManager.Setup(caseRepository, imageDiskStorage, commentHandler);
        }

        /// <summary>
        /// The case service's settings for the signed-in user, from the endpoints set now.
        /// </summary>
        public static MetadataSettings MetadataSettings(UserManager userManager)
        {
            var settings = userManager.UserSettingsManager;
            return new MetadataSettings
            {
                MetadataDiscoveryApiEndPoint = settings.MetadataDiscoveryApiEndPoint,
                CaseOriginApiEndPoint = settings.CaseOriginApiEndPoint,
                ClientSoftwareInformation = settings.ClientSoftwareInformation,
                CompanyCountry = userManager.User.CompanyCountry,
                TreatmentGroupId = userManager.User.TreatmentGroupId
            };
        }
    }
}
