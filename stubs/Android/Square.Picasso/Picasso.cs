// Stand-in for Square.Picasso: With(ctx).Load(url)...Into(imageView) sets the URL on the ImageView
// (ImageView.ImageUrl) without downloading; transformations are kept, never run (no bitmap).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Square.Picasso
{
    public interface ITransformation
    {
        Bitmap Transform(Bitmap source);
        string Key();
    }

    public class Picasso : Java.Lang.Object
    {
        static readonly Picasso sInstance = new Picasso();

        public static Picasso With(Context context) { return sInstance; }

        /// <summary>A request for the path; like Picasso, an empty path is refused (null loads nothing).</summary>
        public RequestCreator Load(string path)
        {
            if (path != null && path.Trim().Length == 0) throw new ArgumentException("Path must not be empty.");
            return new RequestCreator(path);
        }
    }

    public class RequestCreator : Java.Lang.Object
    {
        readonly string mPath;
        readonly List<ITransformation> mTransformations = new List<ITransformation>();

        internal RequestCreator(string path) { mPath = path; }

        public IList<ITransformation> Transformations { get { return mTransformations; } }

        public RequestCreator Fit() { return this; }
        public RequestCreator CenterInside() { return this; }
        public RequestCreator CenterCrop() { return this; }
        public RequestCreator Resize(int targetWidth, int targetHeight) { return this; }
        public RequestCreator Transform(ITransformation transformation) { mTransformations.Add(transformation); return this; }

        public void Into(ImageView target)
        {
            if (target == null) throw new ArgumentException("Target must not be null.");
            target.SetImageUrl(mPath);
        }
    }
}
