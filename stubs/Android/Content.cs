// Stand-in for Android.Content (Context, ContextWrapper, Intent, shared preferences, dialog interfaces) and Android.Content.PM.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    /// <summary>The app's context: resources, folders, system services, activity starts.</summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string NotificationService = "notification";

        protected Context() { }
        protected Context(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract Resources Resources { get; }
        public abstract Context ApplicationContext { get; }
        public abstract string PackageName { get; }
        public abstract Java.IO.File CacheDir { get; }
        internal abstract Java.IO.File FilesDir { get; }
        /// <summary>
        /// Gives the internal cache folder itself, unlike Android, where the external cache folder
        /// sits on shared storage, apart from it, and may be null when that storage is missing.
        /// </summary>
        public virtual Java.IO.File ExternalCacheDir => CacheDir;
        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            // The folder goes under the internal files folder in an external subfolder, while
            // Android places it on shared storage and may return null when that storage is not
            // mounted.
            var dir = new Java.IO.File(Path.Combine(FilesDir.Path, "external", type ?? string.Empty));
            dir.Mkdirs();
            return dir;
        }
        public virtual ContentResolver ContentResolver => new ContentResolver(this);
        /// <summary>
        /// Null in this stub, unlike an Android context, which gives its theme; GetDrawable passes
        /// the null on to Resources as it is.
        /// </summary>
        public virtual Resources.Theme Theme => null;

        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public abstract Context CreateConfigurationContext(Configuration overrideConfiguration);

        /// <summary>Runtime permissions answer from what the user granted (nothing at install, as on Android 13).</summary>
        public abstract Permission CheckSelfPermission(string permission);

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetText(resId);
        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id, null);
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id, Theme);

        /// <summary>
        /// The mode is ignored and the values live only in memory for the life of the process,
        /// unlike Android, which keeps each named set in a file that outlasts the process.
        /// </summary>
        internal ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferencesStore.Get(name);

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);
        /// <summary>
        /// defStyleAttr and defStyleRes are ignored here, while Android falls back on them for
        /// attributes the set does not give.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            => new TypedArray(Resources, set, attrs);

    }

    public enum FileCreationMode { Private = 0, Append = 32768 }

    /// <summary>A context that hands everything to the context it wraps.</summary>
    public class ContextWrapper : Context
    {
        private Context _base;

        public ContextWrapper(Context @base) { _base = @base; }
        protected ContextWrapper(IntPtr handle, Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected virtual void AttachBaseContext(Context @base)
        {
            if (_base != null) throw new InvalidOperationException("Base context already set");
            _base = @base;
        }

        internal void AttachBase(Context @base) => AttachBaseContext(@base);

        private Context Base => _base ?? throw new InvalidOperationException("Context has no base context yet");

        public override Resources Resources => Base.Resources;
        public override Context ApplicationContext => Base.ApplicationContext;
        public override string PackageName => Base.PackageName;
        public override Java.IO.File CacheDir => Base.CacheDir;
        internal override Java.IO.File FilesDir => Base.FilesDir;
        public override Resources.Theme Theme => Base.Theme;
        public override Java.Lang.Object GetSystemService(string name) => Base.GetSystemService(name);
        public override Permission CheckSelfPermission(string permission) => Base.CheckSelfPermission(permission);
        public override void StartActivity(Intent intent) => Base.StartActivity(intent);
        public override Context CreateConfigurationContext(Configuration overrideConfiguration)
            => Base.CreateConfigurationContext(overrideConfiguration);
    }

    /// <summary>The process's base context, made by Instrumentation for the application.</summary>
    internal sealed class AppContextImpl : Context
    {
        private readonly Instrumentation _instrumentation;
        private readonly Resources _resources;
        private readonly Dictionary<string, Java.Lang.Object> _services;
        internal Application Application { get; set; }

        public AppContextImpl(Instrumentation instrumentation, Resources resources, Dictionary<string, Java.Lang.Object> services)
        {
            _instrumentation = instrumentation;
            _resources = resources;
            _services = services;
        }

        public override Resources Resources => _resources;
        public override Context ApplicationContext => (Context)Application ?? this;
        public override string PackageName => _instrumentation.PackageName;
        public override Java.IO.File CacheDir => Folder("cache");
        internal override Java.IO.File FilesDir => Folder("files");
        public override Java.Lang.Object GetSystemService(string name) => _services.TryGetValue(name, out var s) ? s : null;
        public override Permission CheckSelfPermission(string permission) => _instrumentation.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        public override void StartActivity(Intent intent) => _instrumentation.RecordStart(this, intent, -1);
        public override Context CreateConfigurationContext(Configuration overrideConfiguration)
            => new AppContextImpl(_instrumentation, new Resources(overrideConfiguration), _services) { Application = Application };

        private Java.IO.File Folder(string name)
        {
            var dir = new Java.IO.File(Path.Combine(_instrumentation.DataDirectory, name));
            dir.Mkdirs();
            return dir;
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";

        private readonly HashSet<string> _categories = new HashSet<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Component = other.Component; Type = other.Type; Flags = other.Flags;
            _categories.UnionWith(other._categories);
            if (other.Extras != null) Extras = new Bundle(other.Extras);
        }

        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string DataString => Data?.ToString();
        /// <summary>The activity/service class the intent names, if any.</summary>
        public Type Component { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public ICollection<string> Categories => _categories;
        public Bundle Extras { get; private set; }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        public bool HasCategory(string category) => _categories.Contains(category);

        private Bundle Ensure() => Extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { Ensure().PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Ensure().PutInt(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Ensure().PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Ensure().PutStringArray(name, value); return this; }
        public Intent PutExtra(string name, int[] value) { Ensure().PutIntArray(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { Ensure().PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Ensure().PutAll(extras); return this; }
        public bool HasExtra(string name) => Extras?.ContainsKey(name) ?? false;
        public int GetIntExtra(string name, int defaultValue) => Extras?.GetInt(name, defaultValue) ?? defaultValue;
        public int[] GetIntArrayExtra(string name) => Extras?.GetIntArray(name);

        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={Component?.FullName} }}";
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        GrantWriteUriPermission = 0x2,
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        ClearTask = 0x8000,
        ReorderToFront = 0x20000,
    }

    public class ContentResolver : Java.Lang.Object
    {
        private readonly Context _context;
        internal ContentResolver(Context context) { _context = context; }

        /// <summary>file: addresses open the file itself; others are not found on this machine.</summary>
        public AssetFileDescriptor OpenAssetFileDescriptor(Net.Uri uri, string mode)
        {
            // The mode argument is ignored here, while Android opens the file for reading or
            // writing as the mode asks.
            var path = uri?.Path;
            if (path == null || !File.Exists(path)) throw new Java.IO.FileNotFoundException(uri?.ToString());
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path));
        }

        /// <summary>Queries of media content answer with the file's own path in the data column.</summary>
        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
            => new PathCursor(uri?.Path, projection);

        public ICursor Query(Net.Uri uri, string[] projection, string selection, string[] selectionArgs)
            => Query(uri, projection, selection, selectionArgs, null);

        /// <summary>
        /// The selection, its arguments and the sort order never reach this cursor, and it holds
        /// one row whenever the address has a path; on Android the provider answers from its own
        /// data.
        /// </summary>
        private sealed class PathCursor : Java.Lang.Object, ICursor
        {
            private readonly string _path;
            private readonly string[] _columns;
            public PathCursor(string path, string[] columns) { _path = path; _columns = columns ?? new string[0]; }
            public int Count => _path == null ? 0 : 1;
            public bool MoveToFirst() => _path != null;
            public int GetColumnIndexOrThrow(string columnName)
            {
                var i = Array.IndexOf(_columns, columnName);
                return i >= 0 ? i : throw new ArgumentException("column '" + columnName + "' does not exist");
            }
            /// <summary>
            /// Every column gives the path, unlike an Android cursor, which gives each column's own
            /// value.
            /// </summary>
            public string GetString(int columnIndex) => _path;
            public void Close() { }
        }
    }

    public interface IDialogInterface : Android.Runtime.IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : Android.Runtime.IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnDismissListener : Android.Runtime.IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface ISharedPreferences : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor Edit();
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
        IDictionary<string, object> All { get; }
    }

    public interface ISharedPreferencesEditor : Android.Runtime.IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>Preferences kept in memory for the life of the process, one set per name.</summary>
    internal sealed class SharedPreferencesStore : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferencesStore> Stores = new Dictionary<string, SharedPreferencesStore>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static ISharedPreferences Get(string name)
        {
            lock (Stores)
            {
                if (!Stores.TryGetValue(name ?? string.Empty, out var store))
                    Stores[name ?? string.Empty] = store = new SharedPreferencesStore();
                return store;
            }
        }

        public IDictionary<string, object> All { get { lock (_values) return new Dictionary<string, object>(_values); } }
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        /// <summary>
        /// A stored value of another type gives the default here, while Android's getters throw
        /// ClassCastException.
        /// </summary>
        private T Read<T>(string key, T defValue) { lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : defValue; }
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferencesStore _store;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private bool _clear;
            public Editor(SharedPreferencesStore store) { _store = store; }
            private ISharedPreferencesEditor Put(string key, object value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);
            public ISharedPreferencesEditor Clear() { _clear = true; return this; }
            /// <summary>
            /// Apply writes at once, just as Commit does; on Android both change memory at once,
            /// but Apply writes the file later in the background.
            /// </summary>
            public void Apply() => Commit();
            public bool Commit()
            {
                lock (_store._values)
                {
                    if (_clear) _store._values.Clear();
                    foreach (var c in _changes)
                        if (c.Value == null) _store._values.Remove(c.Key);
                        else _store._values[c.Key] = c.Value;
                }
                // Always true, since nothing is written to disk; Android returns false when the
                // write to storage fails.
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation
    {
        Unspecified = -1, Landscape = 0, Portrait = 1, User = 2, Behind = 3, Sensor = 4, Nosensor = 5,
        SensorLandscape = 6, SensorPortrait = 7, FullSensor = 10, Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 0x1, Mnc = 0x2, Locale = 0x4, Touchscreen = 0x8, Keyboard = 0x10, KeyboardHidden = 0x20,
        Navigation = 0x40, Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400,
        SmallestScreenSize = 0x800, LayoutDirection = 0x2000, FontScale = 0x40000000,
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
}
