// Stand-in for Android.Views.LayoutInflater: reads the app's layout XML (Resources/layout/NAME.xml beside the build output)
// and makes the views it names, with their android:id, texts and layout sizes; <include> and <merge> are followed and a
// <fragment android:name=...> is made and run through its lifecycle by the fragment manager.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;
using AndroidX.Fragment.App;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly object TypesGate = new object();
        private static Dictionary<string, Type> _types;
        private static int _assemblyCount;

        private readonly FragmentManager _fragments;

        internal LayoutInflater(Context context, FragmentManager fragments = null)
        {
            Context = context;
            _fragments = fragments;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context)
            => context is Activity activity ? activity.LayoutInflater : new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var pending = new List<Fragment>();
            var element = XDocument.Load(ResourceTable.LayoutPath(resource)).Root;
            View result;
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(element, root, pending);
                result = root;
            }
            else
            {
                var view = Create(element, root, pending);
                var lp = root != null ? LayoutParamsOf(element, root) : null;
                // With no root, this stub gives the view MarginLayoutParams from the element's
                // layout_width and layout_height, unlike Android, which leaves them unset; it also
                // adds the view to the root before its children are inflated, while Android
                // inflates the children first.
                if (root != null && attachToRoot) root.AddView(view, lp);
                else if (lp != null) view.LayoutParameters = lp;
                else view.LayoutParameters ??= new ViewGroup.MarginLayoutParams(Size(element, "layout_width"), Size(element, "layout_height"));
                AddChildren(element, view, pending);
                result = root != null && attachToRoot ? root : view;
            }
            foreach (var f in pending) f.Host.CompleteLayoutFragment(f);
            return result;
        }

        private void AddChildren(XElement element, View parent, List<Fragment> pending)
        {
            foreach (var child in element.Elements())
            {
                var name = child.Name.LocalName;
                // This stub skips <requestFocus> and <tag>, unlike Android, which requests focus
                // on the parent or sets a keyed tag.
                if (name == "requestFocus" || name == "tag") continue;
                var group = parent as ViewGroup ?? throw new InflateException($"{parent} in layout is not a ViewGroup and can't hold <{name}>");
                if (name == "include")
                {
                    var layout = ResourceTable.IdOfReference((string)child.Attribute("layout"));
                    var included = XDocument.Load(ResourceTable.LayoutPath(layout)).Root;
                    if (included.Name.LocalName == "merge") { AddChildren(included, group, pending); continue; }
                    var view = Create(included, group, pending);
                    // Only android:id is copied from the <include> tag here, unlike Android, which
                    // also applies the tag's android:visibility.
                    var id = Android(child, "id");
                    if (id != null) view.Id = IdOf(id);
                    var sized = Android(child, "layout_width") != null ? child : included;
                    group.AddView(view, LayoutParamsOf(sized, group));
                    AddChildren(included, view, pending);
                        continue;
                }
                var made = Create(child, group, pending);
                if (made.Parent == null) group.AddView(made, LayoutParamsOf(child, group));
                AddChildren(child, made, pending);
            }
        }

        private View Create(XElement element, ViewGroup parent, List<Fragment> pending)
        {
            var name = element.Name.LocalName;
            if (name == "view") name = (string)element.Attribute("class");
            if (name == "fragment" || name == "androidx.fragment.app.FragmentContainerView" && Android(element, "name") != null)
                return CreateFragment(element, parent, pending);

            var type = Resolve(name, typeof(View)) ?? throw new InflateException($"Binary XML: Error inflating class {name}");
            var attrs = new XmlAttributeSet(element);
            var view = (View)Construct(type, attrs);
            Apply(view, attrs);
            return view;
        }

        private object Construct(Type type, IAttributeSet attrs)
        {
            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var c2 = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            if (c2 != null) return Invoke(c2, Context, attrs);
            // Android only uses the (Context, IAttributeSet) constructor and fails without it,
            // unlike this stub, which falls back to the three-argument and then the Context-only
            // constructor.
            var c3 = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet), typeof(int) }, null);
            if (c3 != null) return Invoke(c3, Context, attrs, 0);
            var c1 = type.GetConstructor(flags, null, new[] { typeof(Context) }, null);
            if (c1 != null) return Invoke(c1, Context);
            throw new InflateException($"{type.FullName} has no (Context, IAttributeSet) constructor");
        }

        private static object Invoke(ConstructorInfo ctor, params object[] args)
        {
            try { return ctor.Invoke(args); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private View CreateFragment(XElement element, ViewGroup parent, List<Fragment> pending)
        {
            var name = Android(element, "name") ?? (string)element.Attribute("class");
            var type = Resolve(name, typeof(Fragment)) ?? throw new InflateException($"Binary XML: Error inflating fragment class {name}");
            var manager = _fragments ?? (Context as FragmentActivity)?.SupportFragmentManager
                ?? throw new InflateException($"<fragment> {name} needs an activity or fragment to hold it; inflated in {Context}");
            var idText = Android(element, "id");
            // A fragment with no id, no tag and no parent id gets id 0 in this stub, unlike
            // Android, which throws.
            var id = idText != null ? IdOf(idText) : (parent?.Id ?? 0);
            var fragment = (Fragment)Activator.CreateInstance(type);
            var view = manager.AddLayoutFragment(fragment, id, Android(element, "tag"), parent)
                ?? throw new InflateException($"Fragment {name} did not create a view.");
            if (view.Id == -1) view.Id = id;
            pending.Add(fragment);
            return view;
        }

        /// <summary>Sets what the element's android: attributes say on the view.</summary>
        private void Apply(View view, XmlAttributeSet attrs)
        {
            // Only these few attributes are applied here, unlike Android, where each view's
            // constructor reads all of its attributes, such as padding, background and textSize.
            var res = Context.Resources;
            string Text(string v) => v.StartsWith("@string/") ? res.GetString(IdOf(v)) : Resources.UnescapeString(v);

            var id = attrs.Android("id");
            if (id != null) view.Id = IdOf(id);
            var tag = attrs.Android("tag");
            if (tag != null) view.Tag = Text(tag);
            var visibility = attrs.Android("visibility");
            if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            var enabled = attrs.Android("enabled");
            if (enabled != null) view.Enabled = bool.Parse(enabled);
            var clickable = attrs.Android("clickable");
            if (clickable != null) view.Clickable = bool.Parse(clickable);
            if (view is TextView tv)
            {
                var text = attrs.Android("text");
                if (text != null) tv.Text = Text(text);
                var hint = attrs.Android("hint");
                if (hint != null) tv.Hint = Text(hint);
            }
            if (view is CompoundButton cb && attrs.Android("checked") is string isChecked) cb.Checked = bool.Parse(isChecked);
            if (view is ImageView iv && attrs.Android("src") is string src && src.StartsWith("@")) iv.SetImageResource(IdOf(src));
            if (view is LinearLayout ll && attrs.Android("orientation") is string orientation)
                ll.Orientation = orientation == "vertical" ? Widget.Orientation.Vertical : Widget.Orientation.Horizontal;
        }

        private static string Android(XElement e, string name) => (string)e.Attribute(XName.Get(name, AndroidNs));

        private int IdOf(string reference)
        {
            var id = ResourceTable.IdOfReference(reference);
            if (id == 0) throw new InflateException($"No resource found for {reference}");
            return id;
        }

        private ViewGroup.LayoutParams LayoutParamsOf(XElement element, ViewGroup parent)
        {
            var lp = parent.GenerateLayoutParams(Size(element, "layout_width"), Size(element, "layout_height"));
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                var all = Dimension(element, "layout_margin");
                // layout_marginHorizontal and layout_marginVertical are ignored in this stub,
                // unlike Android, which reads them.
                m.SetMargins(Dimension(element, "layout_marginLeft") ?? Dimension(element, "layout_marginStart") ?? all ?? 0,
                    Dimension(element, "layout_marginTop") ?? all ?? 0,
                    Dimension(element, "layout_marginRight") ?? Dimension(element, "layout_marginEnd") ?? all ?? 0,
                    Dimension(element, "layout_marginBottom") ?? all ?? 0);
            }
            return lp;
        }

        private int Size(XElement element, string name)
        {
            var v = Android(element, name);
            // A missing layout_width or layout_height is taken as wrap_content in this stub,
            // unlike Android, which throws.
            return v switch
            {
                null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
                "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
                _ => Dimension(element, name) ?? ViewGroup.LayoutParams.WrapContent,
            };
        }

        private int? Dimension(XElement element, string name)
        {
            var v = Android(element, name);
            if (v == null) return null;
            var res = Context.Resources;
            return (int)res.ParseDimension(res.ResolveValue(v, "dimen"));
        }

        /// <summary>
        /// A layout element name to a type: bare names are Android.Widget / Android.Views classes; dotted names are matched
        /// without case against full .NET names (Java packages: androidx.x.y.Z, com.google.android.material.x.Z).
        /// </summary>
        internal static Type Resolve(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var candidates = name.Contains('.')
                ? new[] { name, name.StartsWith("com.") ? name.Substring(4) : name, name == "com.daimajia.swipe.SwipeLayout" ? "AndroidSwipeLayout.SwipeLayout" : name }
                : new[] { "Android.Widget." + name, "Android.Views." + name, "Android.Webkit." + name };
            for (var attempt = 0; attempt < 2; attempt++)
            {
                var types = Types(attempt == 1);
                foreach (var c in candidates)
                    if (types.TryGetValue(c.ToLowerInvariant(), out var t) && baseType.IsAssignableFrom(t)) return t;
            }
            return null;
        }

        private static Dictionary<string, Type> Types(bool refresh)
        {
            lock (TypesGate)
            {
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                if (_types != null && (!refresh || assemblies.Length == _assemblyCount)) return _types;
                var types = new Dictionary<string, Type>();
                foreach (var a in assemblies)
                {
                    if (a.IsDynamic) continue;
                    Type[] all;
                    try { all = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { all = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in all)
                        if (t.FullName != null && (typeof(View).IsAssignableFrom(t) || typeof(Fragment).IsAssignableFrom(t)))
                            types.TryAdd(t.FullName.Replace('+', '.').ToLowerInvariant(), t);
                }
                _assemblyCount = assemblies.Length;
                return _types = types;
            }
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message) { }
    }
}
