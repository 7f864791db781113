// Stand-in for Android.Text.Method (Mono.Android): movement methods a TextView keeps.
namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod { }
}
