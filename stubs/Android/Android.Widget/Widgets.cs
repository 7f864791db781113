// Stand-in for small Android.Widget views (Mono.Android): ImageView (keeps its resource, bitmap,
// drawable or Picasso URL), ProgressBar, Scroller, TimePicker, VideoView, MediaController, Toast.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }


        /// <summary>What the image shows: a drawable resource id, a bitmap, a drawable, or a URL (Picasso).</summary>
        public int ImageResource { get; private set; }
        public Bitmap ImageBitmap { get; private set; }
        public Drawable Drawable { get; private set; }
        public string ImageUrl { get; private set; }

        public void SetImageResource(int resId) { Clear(); ImageResource = resId; }
        public void SetImageBitmap(Bitmap bm) { Clear(); ImageBitmap = bm; }
        public void SetImageDrawable(Drawable drawable) { Clear(); Drawable = drawable; }
        /// <summary>Set by Picasso's Into(): the URL it would have loaded.</summary>
        public void SetImageUrl(string url) { Clear(); ImageUrl = url; }

        void Clear() { ImageResource = 0; ImageBitmap = null; Drawable = null; ImageUrl = null; }

    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        int mProgress;
        public int Max { get; set; } = 100;
        public int Progress { get { return mProgress; } set { mProgress = Math.Max(0, Math.Min(Max, value)); } }
        public void SetProgress(int progress, bool animate) { Progress = progress; }
    }

    public class Scroller : Java.Lang.Object
    {
        public Scroller(Context context) { }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }
        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int Hour { get; set; }
        public int Minute { get; set; }
    }

    public class MediaController : FrameLayout
    {
        public MediaController(Context context) : base(context) { }
        public MediaController(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Keeps the path it was given; plays nothing.</summary>
    public class VideoView : View
    {
        public VideoView(Context context) : base(context) { }
        public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string VideoPath { get; private set; }
        public void SetVideoPath(string path) { VideoPath = path; }
        public void StopPlayback() { }
    }

    public enum ToastLength { Short = 0, Long = 1 }

    /// <summary>A toast: Show() hands it to the device (the Shown event and the Shown list).</summary>
    public class Toast : Java.Lang.Object
    {
        static readonly List<Toast> sShown = new List<Toast>();

        public Toast(Context context) { Context = context; }

        public Context Context { get; private set; }
        public string Text { get; private set; }
        public ToastLength Duration { get; set; }
        public View View { get; set; }

        /// <summary>Raised when a toast is shown (on the thread that showed it).</summary>
        public static event Action<Toast> Showing;
        /// <summary>Every toast shown in this run, oldest first (a copy).</summary>
        public static IList<Toast> Shown { get { lock (sShown) return sShown.ToArray(); } }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context) { Text = text, Duration = duration };
        }

        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) { return MakeText(context, text?.ToString(), duration); }

        public void SetText(string s) { Text = s; }

        public void Show()
        {
            lock (sShown) sShown.Add(this);
            Showing?.Invoke(this);
        }

        public void Cancel() { }
    }
}
