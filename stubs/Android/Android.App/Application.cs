// Stand-in for Android.App.Application (Mono.Android): the app's context and its activity
// lifecycle callbacks.
using System;
using System.Collections.Generic;

namespace Android.App
{
    public class Application : Android.Content.ContextWrapper
    {
        static Application sCurrent;
        readonly List<IActivityLifecycleCallbacks> mCallbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>The running application (one per run).</summary>
        public static Application Current { get { return sCurrent ?? (sCurrent = new Application()); } }

        /// <summary>
        /// Reading Context creates a plain Application base object on first use in this stub,
        /// whereas Android builds the app's declared Application subclass when the process starts.
        /// </summary>
        public static Android.Content.Context Context { get { return Current; } }

        public override Android.Content.Context ApplicationContext { get { return this; } }

        public virtual void OnCreate() { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks aCallback) { lock (mCallbacks) mCallbacks.Add(aCallback); }
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks aCallback) { lock (mCallbacks) mCallbacks.Remove(aCallback); }

        internal void DispatchLifecycle(Action<IActivityLifecycleCallbacks> aCall)
        {
            IActivityLifecycleCallbacks[] all;
            lock (mCallbacks) all = mCallbacks.ToArray();
            foreach (var c in all) aCall(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    /// <summary>Declares an activity (the manifest entry). The device starts the MainLauncher one and honours NoHistory.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public string Theme { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>Declares the intents a component answers.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] aActions) { Actions = aActions; }
        public string[] Actions { get; private set; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }
}
