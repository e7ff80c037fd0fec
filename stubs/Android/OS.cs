// Stand-in for Android.OS (Bundle, Handler, Looper, Build, Environment) and Android.Net.Uri, Android.Provider, Android.Database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Android.OS
{
    public interface IParcelable : Android.Runtime.IJavaObject { }

    /// <summary>A map of named values.</summary>
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { if (other != null) PutAll(other); }

        public bool IsEmpty => _values.Count == 0;
        internal bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Remove(string key) => _values.Remove(key);
        public void Clear() => _values.Clear();
        internal void PutAll(Bundle bundle) { foreach (var p in bundle._values) _values[p.Key] = p.Value; }
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        internal IDictionary<string, string> Strings() => _values.Where(v => v.Value is string).ToDictionary(v => v.Key, v => (string)v.Value);

        private T Read<T>(string key, T defaultValue) => _values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        internal void PutIntArray(string key, int[] value) => _values[key] = value;
        internal void PutStringArray(string key, string[] value) => _values[key] = value;
        internal void PutParcelable(string key, IParcelable value) => _values[key] = value;

        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
    }

    /// <summary>
    /// Runs what is posted to it: Post once the current main-thread work returns (at once outside such work), PostDelayed
    /// on the main thread after the delay.
    /// </summary>
    public class Handler : Java.Lang.Object
    {

        /// <summary>
        /// Unlike Android, where post always queues the action on the handler's looper and never
        /// runs it inside the call, this stub runs the action at once when no main-thread work is
        /// running, and otherwise runs it after that work returns.
        /// </summary>
        public bool Post(Action action)
        {
            if (!AfterCurrentWork(action)) action();
            return true;
        }

        /// <summary>One message of the main thread's loop (the start's): what it posts runs when it returns.</summary>
        public static void Dispatch(Action work)
        {
            Enter();
            try { work(); } finally { Exit(); }
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            var main = Android.App.Application.SynchronizationContext ?? PoolMain;
            Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, delayMillis))).ContinueWith(_ => main.Post(state => action(), null));
            return true;
        }

        [ThreadStatic] private static int _depth;
        [ThreadStatic] private static List<Action> _afterWork;
        [ThreadStatic] private static System.Threading.SynchronizationContext _outer;
        private static readonly object MainThread = new object();
        private static readonly PoolMainThread PoolMain = new PoolMainThread();

        /// <summary>
        /// Work for the main thread (a tap, a touch, a lifecycle call, what another thread hands to it) runs between Enter
        /// and Exit, one piece at a time, whichever thread plays the main thread for it; what it awaits comes back to the
        /// main thread (the start's loop, else main-thread work on a pool thread).
        /// </summary>
        internal static void Enter()
        {
            if (_depth++ == 0)
            {
                System.Threading.Monitor.Enter(MainThread);
                _outer = System.Threading.SynchronizationContext.Current;
                System.Threading.SynchronizationContext.SetSynchronizationContext(Android.App.Application.SynchronizationContext ?? PoolMain);
            }
        }

        /// <summary>Runs the action on the main thread: at once when called there, else posted to it.</summary>
        public static void RunOnMainThread(Action action)
        {
            if (_depth > 0) action();
            else (Android.App.Application.SynchronizationContext ?? PoolMain).Post(_ => action(), null);
        }

        /// <summary>Without the start's loop, what is posted to the main thread runs in order, as main-thread work on a pool thread.</summary>
        private sealed class PoolMainThread : System.Threading.SynchronizationContext
        {
            private readonly Queue<(System.Threading.SendOrPostCallback Callback, object State)> _queue = new Queue<(System.Threading.SendOrPostCallback, object)>();
            private bool _draining;

            public override void Post(System.Threading.SendOrPostCallback d, object state)
            {
                lock (_queue)
                {
                    _queue.Enqueue((d, state));
                    if (_draining) return;
                    _draining = true;
                }
                System.Threading.ThreadPool.QueueUserWorkItem(_ => Drain());
            }

            private void Drain()
            {
                while (true)
                {
                    (System.Threading.SendOrPostCallback Callback, object State) next;
                    lock (_queue)
                    {
                        if (_queue.Count == 0) { _draining = false; return; }
                        next = _queue.Dequeue();
                    }
                    try { Dispatch(() => next.Callback(next.State)); }
                    catch (Exception e) { Console.Error.WriteLine($"! {e.GetType().Name}: {e.Message}"); }
                }
            }
        }

        /// <summary>When the outermost piece of main-thread work ends, what it asked to run afterwards runs.</summary>
        internal static void Exit()
        {
            if (_depth > 1) { _depth--; return; }
            try
            {
                while (_afterWork != null && _afterWork.Count > 0)
                {
                    var next = _afterWork[0];
                    _afterWork.RemoveAt(0);
                    next();
                }
            }
            finally
            {
                if (--_depth == 0)
                {
                    System.Threading.SynchronizationContext.SetSynchronizationContext(_outer);
                    System.Threading.Monitor.Exit(MainThread);
                }
            }
        }

        /// <summary>Runs the action once the current main-thread work returns; false when there is none running.</summary>
        internal static bool AfterCurrentWork(Action action)
        {
            if (_depth == 0) return false;
            (_afterWork ??= new List<Action>()).Add(action);
            return true;
        }
    }

    public static class Build
    {
        /// <summary>
        /// This is a fixed value, unlike Android, where MODEL is the device's model name.
        /// </summary>
        public static string Model => "net10.0";

        public static class VERSION
        {
            /// <summary>
            /// This stub always reports API level 33, while Android reports the device's own level;
            /// Release is likewise fixed at 13.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Release => "13";
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33, UpsideDownCake = 34,
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, OS.IParcelable
    {
        private readonly string _text;
        private Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        private System.Uri Parsed => System.Uri.TryCreate(_text, UriKind.Absolute, out var u) ? u : null;
        public string Scheme => Parsed?.Scheme;
        public string Host => Parsed?.Host;
        public string Path => Parsed != null ? System.Uri.UnescapeDataString(Parsed.AbsolutePath) : _text;
        public string Query => Parsed?.Query.TrimStart('?');

        public string GetQueryParameter(string key)
        {
            foreach (var part in (Query ?? string.Empty).Split('&'))
            {
                var eq = part.IndexOf('=');
                var name = eq < 0 ? part : part.Substring(0, eq);
                if (System.Uri.UnescapeDataString(name) == key)
                    return eq < 0 ? string.Empty : System.Uri.UnescapeDataString(part.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }

        public override string ToString() => _text;
        public override bool Equals(object obj) => obj is Uri u && u._text == _text;
        public override int GetHashCode() => _text?.GetHashCode() ?? 0;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            /// <summary>
            /// This class is empty in the stub, unlike Android's MediaStore.Images.Media, which has
            /// members such as EXTERNAL_CONTENT_URI.
            /// </summary>
            public static class Media
            {
            }
        }

        public static class MediaColumns
        {
            public const string Data = "_data";
        }
    }
}

namespace Android.Database
{
    public interface ICursor : Android.Runtime.IJavaObject
    {
        int Count { get; }
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }
}
