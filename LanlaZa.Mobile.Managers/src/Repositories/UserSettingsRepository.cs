/*
 * Loads the user settings from disk or takes them from the caller, converts filter values that
 * JSON reads back untyped, and writes the settings back on Save.
 */
using System;
using System.Linq;
using System.Text.Json;
using LanlaZa.Mobile.DataStructures.Settings;

namespace LanlaZa.Mobile.Managers.Repositories
{
    public class UserSettingsRepository
    {
        private const string FILENAME = "Settings";
        private readonly IDataHandler<UserSettings> _dataHandler;

        public UserSettings Data { get; private set; }
        private readonly object _readWriteLock = new object();

        public UserSettingsRepository(IDataHandler<UserSettings> dataHandler)
        {
            _dataHandler = dataHandler;
            // This constructor refuses to build without stored settings: a missing, empty or
            // unparsable file makes Read return null, and the constructor throws.
            if(!TryLoadPersistantData())
            {
                throw new Exception("Cannot load cached data from disk");
            }
        }

        /// <summary>
        /// Takes the settings as given without reading disk; nothing is written until Save is
        /// called.
        /// </summary>
        public UserSettingsRepository(IDataHandler<UserSettings> dataHandler, UserSettings userSettings)
        {
            _dataHandler = dataHandler;
            Data = userSettings;
        }

        private bool TryLoadPersistantData()
        {
            UserSettings? userSettings = _dataHandler.Read(FILENAME);
            if(userSettings == null)
            {
                return false;
            }

            // Filter values come back from JSON as JsonElement; they are turned back into the bool,
            // string and string list that CaseManager and CaseHelper cast them to.
            foreach (ActiveCase key in userSettings.ActiveFilters.Keys.ToList())
            {
                // Only JsonElement values are converted, and values that already have a concrete
                // type are left as they are. Example: true becomes a bool, ["a","b"] becomes a
                // List<string>, and a JSON null gives null through GetString.
                if (userSettings.ActiveFilters[key] is JsonElement value)
                {
                    userSettings.ActiveFilters[key] = value.ValueKind switch
                    {
                        JsonValueKind.True or JsonValueKind.False => value.GetBoolean(),
                        JsonValueKind.Array => value.EnumerateArray().Select(e => e.GetString()).ToList(),
                        _ => value.GetString()
                    };
                }
            }

            Data = userSettings;
            return true;
        }

        public void Save()
        {
            lock(_readWriteLock)
            {
                _dataHandler.Write(FILENAME, Data);
            }
        }

        public void Clear()
        {
            lock(_readWriteLock)
            {
                _dataHandler.Clear();
                // Data stays null after Clear, because only the constructors assign it otherwise.
                Data = null;
            }
        }
    }
}
