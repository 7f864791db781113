// Stand-in for Android.OS.PowerManager, Environment and SystemClock (Mono.Android).
using System;

namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags { Partial = 1, ScreenDim = 6, ScreenBright = 10, Full = 26, AcquireCausesWakeup = 0x10000000 }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>How many wake locks are held now.</summary>
        public int HeldWakeLocks { get; internal set; }

        public WakeLock NewWakeLock(WakeLockFlags aFlags, string aTag) { return new WakeLock(this, aTag); }

        public class WakeLock : Java.Lang.Object
        {
            readonly PowerManager mOwner;
            internal WakeLock(PowerManager aOwner, string aTag) { mOwner = aOwner; Tag = aTag; }
            public string Tag { get; private set; }
            public bool IsHeld { get; private set; }
            public void Acquire() { lock (mOwner) { if (!IsHeld) mOwner.HeldWakeLocks++; IsHeld = true; } }
            public void Release() { lock (mOwner) { if (IsHeld) mOwner.HeldWakeLocks--; IsHeld = false; } }
        }
    }

    /// <summary>The device's storage: a folder of this run under the machine's temp folder.</summary>
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryPictures = "Pictures";

        static readonly string sRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-sdcard-" + System.Environment.ProcessId);

        public static Java.IO.File ExternalStorageDirectory
        {
            get { System.IO.Directory.CreateDirectory(sRoot); return new Java.IO.File(sRoot); }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string aType)
        {
            var dir = System.IO.Path.Combine(sRoot, aType);
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }
    }

    public static class SystemClock
    {
        /// <summary>Milliseconds since the device booted (since the process started).</summary>
        public static long ElapsedRealtime() { return System.Environment.TickCount64; }
        public static long UptimeMillis() { return System.Environment.TickCount64; }
    }
}

namespace Android.OS
{
    /// <summary>A message for a handler: its object, sent to the handler's looper.</summary>
    public sealed class Message : Java.Lang.Object
    {
        public Handler Target { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public int What { get; set; }
        public void SendToTarget() { }
    }
}
