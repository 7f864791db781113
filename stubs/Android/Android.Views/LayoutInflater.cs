// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds views from the app's layout
// files (Resources/layout/<Name>.xml next to the app), mapping ids through the app's Resource class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>
    /// The app's resources: the constants of its Resource class (named by the assembly's
    /// [ResourceDesigner] attribute) and the files under Resources/ next to the app.
    /// </summary>
    public static class ResourceTable
    {
        static readonly object sLock = new object();
        static Dictionary<string, Dictionary<string, int>> sByName;
        static Dictionary<string, Dictionary<int, string>> sByValue;
        static Dictionary<string, string> sStrings, sColors;

        /// <summary>The folder holding layout/, drawable/, values/ ... (Resources/ next to the app).</summary>
        public static string Directory { get { return Android.Content.Res.Resources.ResourcesDirectory; } }

        /// <summary>Well-known framework ids (android:id/...).</summary>
        public static readonly Dictionary<string, int> AndroidIds = new Dictionary<string, int>
        {
            { "content", 16908290 }, { "list", 16908298 }, { "empty", 16908292 }, { "text1", 16908308 }, { "text2", 16908309 },
        };

        static bool Load()
        {
            lock (sLock)
            {
                if (sByName != null) return true;
                Type resource = Android.Content.Res.Resources.ResourceClass;
                if (resource == null) return false;
                var byName = new Dictionary<string, Dictionary<string, int>>();
                var byValue = new Dictionary<string, Dictionary<int, string>>();
                foreach (var kind in resource.GetNestedTypes())
                {
                    var names = new Dictionary<string, int>();
                    var values = new Dictionary<int, string>();
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        if (f.FieldType != typeof(int)) continue;
                        int v = (int)f.GetValue(null);
                        names[f.Name] = v;
                        if (!values.ContainsKey(v)) values[v] = f.Name;
                    }
                    byName[kind.Name] = names;
                    byValue[kind.Name] = values;
                }
                sByValue = byValue;
                sByName = byName;
                return true;
            }
        }

        /// <summary>The value of Resource.&lt;kind&gt;.&lt;name&gt; (kind: Layout, Id, Drawable, Animation, Color, ...), or null.</summary>
        public static int? Find(string kind, string name)
        {
            if (!Load()) return null;
            Dictionary<string, int> names;
            int v;
            return sByName.TryGetValue(kind, out names) && names.TryGetValue(name, out v) ? v : (int?)null;
        }

        /// <summary>The field name of the value in Resource.&lt;kind&gt;, or null.</summary>
        public static string NameOf(string kind, int value)
        {
            if (!Load()) return null;
            Dictionary<int, string> values;
            string n;
            return sByValue.TryGetValue(kind, out values) && values.TryGetValue(value, out n) ? n : null;
        }

        /// <summary>The name of a view id (Resource.Id field, or a framework id), or null.</summary>
        public static string IdName(int id)
        {
            var n = NameOf("Id", id);
            if (n != null) return n;
            foreach (var kv in AndroidIds) if (kv.Value == id) return "android:" + kv.Key;
            return null;
        }

        public static string PathOf(string folder, string fileName) { return Path.Combine(Directory, folder, fileName); }

        /// <summary>A value of res/values/*.xml: &lt;string name="x"&gt; or &lt;color name="x"&gt;.</summary>
        public static string Value(string type, string name)
        {
            lock (sLock)
            {
                if (sStrings == null)
                {
                    var strings = new Dictionary<string, string>();
                    var colors = new Dictionary<string, string>();
                    string dir = Path.Combine(Directory, "values");
                    if (System.IO.Directory.Exists(dir))
                        foreach (var file in System.IO.Directory.GetFiles(dir, "*.xml"))
                            foreach (var e in XDocument.Load(file).Root.Elements())
                            {
                                string n = (string)e.Attribute("name");
                                if (n == null) continue;
                                if (e.Name.LocalName == "string") strings[n] = e.Value;
                                else if (e.Name.LocalName == "color") colors[n] = e.Value.Trim();
                            }
                    sColors = colors;
                    sStrings = strings;
                }
                string v;
                return (type == "color" ? sColors : sStrings).TryGetValue(name, out v) ? v : null;
            }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
        static readonly string[] sPrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; private set; }

        /// <summary>
        /// Asked first for each element (as Android's Factory): returns the view for the element name, or
        /// null for the inflater's own. The default is the context when it is an IFactory (an activity
        /// that inflates &lt;fragment&gt; elements).
        /// </summary>
        public IFactory Factory { get; set; }

        public interface IFactory
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        /// <summary>
        /// A new inflater on each call, so a Factory set on one is lost on the next; Android
        /// returns the context's own inflater service.
        /// </summary>
        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        /// <summary>Builds the layout's views; attached to root (and root returned) when attachToRoot.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            string name = ResourceTable.NameOf("Layout", resource);
            // An unknown id gives InflateException here; Android's Resources throws
            // Resources.NotFoundException for it.
            if (name == null) throw new InflateException("Resource ID #0x" + resource.ToString("x") + " is not a layout of the app's Resource.Layout");
            return InflateFile(name, root, attachToRoot);
        }

        View InflateFile(string layoutName, ViewGroup root, bool attachToRoot)
        {
            string path = ResourceTable.PathOf("layout", layoutName + ".xml");
            if (!File.Exists(path)) throw new InflateException("Layout file not found: " + path);
            XElement top;
            try { top = XDocument.Load(path).Root; }
            catch (Exception e) { throw new InflateException("Binary XML file " + layoutName + ".xml: " + e.Message, e); }

            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(top, root, layoutName);
                return root;
            }

            View view = CreateView(top, root, layoutName);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        View CreateView(XElement e, ViewGroup parent, string layoutName)
        {
            var attrs = new XmlAttributeSet(e);
            View view = null;
            var factory = Factory ?? Context as IFactory;
            if (factory != null) view = factory.OnCreateView(e.Name.LocalName, Context, attrs);
            Type type = view != null ? view.GetType() : ResolveType(e.Name.LocalName);
            if (type == null) throw new InflateException("Binary XML file " + layoutName + ".xml: Error inflating class " + e.Name.LocalName
                + (e.Name.LocalName == "fragment" ? " (a <fragment> is made by the context's LayoutInflater.IFactory: its activity)" : ""));
            if (view == null)
            try
            {
                var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                view = ctor != null ? (View)ctor.Invoke(new object[] { Context, attrs })
                                    : (View)Activator.CreateInstance(type, Context);
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException("Binary XML file " + layoutName + ".xml: Error inflating class " + e.Name.LocalName, ex.InnerException);
            }
            ApplyAttributes(view, e, parent, layoutName);
            if (view is ViewGroup group) AddChildren(e, group, layoutName);
            view.OnFinishInflateInternal();
            return view;
        }

        void AddChildren(XElement e, ViewGroup parent, string layoutName)
        {
            foreach (var child in e.Elements())
            {
                string tag = child.Name.LocalName;
                // Both are skipped, unlike Android, where requestFocus focuses the parent view and
                // tag sets a keyed tag on it.
                if (tag == "requestFocus" || tag == "tag") continue;
                if (tag == "include")
                {
                    string layout = (string)child.Attribute("layout");
                    if (layout == null || !layout.StartsWith("@layout/")) throw new InflateException(layoutName + ".xml: <include /> without a valid layout reference");
                    int before = parent.ChildCount;
                    View included = InflateFile(layout.Substring("@layout/".Length), parent, false);
                    if (included == parent) continue; // a <merge>: its children are in parent already
                    ApplyAttributes(included, child, parent, layoutName, true);
                    parent.AddView(included);
                    continue;
                }
                parent.AddView(CreateView(child, parent, layoutName));
            }
        }

        /// <summary>
        /// Only the attributes read below are applied; Android's views read all their own
        /// attributes, such as padding, margins and gravity, in their constructors.
        /// </summary>
        void ApplyAttributes(View view, XElement e, ViewGroup parent, string layoutName, bool onlyGiven = false)
        {
            Func<string, string> a = n => (string)e.Attribute(XName.Get(n, AndroidNs));

            string id = a("id");
            if (id != null) view.Id = ResolveId(id, layoutName);
            string tag = a("tag");
            if (tag != null) view.Tag = ResolveText(tag);
            string vis = a("visibility");
            if (vis != null) view.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            string enabled = a("enabled");
            if (enabled != null) view.Enabled = enabled != "false";
            string clickable = a("clickable");
            if (clickable != null) view.Clickable = clickable == "true";

            string w = a("layout_width"), h = a("layout_height");
            if (w != null || h != null || !onlyGiven)
            {
                // A missing width or height falls back to wrap_content, while Android throws for a
                // layout_width or layout_height that is not supplied.
                int width = w != null ? ParseDimension(w) : view.LayoutParameters?.Width ?? ViewGroup.LayoutParams.WrapContent;
                int height = h != null ? ParseDimension(h) : view.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent;
                view.LayoutParameters = parent != null ? parent.GenerateLayoutParams(width, height) : new ViewGroup.MarginLayoutParams(width, height);
            }

            string background = a("background");
            if (background != null) view.Background = ResolveDrawable(background);

            if (view is Android.Widget.TextView text)
            {
                string t = a("text");
                if (t != null) text.Text = ResolveText(t);
                string hint = a("hint");
                if (hint != null) text.Hint = ResolveText(hint);
            }
            if (view is Android.Widget.ImageView image)
            {
                string src = a("src");
                if (src != null && src.StartsWith("@drawable/"))
                    image.SetImageResource(ResourceTable.Find("Drawable", src.Substring("@drawable/".Length)) ?? 0);
            }
            if (view is Android.Widget.LinearLayout linear)
            {
                string orientation = a("orientation");
                if (orientation != null) linear.Orientation = orientation == "vertical" ? Android.Widget.Orientation.Vertical : Android.Widget.Orientation.Horizontal;
            }
        }

        static int ResolveId(string id, string layoutName)
        {
            if (id.StartsWith("@android:id/"))
            {
                int fw;
                if (ResourceTable.AndroidIds.TryGetValue(id.Substring("@android:id/".Length), out fw)) return fw;
                throw new InflateException(layoutName + ".xml: unknown framework id " + id);
            }
            int slash = id.IndexOf('/');
            if (!id.StartsWith("@") || slash < 0) throw new InflateException(layoutName + ".xml: bad id " + id);
            string name = id.Substring(slash + 1);
            int? v = ResourceTable.Find("Id", name);
            if (v == null) throw new InflateException(layoutName + ".xml: id " + id + " is not in the app's Resource.Id");
            return v.Value;
        }

        static string ResolveText(string s)
        {
            if (s.StartsWith("@string/")) return ResourceTable.Value("string", s.Substring("@string/".Length)) ?? s;
            return s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"");
        }

        static Android.Graphics.Drawables.Drawable ResolveDrawable(string s)
        {
            if (s.StartsWith("@color/")) s = ResourceTable.Value("color", s.Substring("@color/".Length)) ?? "#00000000";
            if (s.StartsWith("#"))
            {
                try { return new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.ParseColor(s.Length == 4 ? "#" + s[1] + s[1] + s[2] + s[2] + s[3] + s[3] : s)); }
                catch (ArgumentException) { return null; }
            }
            if (!s.StartsWith("@drawable/")) return null;
            string name = s.Substring("@drawable/".Length);
            string xml = ResourceTable.PathOf("drawable", name + ".xml");
            if (File.Exists(xml))
            {
                var root = XDocument.Load(xml).Root;
                // Only a shape's solid colour is taken; other drawable XML, such as a selector,
                // ends as a ResourceDrawable, unlike Android, which builds each kind.
                if (root.Name.LocalName == "shape")
                {
                    var d = new Android.Graphics.Drawables.GradientDrawable();
                    string color = (string)root.Elements().FirstOrDefault(x => x.Name.LocalName == "solid")?.Attribute(XName.Get("color", AndroidNs));
                    if (color != null && color.StartsWith("#")) { try { d.SetColor(Android.Graphics.Color.ParseColor(color)); } catch (ArgumentException) { } }
                    return d;
                }
            }
            return new Android.Graphics.Drawables.ResourceDrawable(ResourceTable.Find("Drawable", name) ?? 0);
        }

        /// <summary>"match_parent"/"fill_parent" → -1, "wrap_content" → -2, "12dp" → pixels on the device's display.</summary>
        public static int ParseDimension(string s)
        {
            if (s == "match_parent" || s == "fill_parent") return ViewGroup.LayoutParams.MatchParent;
            if (s == "wrap_content") return ViewGroup.LayoutParams.WrapContent;
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            string[] units = { "dip", "dp", "sp", "px", "pt", "in", "mm" };
            foreach (var u in units)
                if (s.EndsWith(u))
                {
                    float v;
                    if (!float.TryParse(s.Substring(0, s.Length - u.Length), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v)) break;
                    var unit = u == "dip" || u == "dp" ? ComplexUnitType.Dip : u == "sp" ? ComplexUnitType.Sp : u == "pt" ? ComplexUnitType.Pt
                             : u == "in" ? ComplexUnitType.In : u == "mm" ? ComplexUnitType.Mm : ComplexUnitType.Px;
                    // The cast truncates, so 1.5 px gives 1; Android's complexToDimensionPixelSize
                    // rounds to the nearest pixel and gives at least 1 for a non-zero size.
                    return (int)TypedValue.ApplyDimension(unit, v, m);
                }
            return ViewGroup.LayoutParams.WrapContent;
        }

        /// <summary>An element name → view type: a simple Android name (Android.Widget/Views/Webkit), a Java
        /// support-library name (case-insensitive), or the full .NET name of a custom view.</summary>
        public static Type ResolveType(string name)
        {
            lock (sTypes)
            {
                Type t;
                if (sTypes.TryGetValue(name, out t)) return t;
                var own = typeof(View).Assembly;
                if (name.IndexOf('.') < 0)
                    t = sPrefixes.Select(p => own.GetType(p + name)).FirstOrDefault(x => x != null);
                else
                {
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic).ToArray();
                    t = assemblies.Select(x => x.GetType(name)).FirstOrDefault(x => x != null);
                    if (t == null)
                        foreach (var asm in assemblies)
                        {
                            Type[] types;
                            try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                            t = types.FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(x));
                            if (t != null) break;
                        }
                }
                if (t != null && !typeof(View).IsAssignableFrom(t)) t = null;
                if (t != null) sTypes[name] = t;
                return t;
            }
        }

        sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly List<XAttribute> mAttrs;
            public XmlAttributeSet(XElement e) { mAttrs = e.Attributes().Where(x => !x.IsNamespaceDeclaration).ToList(); }
            public int AttributeCount { get { return mAttrs.Count; } }
            public string GetAttributeName(int index) { return mAttrs[index].Name.LocalName; }
            public string GetAttributeValue(int index) { return mAttrs[index].Value; }
            public string GetAttributeValue(string namespaceUri, string name)
            {
                var x = mAttrs.FirstOrDefault(y => y.Name.LocalName == name && (namespaceUri == null || y.Name.NamespaceName == namespaceUri));
                return x?.Value;
            }
        }
    }
}
