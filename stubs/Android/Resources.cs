// Stand-in for Android.Content.Res (Resources reading the app's values XML, Configuration, TypedArray) and the
// framework's own resource ids (Android.Resource, Android.Manifest).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>
    /// Names and values of the app's resources: the ids come from the generated designer class
    /// (_Microsoft.Android.Resource.Designer.ResourceConstant, its nested Layout/Id/String... classes), the files from
    /// the Resources folder copied beside the build output (layout/*.xml, values*/*.xml).
    /// </summary>
    public static class ResourceTable
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<int, (string Kind, string Name)> ById = new Dictionary<int, (string, string)>();
        private static readonly Dictionary<(string Kind, string Name), int> ByName = new Dictionary<(string, string), int>();
        private static readonly Dictionary<string, Dictionary<(string, string), XElement>> Values = new Dictionary<string, Dictionary<(string, string), XElement>>();
        private static bool _registered;
        private static string _directory;

        private static readonly Dictionary<string, string> Kinds = new Dictionary<string, string>
        {
            ["Layout"] = "layout", ["Id"] = "id", ["String"] = "string", ["Color"] = "color", ["Dimension"] = "dimen",
            ["Array"] = "array", ["Drawable"] = "drawable", ["Style"] = "style", ["Font"] = "font", ["Animator"] = "animator",
            ["Animation"] = "anim", ["Attribute"] = "attr", ["Integer"] = "integer", ["Boolean"] = "bool", ["Mipmap"] = "mipmap",
            ["Xml"] = "xml", ["Raw"] = "raw", ["Menu"] = "menu", ["Plurals"] = "plurals",
        };

        /// <summary>The folder holding layout/ and values*/; by default "Resources" beside the build output.</summary>
        public static string Directory
        {
            get => _directory ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            set { lock (Gate) { _directory = value; Values.Clear(); } }
        }

        /// <summary>Reads the const int ids of the designer type's nested classes.</summary>
        public static void Register(Type designer)
        {
            lock (Gate)
            {
                foreach (var nested in designer.GetNestedTypes(BindingFlags.Public))
                {
                    if (!Kinds.TryGetValue(nested.Name, out var kind)) continue;
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (f.FieldType != typeof(int)) continue;
                        var id = (int)f.GetValue(null);
                        ById.TryAdd(id, (kind, f.Name));
                        ByName.TryAdd((kind, f.Name), id);
                    }
                }
                _registered = true;
            }
        }

        private static void EnsureRegistered()
        {
            if (_registered) return;
            lock (Gate)
            {
                if (_registered) return;
                var designer = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType("_Microsoft.Android.Resource.Designer.ResourceConstant", false))
                    .FirstOrDefault(t => t != null);
                if (designer == null)
                {
                    foreach (var dll in System.IO.Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll"))
                    {
                        var name = System.IO.Path.GetFileNameWithoutExtension(dll);
                        if (name.StartsWith("System.") || name.StartsWith("Microsoft.") || name.StartsWith("xunit")) continue;
                        try { designer = Assembly.Load(new AssemblyName(name)).GetType("_Microsoft.Android.Resource.Designer.ResourceConstant", false); }
                        catch (Exception) { designer = null; }
                        if (designer != null) break;
                    }
                }
                if (designer != null) Register(designer);
                _registered = true;
            }
        }

        internal static bool TryName(int id, out string kind, out string name)
        {
            EnsureRegistered();
            if (Android.Resource.Id.Names.TryGetValue(id, out name)) { kind = "id"; return true; }
            lock (Gate)
            {
                var found = ById.TryGetValue(id, out var entry);
                (kind, name) = entry;
                return found;
            }
        }

        internal static string Name(int id, string expectedKind)
        {
            if (TryName(id, out var kind, out var name) && (expectedKind == null || kind == expectedKind)) return name;
            throw new Resources.NotFoundException($"Resource ID #0x{id:x}" + (expectedKind == null ? string.Empty : " (" + expectedKind + ")"));
        }

        /// <summary>The id of a resource name, 0 when the designer has none.</summary>
        public static int IdOf(string kind, string name)
        {
            EnsureRegistered();
            lock (Gate) return ByName.TryGetValue((kind, name), out var id) ? id : 0;
        }

        /// <summary>Resolves "@+id/x", "@id/x", "@android:id/x", "@string/x"... to an id; 0 if not a reference.</summary>
        internal static int IdOfReference(string reference)
        {
            if (string.IsNullOrEmpty(reference) || reference[0] != '@') return 0;
            var body = reference.Substring(1).TrimStart('+');
            var slash = body.IndexOf('/');
            if (slash < 0) return 0;
            var kind = body.Substring(0, slash);
            var name = body.Substring(slash + 1);
            // Only the six ids in Resource.Id.Names are known, whatever kind follows "android:".
            // Any other framework reference gives 0 (the key of the default pair), whereas Android
            // resolves every framework resource.
            if (kind.StartsWith("android:"))
                return Android.Resource.Id.Names.FirstOrDefault(p => p.Value == name).Key;
            var colon = kind.IndexOf(':');
            if (colon >= 0) kind = kind.Substring(colon + 1);
            return IdOf(kind, name);
        }

        internal static string LayoutPath(int layoutId)
        {
            var name = Name(layoutId, "layout");
            var path = System.IO.Path.Combine(Directory, "layout", name + ".xml");
            if (!File.Exists(path)) throw new Resources.NotFoundException("Layout file " + path);
            return path;
        }

        /// <summary>The values element of a kind/name, the language's folder first.</summary>
        internal static XElement Value(string language, string kind, string name)
        {
            lock (Gate)
            {
                if (!string.IsNullOrEmpty(language) && Load(language).TryGetValue((kind, name), out var e)) return e;
                return Load(string.Empty).TryGetValue((kind, name), out e) ? e : null;
            }
        }

        private static Dictionary<(string, string), XElement> Load(string language)
        {
            if (Values.TryGetValue(language, out var table)) return table;
            table = new Dictionary<(string, string), XElement>();
            // Only the language picks a folder (values or values-xx). The region, night, density
            // and screen-width qualifiers that Android also matches are never read.
            var folder = System.IO.Path.Combine(Directory, language.Length == 0 ? "values" : "values-" + language);
            if (System.IO.Directory.Exists(folder))
            {
                foreach (var file in System.IO.Directory.EnumerateFiles(folder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    foreach (var e in XDocument.Load(file).Root.Elements())
                    {
                        var name = (string)e.Attribute("name");
                        if (name == null) continue;
                        var kind = e.Name.LocalName switch
                        {
                            "string-array" or "integer-array" => "array",
                            "item" => (string)e.Attribute("type") ?? "item",
                            var k => k,
                        };
                        table[(kind, name.Replace('.', '_'))] = e;
                    }
                }
            }
            Values[language] = table;
            return table;
        }
    }

    /// <summary>The app's resources for one configuration (its locale picks the values-xx folder).</summary>
    public class Resources : Java.Lang.Object
    {
        public Resources(Configuration configuration)
        {
            Configuration = configuration ?? new Configuration();
            DisplayMetrics = new DisplayMetrics();
        }

        /// <summary>
        /// This holds the app's own values with a default Configuration. Android's Resources.System
        /// gives framework resources only.
        /// </summary>
        public static Resources System { get; } = new Resources(new Configuration());

        public Configuration Configuration { get; }
        public DisplayMetrics DisplayMetrics { get; }

        private string Language => Configuration.Locale?.Language;

        private XElement Find(int id, string kind)
        {
            var name = ResourceTable.Name(id, kind);
            return ResourceTable.Value(Language, kind, name)
                ?? throw new NotFoundException($"{kind}/{name} (0x{id:x}) has no value in {ResourceTable.Directory}");
        }

        private string Resolve(string text, string kind)
        {
            text = text?.Trim() ?? string.Empty;
            if (text.StartsWith("@") && text.Contains('/'))
            {
                var slash = text.IndexOf('/');
                var refKind = text.Substring(1, slash - 1).TrimStart('+');
                var name = text.Substring(slash + 1);
                // A framework reference such as "@android:string/x" keeps "android:string" as its
                // kind, matches no element and throws NotFoundException. Theme references
                // ("?attr/...") do not start with '@' and are returned as text.
                var e = ResourceTable.Value(Language, refKind, name)
                    ?? throw new NotFoundException(text);
                return Resolve(e.Value, refKind);
            }
            return text;
        }

        public string GetString(int id) => UnescapeString(Resolve(Find(id, "string").Value, "string"));

        public string GetString(int id, params Java.Lang.Object[] formatArgs)
            => JavaFormat.Format(GetString(id), formatArgs?.Select(a => a?.ToNet()).ToArray() ?? new object[0]);

        public string GetText(int id) => GetString(id);

        public string[] GetStringArray(int id)
            => Find(id, "array").Elements("item").Select(i => UnescapeString(Resolve(i.Value, "string"))).ToArray();

        public Color GetColor(int id, Theme theme) => Color.ParseColor(Resolve(Find(id, "color").Value, "color"));

        /// <summary>
        /// This is always a single-color list built from a values color. Selector files under
        /// color/ are not read, unlike Android.
        /// </summary>
        public ColorStateList GetColorStateList(int id, Theme theme) => ColorStateList.ValueOf(GetColor(id, theme));

        public float GetDimension(int id) => ParseDimension(Resolve(Find(id, "dimen").Value, "dimen"));

        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 px gives 2 where Android gives 3. Also, 0.3 px
        /// gives 0 where Android gives at least 1 for a non-zero value.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)global::System.Math.Round(GetDimension(id));

        /// <summary>Drawables are not decoded: the drawable only knows which resource it came from.</summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            ResourceTable.Name(id, null);
            return new Drawable { ResourceId = id };
        }

        public Typeface GetFont(int id) => Typeface.FromResource(ResourceTable.Name(id, "font"));

        public string GetResourceEntryName(int id) => ResourceTable.Name(id, null);

        /// <summary>
        /// defPackage is ignored, and name must be a bare entry name. Android also accepts
        /// "package:type/entry" here.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.IdOf(defType, name);

        internal float ParseDimension(string text)
        {
            var m = Regex.Match(text.Trim(), @"^(-?[0-9.]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!m.Success) throw new NotFoundException("Not a dimension: " + text);
            var value = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            return m.Groups[2].Value switch
            {
                "dp" or "dip" => value * DisplayMetrics.Density,
                "sp" => value * DisplayMetrics.ScaledDensity,
                "pt" => value * DisplayMetrics.Xdpi / 72f,
                "in" => value * DisplayMetrics.Xdpi,
                "mm" => value * DisplayMetrics.Xdpi / 25.4f,
                _ => value,
            };
        }

        internal static string UnescapeString(string text)
        {
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"') return Unescape(text.Substring(1, text.Length - 2));
            return Unescape(Regex.Replace(text, @"\s+", " "));
        }

        private static string Unescape(string text)
        {
            var sb = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    var c = text[++i];
                    sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                }
                else sb.Append(text[i]);
            }
            return sb.ToString();
        }

        internal string ResolveValue(string text, string kind) => Resolve(text, kind);

        public sealed class Theme : Java.Lang.Object { }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string message) : base(message) { }
        }
    }

    /// <summary>Java's String.format patterns (%s, %1$s, %d, %.2f, %%) turned into .NET formatting.</summary>
    internal static class JavaFormat
    {
        private static readonly Regex Spec = new Regex(@"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])");

        public static string Format(string format, object[] args)
        {
            var next = 0;
            return Spec.Replace(format, m =>
            {
                var conv = m.Groups[5].Value;
                if (conv == "%") return "%";
                if (conv == "n") return "\n";
                var index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                var arg = index < args.Length ? args[index] : null;
                var precision = m.Groups[4].Success ? m.Groups[4].Value : null;
                // A null or missing argument gives "0" for %d, where Java prints "null" or throws
                // MissingFormatArgumentException. For %s, a missing argument prints "null". %x
                // widens an int to long first, so -1 gives "ffffffffffffffff" where Java gives
                // "ffffffff". Conversions not listed, such as %b, %c, %e or %g, print the argument
                // as plain text.
                var text = conv switch
                {
                    "d" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(m.Groups[2].Value.Contains(',') ? "N0" : "D", CultureInfo.CurrentCulture),
                    "f" => Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString("F" + (precision ?? "6"), CultureInfo.CurrentCulture),
                    "x" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x"),
                    "X" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("X"),
                    "S" => Convert.ToString(arg, CultureInfo.CurrentCulture)?.ToUpperInvariant() ?? "NULL",
                    _ => arg == null ? "null" : Convert.ToString(arg, CultureInfo.CurrentCulture),
                };
                if (m.Groups[3].Success)
                {
                    var width = int.Parse(m.Groups[3].Value);
                    text = m.Groups[2].Value.Contains('-') ? text.PadRight(width) : text.PadLeft(width, m.Groups[2].Value.Contains('0') ? '0' : ' ');
                }
                return text;
            });
        }
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// This starts from the default locale, portrait orientation, normal size and 540 dp.
        /// Android's parameterless Configuration is left undefined until it is filled in.
        /// </summary>
        public Configuration() { Locale = Java.Util.Locale.Default; }
        public Configuration(Configuration other)
        {
            Locale = other.Locale; Orientation = other.Orientation; ScreenLayout = other.ScreenLayout;
            SmallestScreenWidthDp = other.SmallestScreenWidthDp;
        }

        public Java.Util.Locale Locale { get; set; }
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;
        /// <summary>A phone: 1080 px at density 2.</summary>
        public int SmallestScreenWidthDp { get; set; } = 540;

        public void SetLocale(Java.Util.Locale locale) => Locale = locale;
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2, Square = 3 }

    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0, SizeSmall = 1, SizeNormal = 2, SizeLarge = 3, SizeXlarge = 4, SizeMask = 15,
    }

    public class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Color color) { DefaultColor = color.ToArgb(); }
        internal int DefaultColor { get; }
        internal static ColorStateList ValueOf(Color color) => new ColorStateList(color);
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        public AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor) { FileDescriptor = fileDescriptor; }
        public Java.IO.FileDescriptor FileDescriptor { get; }
    }

    /// <summary>The attributes a layout element gives a custom view, read through the view's styleable attribute list.</summary>
    public class TypedArray : Java.Lang.Object
    {
        private readonly Resources _resources;
        private readonly string[] _values;

        /// <summary>
        /// Only values written on the layout element are seen. The styles and theme defaults that
        /// Android's obtainStyledAttributes also applies are not.
        /// </summary>
        internal TypedArray(Resources resources, IAttributeSet set, int[] attrs)
        {
            _resources = resources;
            _values = new string[attrs?.Length ?? 0];
            for (var i = 0; i < _values.Length; i++)
                if (set != null && ResourceTable.TryName(attrs[i], out _, out var name))
                    _values[i] = set.GetAttributeValue(null, name);
        }

        public bool HasValue(int index) => index >= 0 && index < _values.Length && _values[index] != null;
        private string Raw(int index) => HasValue(index) ? _resources.ResolveValue(_values[index], null) : null;

        public string GetString(int index) => Raw(index);
        public int GetInt(int index, int defValue) => Raw(index) is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defValue;
        public bool GetBoolean(int index, bool defValue) => Raw(index) is string s ? bool.Parse(s) : defValue;
        public Color GetColor(int index, int defValue) => Raw(index) is string s ? Color.ParseColor(s) : new Color(defValue);
        public float GetDimension(int index, float defValue) => Raw(index) is string s ? _resources.ParseDimension(s) : defValue;
        /// <summary>
        /// The cast truncates, so 10.7 px gives 10, while Android rounds it to 11.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => Raw(index) is string s ? (int)_resources.ParseDimension(s) : defValue;
        public void Recycle() { }
    }
}

namespace Android
{
    /// <summary>The framework's own resource ids the app names.</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 0x01020002;
            public const int Message = 0x0102000b;
            internal const int Button1 = 0x01020019;
            internal const int Button2 = 0x0102001a;
            internal const int Button3 = 0x0102001b;
            internal const int Title = 0x01020016;

            internal static readonly Dictionary<int, string> Names = new Dictionary<int, string>
            {
                [Content] = "content", [Message] = "message", [Button1] = "button1", [Button2] = "button2",
                [Button3] = "button3", [Title] = "title",
            };
        }
    }

    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
