// Stand-in for Android.Util (IAttributeSet read from a layout element, DisplayMetrics of a 1080x2160 phone, TypedValue,
// Property) and the Android.Views.InputMethods keyboard.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Runtime;
using Android.Views;

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    /// <summary>The attributes of one layout element.</summary>
    internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        private readonly XAttribute[] _attributes;

        public XmlAttributeSet(XElement element)
        {
            Element = element;
            _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();
        }

        public XElement Element { get; }

        /// <summary>A null namespace matches the name in any namespace.</summary>
        public string GetAttributeValue(string namespaceUri, string name)
            => _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;

        public string Android(string name) => GetAttributeValue(Views.LayoutInflater.AndroidNs, name);

    }

    /// <summary>The screen: 1080 x 2160 pixels at density 2.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2160;
        internal float Xdpi { get; set; } = 320f;
    }

    public enum DisplayMetricsDensity { Low = 120, Medium = 160, High = 240, Xhigh = 320, Xxhigh = 480, Xxxhigh = 640 }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3, In = 4, Mm = 5 }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            ComplexUnitType.Pt => value * metrics.Xdpi / 72f,
            ComplexUnitType.In => value * metrics.Xdpi,
            ComplexUnitType.Mm => value * metrics.Xdpi / 25.4f,
            _ => value,
        };
    }

    /// <summary>A named value of an object that animators can read and write.</summary>
    public abstract class Property : Java.Lang.Object
    {
        protected Property(Java.Lang.Class type, string name) { Name = name; }
        public string Name { get; }
        public abstract Java.Lang.Object Get(Java.Lang.Object @object);
        public virtual void Set(Java.Lang.Object @object, Java.Lang.Object value) { }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum ShowFlags { None = 0, Implicit = 1, Forced = 2 }

    [Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    /// <summary>The soft keyboard: it only remembers whether it is shown and for which view.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        private View ShownFor { get; set; }

        public bool ShowSoftInput(View view, ShowFlags flags) { ShownFor = view; return true; }
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) { ShownFor = null; return true; }
    }
}
