// Stand-in for Android.Text.Style (Mono.Android): span objects kept by spannable text.
namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object { }

    public class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Android.Graphics.Color color) { ForegroundColor = color; }
        public ForegroundColorSpan(int color) { ForegroundColor = new Android.Graphics.Color(color); }
        public Android.Graphics.Color ForegroundColor { get; private set; }
    }

    public abstract class ClickableSpan : CharacterStyle
    {
        public abstract void OnClick(Android.Views.View widget);
    }
}
