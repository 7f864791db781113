/*
 * Picasso transformation that clips an image to a rounded rectangle. Transform paints the source
 * through a clamped BitmapShader onto a new ARGB bitmap of the same size, leaving the corners
 * transparent. It then recycles the source, as Picasso requires when a transformation returns a
 * new bitmap.
 */
using Android.Graphics;
using Square.Picasso;

namespace BrateLin
{
    public class RoundedCornersTransformation : Java.Lang.Object, ITransformation
    {
        private int mRadius;

        public RoundedCornersTransformation(int radius)
        {
            mRadius = AndroidTools.PixelsToDp(radius);
        }


        public Bitmap Transform(Bitmap source)
        {
            int width = source.Width;
            int height = source.Height;
            Bitmap bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.SetShader(new BitmapShader(source, Shader.TileMode.Clamp, Shader.TileMode.Clamp));
            drawRoundRect(canvas, paint, width, height);
            source.Recycle();
            return bitmap;
        }

        private void drawRoundRect(Canvas canvas, Paint paint, float width, float height)
        {
            canvas.DrawRoundRect(new RectF(0, 0, width, height), mRadius, mRadius, paint);
        }

        /// <summary>
        /// The radius is part of the key, so Picasso caches each radius separately.
        /// </summary>
        public string Key()
        {
            return "square(" + mRadius + ")";
        }
    }
}
