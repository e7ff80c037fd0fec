// Stand-in for the Java.* bindings of Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Interop): plain .NET objects.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence : Android.Runtime.IJavaObject
    {
        int Length();
    }

    /// <summary>Base of every bound Java type: a plain .NET object with a Handle kept for callers that pass it on.</summary>
    public class Object : IJavaObject, IDisposable
    {
        /// <summary>
        /// In Mono.Android this constructor creates a new Java peer. Here no Java object exists,
        /// and Handle stays IntPtr.Zero.
        /// </summary>
        public Object() { }
        /// <summary>
        /// The transfer argument is ignored and the handle is only stored. Mono.Android uses
        /// transfer to decide who owns the JNI reference.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        private bool _disposed;

        public IntPtr Handle { get; protected set; }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This is empty here. In Mono.Android, disposing a bound object releases its JNI
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        /// <summary>
        /// Primitives are wrapped in the internal Boxed type, not in Java.Lang.Integer, Long,
        /// Boolean, Float or Double as in Mono.Android.
        /// </summary>
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(((Boxed)value).Value);
        public static explicit operator long(Object value) => Convert.ToInt64(((Boxed)value).Value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(((Boxed)value).Value);

        /// <summary>The value a .NET format call should see (the boxed primitive, the string...).</summary>
        internal virtual object ToNet() => this;
    }

    /// <summary>A .NET value handed to Java as an object (what JavaObject/Integer/Boolean wrappers do).</summary>
    internal sealed class Boxed : Object
    {
        public Boxed(object value) { Value = value; }
        public object Value { get; }
        internal override object ToNet() => Value;
        public override string ToString() => Convert.ToString(Value, CultureInfo.InvariantCulture);
        public override bool Equals(object obj) => obj is Boxed b && Equals(b.Value, Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;
        public String(string value) { _value = value ?? string.Empty; }
        public int Length() => _value.Length;
        internal override object ToNet() => _value;
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is String s && s._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }

    public class Class : Object
    {
        public Class(System.Type type) { Type = type; }
        public System.Type Type { get; }
    }

    public sealed class Integer : Object
    {
        public static Class Type { get; } = new Class(typeof(int));
    }

    public static class Math
    {
        public static double Atan2(double y, double x) => System.Math.Atan2(y, x);
        public static double Sqrt(double a) => System.Math.Sqrt(a);
        public static double ToDegrees(double rad) => rad * 180.0 / System.Math.PI;
        public static double ToRadians(double deg) => deg * System.Math.PI / 180.0;
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class Error : Throwable
    {
        public Error() { }
        public Error(string message) : base(message) { }
    }

    public class OutOfMemoryError : Error
    {
        public OutOfMemoryError() { }
        public OutOfMemoryError(string message) : base(message) { }
    }

    public class NoSuchMethodError : Error
    {
        public NoSuchMethodError() { }
        public NoSuchMethodError(string message) : base(message) { }
    }
}

namespace Java.IO
{
    /// <summary>A path on the local file system.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? string.Empty, child); }
        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public string Name => System.IO.Path.GetFileName(Path);
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
        /// <summary>
        /// This returns true whenever the path exists. Java's canWrite also checks that the program
        /// may write to it.
        /// </summary>
        public bool CanWrite() => Exists();
        public long Length() => System.IO.File.Exists(Path) ? new System.IO.FileInfo(Path).Length : 0;

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            System.IO.File.WriteAllBytes(Path, Array.Empty<byte>());
            return true;
        }

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(Path)) return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            // Directory.Delete is not recursive and throws on a non-empty directory, where Java's
            // delete returns false.
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path); return true; }
            return false;
        }

        public override string ToString() => Path;
    }

    public class FileDescriptor : Java.Lang.Object
    {
        public FileDescriptor(string path) { Path = path; }
        internal string Path { get; }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private static Locale _default;
        private static Locale _display;

        public Locale(string language)
        {
            // Only the text before the first '_' or '-' is kept, lowercased. For example, "pt_BR"
            // gives "pt", which drops the country a Java Locale would keep.
            Language = (language ?? string.Empty).Replace('_', '-').Split('-')[0].ToLowerInvariant();
        }

        public string Language { get; }

        public static Locale Default
        {
            get => _default ??= new Locale(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "iv"
                ? "en" : CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        internal static Locale Display => _display ?? Default;

        public static void SetDefault(Locale locale) => _default = locale;

        public static void SetDefault(Category category, Locale locale)
        {
            // Any category except Display also replaces the plain Default. Java's
            // setDefault(Category.FORMAT, ...) leaves getDefault() unchanged.
            if (category == Category.Display) _display = locale;
            else _default = locale;
        }

        public override string ToString() => Language;

        public sealed class Category : Java.Lang.Object
        {
            private readonly string _name;
            private Category(string name) { _name = name; }
            public static Category Display { get; } = new Category("DISPLAY");
            public static Category Format { get; } = new Category("FORMAT");
            public override string ToString() => _name;
        }
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class ExportAttribute : Attribute
    {
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }
}

namespace Java.Lang
{
    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.Lang
{
    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException() { }
        public IndexOutOfBoundsException(string message) : base(message) { }
    }
}
