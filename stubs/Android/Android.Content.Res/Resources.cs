// Stand-in for Android.Content.Res.Resources and Configuration (Mono.Android): the app's resources
// are found through its [assembly: ResourceDesigner] class (ids by name and names by id) and the
// resource files copied next to the app (Resources/values/*.xml, Resources/layout/*.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
        public Android.Content.Res.Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class Resources : Java.Lang.Object
    {
        public static readonly Resources System = new Resources();

        static Type sResourceClass;
        static Dictionary<int, (string kind, string name)> sNames;

        readonly Configuration mConfiguration = new Configuration();
        readonly Android.Util.DisplayMetrics mMetrics = new Android.Util.DisplayMetrics
        {
            Density = 3f, ScaledDensity = 3f, DensityDpi = 480, WidthPixels = 1080, HeightPixels = 1920
        };

        public Configuration Configuration { get { return mConfiguration; } }
        public Android.Util.DisplayMetrics DisplayMetrics { get { return mMetrics; } }

        public void UpdateConfiguration(Configuration aConfiguration, Android.Util.DisplayMetrics aMetrics)
        {
            if (aConfiguration != null) { mConfiguration.FontScale = aConfiguration.FontScale; mConfiguration.Orientation = aConfiguration.Orientation; }
            if (aMetrics != null && aMetrics != mMetrics) mMetrics.ScaledDensity = aMetrics.ScaledDensity;
        }

        /// <summary>The app's generated Resource class, named by [assembly: ResourceDesigner] in a loaded assembly.</summary>
        public static Type ResourceClass
        {
            get
            {
                if (sResourceClass != null) return sResourceClass;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Android.Runtime.ResourceDesignerAttribute attr;
                    try { attr = asm.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>(); } catch { continue; }
                    if (attr != null && attr.IsApplication && asm.GetType(attr.FullName) != null)
                        return sResourceClass = asm.GetType(attr.FullName);
                }
                return null;
            }
        }

        /// <summary>The folder holding the app's resource files (Resources/ next to the app's assembly).</summary>
        public static string ResourcesDirectory
        {
            get
            {
                var cls = ResourceClass;
                string dir = cls != null ? Path.GetDirectoryName(cls.Assembly.Location) : AppContext.BaseDirectory;
                return Path.Combine(dir ?? AppContext.BaseDirectory, "Resources");
            }
        }

        static Dictionary<int, (string kind, string name)> Names
        {
            get
            {
                if (sNames != null) return sNames;
                var names = new Dictionary<int, (string, string)>();
                var cls = ResourceClass;
                if (cls == null) return names;
                foreach (var nested in cls.GetNestedTypes())
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (f.FieldType == typeof(int)) names[(int)f.GetValue(null)] = (nested.Name, f.Name);
                return sNames = names;
            }
        }

        static string KindOf(string aDefType)
        {
            switch (aDefType)
            {
                case "anim": return "Animation";
                case "bool": return "Boolean";
                default: return aDefType.Length == 0 ? aDefType : char.ToUpperInvariant(aDefType[0]) + aDefType.Substring(1);
            }
        }

        /// <summary>The id of a named resource ("id", "layout", "drawable", "anim", "bool", "color", "string"), 0 if none.</summary>
        public int GetIdentifier(string aName, string aDefType, string aDefPackage)
        {
            if (aName == null) return 0;
            int colon = aName.IndexOf(':'), slash = aName.IndexOf('/');
            if (slash >= 0) { aDefType = aName.Substring(colon + 1, slash - colon - 1); aName = aName.Substring(slash + 1); }
            string kind = KindOf(aDefType);
            foreach (var kv in Names) if (kv.Value.kind == kind && kv.Value.name == aName) return kv.Key;
            return 0;
        }

        /// <summary>The name of a resource id ("upperView"), or null when the app has none with that id.</summary>
        public string GetResourceEntryName(int aId) { return Names.TryGetValue(aId, out var n) ? n.name : null; }

        /// <summary>The kind of a resource id as its Resource class names it ("Id", "Layout", ...), or null.</summary>
        public string GetResourceTypeName(int aId) { return Names.TryGetValue(aId, out var n) ? n.kind : null; }

        public bool GetBoolean(int aId) { return string.Equals(Value("bool", aId), "true", StringComparison.OrdinalIgnoreCase); }
        public string GetString(int aId) { return Value("string", aId); }

        // the value of <aElement name="..."> in Resources/values/*.xml
        static string Value(string aElement, int aId)
        {
            string name = System.GetResourceEntryName(aId);
            var dir = Path.Combine(ResourcesDirectory, "values");
            if (name == null || !Directory.Exists(dir)) throw new NotFoundException("Resource ID #0x" + aId.ToString("x"));
            foreach (var file in Directory.GetFiles(dir, "*.xml"))
            {
                var el = XDocument.Load(file).Root.Elements(aElement).FirstOrDefault(e => (string)e.Attribute("name") == name);
                if (el != null) return el.Value.Trim();
            }
            throw new NotFoundException("Resource ID #0x" + aId.ToString("x") + " (" + name + ")");
        }

        public class NotFoundException : Exception { public NotFoundException(string aMessage) : base(aMessage) { } }
    }
}

namespace Android
{
    /// <summary>Stand-in for the platform's Android.Resource ids (android.R).</summary>
    public sealed class Resource
    {
        public sealed class Id
        {
            public const int Content = 16908290;
        }

        public sealed class Color
        {
            public const int Black = 17170444;
            public const int White = 17170443;
            public const int Transparent = 17170445;
        }
    }
}
