// Stand-in for Microsoft.Maui.Essentials' Microsoft.Maui.Storage (FileSystem, Preferences) off a device:
// the app's folders sit under a root the start chooses, and preferences are kept in a file of the app data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        private static string _root;

        /// <summary>
        /// The folder the app's data and cache folders sit in. The start or a test sets it; otherwise the
        /// environment variable ESSENTIALS_ROOT, else a folder under the system temp folder.
        /// </summary>
        public static string Root
        {
            get => _root ??= Environment.GetEnvironmentVariable("ESSENTIALS_ROOT")
                             ?? Path.Combine(Path.GetTempPath(), "communicate-device");
            set => _root = value;
        }

        public static string AppDataDirectory => Folder("files");

        public static string CacheDirectory => Folder("cache");

        private static string Folder(string name)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Preferences
    {
        private static readonly object _lock = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static string Get(string key, string defaultValue) => Read(key) ?? defaultValue;

        public static bool Get(string key, bool defaultValue) =>
            Read(key) is string s ? bool.Parse(s) : defaultValue;

        /// <summary>Dates are kept with their kind, as DateTime.ToBinary does.</summary>
        public static DateTime Get(string key, DateTime defaultValue) =>
            Read(key) is string s ? DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture)) : defaultValue;

        public static void Set(string key, string value) => Write(key, value);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, DateTime value) =>
            Write(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));

        private static string Read(string key)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out string value) ? value : null;
            }
        }

        /// <summary>A null value removes the key, so a later Get returns its default.</summary>
        private static void Write(string key, string value)
        {
            lock (_lock)
            {
                Dictionary<string, string> all = Load();
                if (value == null)
                    all.Remove(key);
                else
                    all[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
            }
        }

        private static Dictionary<string, string> Load()
        {
            string path = FilePath;
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }
    }
}
