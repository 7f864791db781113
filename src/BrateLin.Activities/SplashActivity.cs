/*
 * Launcher entry point that starts ProjectMainActivity as soon as it is created; NoHistory keeps
 * it off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace BrateLin.Activities
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true)]
    [IntentFilter(new[] { Android.Content.Intent.ActionMain }, Categories = new[] { Android.Content.Intent.CategoryLauncher })]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            StartActivity(typeof(ProjectMainActivity));
        }
    }
}
