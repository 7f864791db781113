// Stand-in for Android.Widget.EditText (Mono.Android).
namespace Android.Widget
{
    public class EditText : Java.Lang.Object
    {
        public string Text { get; set; }
    }
}
