// Stand-in for Xam.Plugin.Media, Plugin.Permissions and Xam.Plugins.Vibrate: the media picker
// answers with the files the device (or a test) queued, else the person cancelled; every permission
// is granted; a vibration is recorded.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
    {
        public MediaFile(string aPath) { Path = aPath; }
        public string Path { get; private set; }
        public string AlbumPath { get { return Path; } }
        public System.IO.Stream GetStream() { return System.IO.File.OpenRead(Path); }
        public void Dispose() { }
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public bool AllowCropping { get; set; }
    }

    public class PickMediaOptions { }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions aOptions);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions aOptions = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new StandInMedia();
    }

    /// <summary>The picker: each photo taken or picked is the next file queued by the device; none queued = cancelled (null).</summary>
    public sealed class StandInMedia : IMedia
    {
        static readonly Queue<string> sAnswers = new Queue<string>();

        /// <summary>Queues the file the next take/pick answers with (null: the person cancels).</summary>
        public static void QueueAnswer(string aPath) { lock (sAnswers) sAnswers.Enqueue(aPath); }
        public static void ClearAnswers() { lock (sAnswers) sAnswers.Clear(); }

        /// <summary>How many takes or picks the app asked for.</summary>
        public static int Requests { get; private set; }

        public bool IsCameraAvailable { get { return true; } }
        public bool IsTakePhotoSupported { get { return true; } }
        public bool IsPickPhotoSupported { get { return true; } }
        public Task<bool> Initialize() { return Task.FromResult(true); }

        internal static MediaFile Next()
        {
            Requests++;
            string path = null;
            lock (sAnswers) if (sAnswers.Count > 0) path = sAnswers.Dequeue();
            return path == null ? null : new MediaFile(path);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions aOptions) { return Task.FromResult(Next()); }
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions aOptions = null) { return Task.FromResult(Next()); }
    }

    public static class IntentExtensions
    {
        /// <summary>The media file a picker activity's result names (the next queued answer).</summary>
        public static Task<MediaFile> GetMediaFileExtraAsync(this Android.Content.Intent aIntent, Android.Content.Context aContext)
        {
            var path = aIntent?.GetStringExtra("path") ?? aIntent?.Data?.Path;
            return Task.FromResult(path != null ? new MediaFile(path) : StandInMedia.Next());
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        public void OnRequestPermissionsResult(int aRequestCode, string[] aPermissions, Android.Content.PM.Permission[] aGrantResults) { }
    }
}

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan? aDuration = null);
    }
}

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static Plugin.Vibrate.Abstractions.IVibrate Current { get; } = new StandInVibrate();
    }

    /// <summary>Records each vibration (the device shows the last one).</summary>
    public sealed class StandInVibrate : Plugin.Vibrate.Abstractions.IVibrate
    {
        public static readonly List<TimeSpan> Vibrations = new List<TimeSpan>();
        public void Vibration(TimeSpan? aDuration = null) { lock (Vibrations) Vibrations.Add(aDuration ?? TimeSpan.FromMilliseconds(500)); }
    }
}
