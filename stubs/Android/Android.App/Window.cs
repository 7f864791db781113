// Stand-in for Android.Views.Window, IWindowManager and Display (Mono.Android), kept with the
// activities: an activity's window; its DecorView is the content frame (id Android.Resource.Id.Content).
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// Window is concrete here; in Mono.Android it is abstract.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        readonly Context mContext;
        View mDecor;

        public Window(Context aContext) { mContext = aContext; }

        public Context Context { get { return mContext; } }

        /// <summary>The window's top view: the frame holding the content set with SetContentView.</summary>
        public View DecorView
        {
            get { return mDecor ?? (mDecor = new Android.Widget.FrameLayout(mContext) { Id = Android.Resource.Id.Content }); }
        }

        public LayoutInflater LayoutInflater { get { return LayoutInflater.From(mContext); } }
        public IWindowManager WindowManager { get { return Display.WindowManagerInstance; } }
        public View CurrentFocus { get { return DecorView.FindFocus(); } }

        public void SetContentView(int aLayoutResId)
        {
            var decor = (ViewGroup)DecorView;
            decor.RemoveAllViews();
            LayoutInflater.Inflate(aLayoutResId, decor, true);
        }

        public void SetContentView(View aView)
        {
            var decor = (ViewGroup)DecorView;
            decor.RemoveAllViews();
            decor.AddView(aView);
        }

        public View FindViewById(int aId) { return DecorView.FindViewById(aId); }
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    /// <summary>The phone's screen: 1080 x 1920 pixels at density 3 (as Resources.DisplayMetrics).</summary>
    public class Display : Java.Lang.Object
    {
        sealed class Manager : IWindowManager { public Display DefaultDisplay { get; } = new Display(); }
        internal static readonly IWindowManager WindowManagerInstance = new Manager();

        public int Width { get { return Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels; } }
        public int Height { get { return Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels; } }

        public void GetMetrics(Android.Util.DisplayMetrics aOutMetrics)
        {
            var m = Android.Content.Res.Resources.System.DisplayMetrics;
            aOutMetrics.Density = m.Density;
            aOutMetrics.ScaledDensity = m.ScaledDensity;
            aOutMetrics.DensityDpi = m.DensityDpi;
            aOutMetrics.WidthPixels = m.WidthPixels;
            aOutMetrics.HeightPixels = m.HeightPixels;
        }
    }
}
