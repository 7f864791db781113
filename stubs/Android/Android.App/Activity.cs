// Stand-in for Android.App.Activity (Mono.Android): an activity runs on the main looper.
namespace Android.App
{
    public class Activity : Android.Content.ContextWrapper
    {
        public void RunOnUiThread(System.Action aAction)
        {
            if (Android.OS.Looper.MainLooper.IsCurrentThread) aAction();
            else new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(aAction);
        }
    }
}
