using System;
using System.IO;
using Android.App;
using Microsoft.Maui.Storage;
using LanlaZa.Mobile.Apps.Shared.AppSetup;
using LanlaZa.Mobile.DataStructures.Settings;
using LanlaZa.Mobile.DataStructures.User;
using LanlaZa.Mobile.Managers;
using LanlaZa.Mobile.Managers.Handlers;
using LanlaZa.Mobile.Managers.Repositories;

namespace LanlaZa.Mobile.Droid.Shared.AppSetup
{
    /// <summary>
    /// Gives the managers their stores at start, before anything reads a setting or the user.
    /// </summary>
    public static class AppInitSetup
    {
        /// <summary>
        /// The first start has no settings file yet and begins with the production endpoints; later
        /// starts keep the endpoints last chosen. The app secret belongs to the crash-reporting
        /// service, which this build does not include.
        /// </summary>
        public static void SetupAppOnStartup(Application app, string appSecret, EndpointConfiguration productionConfiguration, string cacheDirectory)
        {
            var settingsHandler = new DataHandler<UserSettings>(Path.Combine(FileSystem.AppDataDirectory, "Settings"));
            UserSettingsRepository settingsRepository;
            try
            {
                settingsRepository = new UserSettingsRepository(settingsHandler);
            }
            catch (Exception)
            {
                settingsRepository = new UserSettingsRepository(settingsHandler, new UserSettings(productionConfiguration));
                settingsRepository.Save();
            }

            // The settings come first: UserManager builds its clients from the endpoints when it
            // is first reached.
            UserSettingsManager.Instance.Setup(settingsRepository);
            UserManager.Instance.SetupRepository(
                new UserRepository(new DataHandler<User>(Path.Combine(FileSystem.AppDataDirectory, "User"))));

            AuthorizedSetup.CacheDirectory = cacheDirectory;
        }
    }
}
