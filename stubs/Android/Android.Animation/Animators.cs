// Stand-in for Android.Animation (Mono.Android): an animator runs to its end at once: Start()
// posts to the main looper, which sets the animated properties to their last values and raises
// AnimationStart and AnimationEnd.
using System;
using System.Reflection;

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        public long StartDelay { get; set; }
        public virtual long Duration { get; set; }
        public bool IsRunning { get; private set; }

        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public event EventHandler AnimationRepeat;

        public virtual void Start()
        {
            IsRunning = true;
            // In this stub, Duration and StartDelay are ignored and one posted step jumps to the
            // final values. Android instead waits StartDelay and then animates through
            // intermediate values over Duration.
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() =>
            {
                AnimationStart?.Invoke(this, EventArgs.Empty);
                ApplyEnd();
                IsRunning = false;
                AnimationEnd?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Cancel and End do nothing in this stub. In Android they stop a running animation and
        /// raise AnimationEnd; Cancel raises AnimationCancel first, and End first sets the final
        /// values.
        /// </summary>
        public virtual void Cancel() { }
        public virtual void End() { }

        protected virtual void ApplyEnd() { }
    }

    public class ValueAnimator : Animator
    {
        public virtual ValueAnimator SetDuration(long duration) { Duration = duration; return this; }
    }

    public class PropertyValuesHolder : Java.Lang.Object
    {
        PropertyValuesHolder(string name, float[] values) { PropertyName = name; Values = values; }
        public string PropertyName { get; private set; }
        public float[] Values { get; private set; }
        public static PropertyValuesHolder OfFloat(string propertyName, params float[] values) { return new PropertyValuesHolder(propertyName, values); }
    }

    public sealed class ObjectAnimator : ValueAnimator
    {
        PropertyValuesHolder[] mValues;

        public Java.Lang.Object Target { get; set; }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            return new ObjectAnimator { Target = target, mValues = new[] { PropertyValuesHolder.OfFloat(propertyName, values) } };
        }

        public static ObjectAnimator OfPropertyValuesHolder(Java.Lang.Object target, params PropertyValuesHolder[] values)
        {
            return new ObjectAnimator { Target = target, mValues = values };
        }

        public override ValueAnimator SetDuration(long duration) { Duration = duration; return this; }

        /// <summary>Sets each property ("alpha", "scaleX", ...) of the target to its last value.</summary>
        protected override void ApplyEnd()
        {
            if (Target == null || mValues == null) return;
            foreach (var h in mValues)
            {
                if (h.Values == null || h.Values.Length == 0 || string.IsNullOrEmpty(h.PropertyName)) continue;
                string name = char.ToUpperInvariant(h.PropertyName[0]) + h.PropertyName.Substring(1);
                PropertyInfo p = Target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.CanWrite && p.PropertyType == typeof(float)) p.SetValue(Target, h.Values[h.Values.Length - 1]);
            }
        }
    }
}
