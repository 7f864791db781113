// Stand-in for Android.Graphics.Drawables (Mono.Android): drawables keep their colour or bitmap.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public int Alpha { get; set; } = 255;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    /// <summary>A <c>&lt;shape&gt;</c> drawable.</summary>
    public class GradientDrawable : Drawable
    {
        public Color? Color { get; private set; }
        public void SetColor(int argb) { Color = new Color(argb); }
        public void SetColor(Color color) { Color = color; }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public Paint Paint { get; } = new Paint();
    }

    /// <summary>A drawable of the app's resources, known by its id.</summary>
    public class ResourceDrawable : Drawable
    {
        public ResourceDrawable(int resId) { ResourceId = resId; }
        public int ResourceId { get; private set; }
    }
}
