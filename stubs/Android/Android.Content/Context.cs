// Stand-in for Android.Content.Context and Android.Content.PM (Mono.Android).
namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public virtual string PackageName { get { return "com.brateLin.myzalvalin"; } }
        public virtual Android.Content.PM.PackageManager PackageManager { get { return new Android.Content.PM.PackageManager(); } }
    }

    public class ContextWrapper : Context { }
}

namespace Android.Content.PM
{
    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName;
        public string VersionName = "1.0";
        public int VersionCode = 1;
    }

    public enum PackageInfoFlags { None = 0 }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string aPackageName, int aFlags) { return new PackageInfo { PackageName = aPackageName }; }
        public PackageInfo GetPackageInfo(string aPackageName, PackageInfoFlags aFlags) { return GetPackageInfo(aPackageName, (int)aFlags); }
    }
}
