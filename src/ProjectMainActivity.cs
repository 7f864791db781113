using Android.App;

namespace BrateLin
{
    /// <summary>The app's hub activity (MainActivity's project subclass).</summary>
    public class ProjectMainActivity : Activity
    {
        public static ProjectMainActivity PINSTANCE;
    }
}
