// Stand-in for Android.Support.V4.Widget.SwipeRefreshLayout (Xamarin.Android.Support v4): keeps
// whether it is refreshing; the device's pull-to-refresh is PerformRefresh().
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler Refresh;

        public bool Refreshing { get; set; }

        /// <summary>The person pulls to refresh: Refreshing becomes true and Refresh is raised.</summary>
        public void PerformRefresh()
        {
            if (!Enabled) return;
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public void SetColorSchemeColors(params int[] colors) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public void SetProgressViewOffset(bool scale, int start, int end) { }
    }
}
