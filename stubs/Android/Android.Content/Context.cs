// Stand-in for Android.Content.Context, ContextWrapper and Android.Content.PM (Mono.Android):
// system services, shared preferences, starting activities and sending broadcasts.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string SensorService = "sensor";
        public const string VibratorService = "vibrator";
        public const string WindowService = "window";
        public const string LayoutInflaterService = "layout_inflater";
        public const string AudioService = "audio";
        public const string ConnectivityService = "connectivity";

        // one instance of each system service for the run; a name maps to the stand-in type
        static readonly Dictionary<string, string> sServiceTypes = new Dictionary<string, string>
        {
            { AlarmService, "Android.App.AlarmManager" },
            { InputMethodService, "Android.Views.InputMethods.InputMethodManager" },
            { NotificationService, "Android.App.NotificationManager" },
            { PowerService, "Android.OS.PowerManager" },
            { SensorService, "Android.Hardware.SensorManager" },
            { VibratorService, "Android.OS.Vibrator" },
        };
        static readonly Dictionary<string, Java.Lang.Object> sServices = new Dictionary<string, Java.Lang.Object>();

        public virtual string PackageName { get { return "com.brateLin.myzalvalin"; } }
        public virtual Android.Content.PM.PackageManager PackageManager { get { return new Android.Content.PM.PackageManager(); } }
        public virtual Android.Content.Res.Resources Resources { get { return Android.Content.Res.Resources.System; } }
        public virtual Context ApplicationContext { get { return Android.App.Application.Current; } }
        public virtual Context BaseContext { get { return this; } }
        public virtual Android.OS.Looper MainLooper { get { return Android.OS.Looper.MainLooper; } }

        public virtual Java.Lang.Object GetSystemService(string aName)
        {
            if (aName == LayoutInflaterService) return Android.Views.LayoutInflater.From(this);
            lock (sServices)
            {
                if (sServices.TryGetValue(aName, out var service)) return service;
                // Only the names in sServiceTypes (and the layout inflater) give a service;
                // "window", "audio" and "connectivity" give null here, unlike Mono.Android.
                if (!sServiceTypes.TryGetValue(aName, out var typeName)) return null;
                var type = typeof(Context).Assembly.GetType(typeName);
                if (type == null) return null;
                service = (Java.Lang.Object)Activator.CreateInstance(type, true);
                sServices[aName] = service;
                return service;
            }
        }

        public virtual void StartActivity(Intent aIntent) { Android.App.ActivityThread.StartActivity(aIntent, null, -1); }
        public virtual void StartActivity(Type aType) { StartActivity(new Intent(this, aType)); }
    }

    public class ContextWrapper : Context
    {
        Context mBase;
        public ContextWrapper() { }
        public ContextWrapper(Context aBase) { mBase = aBase; }
        internal void AttachBaseContext(Context aBase) { mBase = aBase; }
        /// <summary>
        /// With no base context this returns the wrapper itself; in Mono.Android it returns null.
        /// </summary>
        public override Context BaseContext { get { return mBase ?? this; } }
    }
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

    public enum Permission { Denied = -1, Granted = 0 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4 }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Any package name gets an info with version 1.0 (code 1); Mono.Android throws
        /// NameNotFoundException for a package that is not installed.
        /// </summary>
        public PackageInfo GetPackageInfo(string aPackageName, int aFlags) { return new PackageInfo { PackageName = aPackageName }; }
        public PackageInfo GetPackageInfo(string aPackageName, PackageInfoFlags aFlags) { return GetPackageInfo(aPackageName, (int)aFlags); }
    }
}
