// Stand-in for Android.Media (Mono.Android): ExifInterface (no orientation is recorded in files
// here), RingtoneManager and a silent MediaPlayer.
namespace Android.Media
{
    public enum Orientation { Undefined = 0, Normal = 1, Rotate180 = 3, Rotate90 = 6, Rotate270 = 8 }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        readonly string mPath;
        public ExifInterface(string aPath) { mPath = aPath; }
        /// <summary>
        /// The file is never read, so orientation is always Normal and any other tag gives the
        /// default.
        /// </summary>
        public int GetAttributeInt(string aTag, int aDefault) { return aTag == TagOrientation ? (int)Orientation.Normal : aDefault; }
    }

    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType aType)
        {
            return Android.Net.Uri.Parse("content://settings/system/" + aType.ToString().ToLowerInvariant() + "_sound");
        }
    }

    /// <summary>Plays nothing; keeps the source and whether it is playing.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        public string DataSource { get; private set; }
        public bool IsPlaying { get; private set; }
        public void SetDataSource(string aPath) { DataSource = aPath; }
        public void Prepare() { }
        public void Start() { IsPlaying = true; }
        public void Pause() { IsPlaying = false; }
        public void Stop() { IsPlaying = false; }
        public void Reset() { IsPlaying = false; DataSource = null; }
        public void Release() { IsPlaying = false; }
    }
}
