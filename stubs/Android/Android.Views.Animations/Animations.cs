// Stand-in for Android.Views.Animations (Mono.Android): an animation runs to its end at once;
// its AnimationStart and AnimationEnd are raised on the UI thread through the main looper.
using System;
using Android.Content;

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public Animation() { }
        public Animation(Context context, Android.Util.IAttributeSet attrs) { }

        /// <summary>The anim resource it was loaded from (0 when built in code).</summary>
        public int ResourceId { get; internal set; }
        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; } = true;
        public int RepeatCount { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

        IAnimationListener mListener;
        public void SetAnimationListener(IAnimationListener listener) { mListener = listener; }

        public void SetDuration(long durationMillis) { Duration = durationMillis; }
        /// <summary>
        /// Start and Cancel do nothing here; in Android, Cancel ends a started animation and tells
        /// its listener.
        /// </summary>
        public void Start() { }
        public void Cancel() { }
        public void Reset() { HasStarted = false; HasEnded = false; }

        internal void RunOn(View aView)
        {
            HasStarted = false; HasEnded = false;
            // Duration, StartOffset and RepeatCount are ignored and AnimationRepeat is never
            // raised: start and end come together in one posted callback.
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                HasStarted = true;
                mListener?.OnAnimationStart(this);
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                HasEnded = true;
                if (aView.Animation == this) aView.Animation = null;
                mListener?.OnAnimationEnd(this);
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
            });
        }

        public interface IAnimationListener
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; private set; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; private set; }
        }

        public class AnimationRepeatEventArgs : EventArgs
        {
            public AnimationRepeatEventArgs(Animation animation) { Animation = animation; }
            public Animation Animation { get; private set; }
        }
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// No resource is read: the result is a bare Animation with a Duration of 0, and an unknown
        /// id does not throw as it does in Android.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) { return new Animation { ResourceId = id }; }
    }
}
