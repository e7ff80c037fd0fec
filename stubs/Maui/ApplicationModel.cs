// Stand-in for Microsoft.Maui.Essentials' Microsoft.Maui.ApplicationModel (MainThread, AppInfo, VersionTracking,
// Browser) off a device: the main thread is stubs/Android's (Handler.RunOnMainThread), the version is the app's
// manifest's, and a browser opening is recorded for the start to follow.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.ApplicationModel
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Android.OS.Handler.RunOnMainThread(action);

        public static Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() =>
        {
            action();
            return Task.CompletedTask;
        });

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            var started = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try { started.SetResult(funcTask()); }
                catch (Exception e) { started.SetException(e); }
            });
            return started.Task.Unwrap();
        }
    }

    /// <summary>The app's versionName and versionCode, from its AndroidManifest.xml beside the build output.</summary>
    public static class AppInfo
    {
        private static readonly XNamespace Android = "http://schemas.android.com/apk/res/android";
        private static readonly XElement Manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;

        public static string VersionString => (string)Manifest.Attribute(Android + "versionName");

        public static string BuildString => (string)Manifest.Attribute(Android + "versionCode");
    }

    /// <summary>
    /// The versions launched so far are kept in Preferences; this launch is recorded the first time it is asked.
    /// </summary>
    public static class VersionTracking
    {
        private const string VersionsKey = "VersionTracking.Versions";

        private static readonly Lazy<string[]> _previousVersions = new Lazy<string[]>(() =>
        {
            string[] previous = Preferences.Get(VersionsKey, string.Empty)
                .Split('|', StringSplitOptions.RemoveEmptyEntries);
            if (!previous.Contains(AppInfo.VersionString))
                Preferences.Set(VersionsKey, string.Join("|", previous.Append(AppInfo.VersionString)));
            return previous;
        });

        public static bool IsFirstLaunchEver => _previousVersions.Value.Length == 0;

        public static bool IsFirstLaunchForCurrentVersion => !_previousVersions.Value.Contains(AppInfo.VersionString);
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    /// <summary>
    /// Opening a page records its address; the start follows it (Opened, OpenedAddresses).
    /// </summary>
    public static class Browser
    {
        private static readonly List<Uri> _opened = new List<Uri>();

        public static event EventHandler<Uri> Opened;

        public static IReadOnlyList<Uri> OpenedAddresses
        {
            get { lock (_opened) return _opened.ToList(); }
        }

        public static Task<bool> OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        public static Task<bool> OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            lock (_opened)
                _opened.Add(uri);
            Opened?.Invoke(null, uri);
            return Task.FromResult(true);
        }
    }
}
