// Stand-in for Android.App.Activity, ActivityGroup and LocalActivityManager (Mono.Android): an
// activity runs on the main looper with the lifecycle of Android; its window holds its content.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    /// <summary>Where an activity is in its lifecycle (the stand-in's bookkeeping).</summary>
    public enum ActivityState { Initializing, Created, Started, Resumed, Paused, Stopped, Destroyed }

    public class Activity : ContextWrapper, LayoutInflater.IFactory
    {
        Window mWindow;
        FragmentManager mFragmentManager;
        internal Activity mParent;
        internal string mEmbeddedId;
        internal Activity mResultTo;
        internal int mRequestCode = -1;
        internal Result mResultCode = Result.Canceled;
        internal Intent mResultData;

        /// <summary>The inflater asks the activity for a &lt;fragment&gt; element: it makes the fragment and gives its view.</summary>
        public virtual View OnCreateView(string name, Context context, Android.Util.IAttributeSet attrs)
        {
            if (name != "fragment") return null;
            const string ns = "http://schemas.android.com/apk/res/android";
            string id = attrs.GetAttributeValue(ns, "id");
            int lId = id == null ? View.NoId : Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", PackageName);
            return FragmentManager.CreateFromLayout(this, attrs.GetAttributeValue(ns, "name"), lId, attrs.GetAttributeValue(ns, "tag"), null);
        }

        public Intent Intent { get; set; }
        public ActivityState State { get; private set; }
        public bool IsFinishing { get; internal set; }
        public bool IsDestroyed { get { return State == ActivityState.Destroyed; } }
        public Activity Parent { get { return mParent; } }
        public bool IsChild { get { return mParent != null; } }
        public Application Application { get { return Application.Current; } }
        public Window Window { get { return mWindow ?? (mWindow = new Window(this)); } }
        public IWindowManager WindowManager { get { return Window.WindowManager; } }
        public LayoutInflater LayoutInflater { get { return Window.LayoutInflater; } }
        public FragmentManager FragmentManager { get { return mFragmentManager ?? (mFragmentManager = new FragmentManager(this)); } }
        public View CurrentFocus { get { return Window.CurrentFocus; } }
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; } = Android.Content.PM.ScreenOrientation.Unspecified;
        public override Context ApplicationContext { get { return Application.Current; } }

        /// <summary>The [Activity(Label)] of the class, else its name.</summary>
        public string Label
        {
            get
            {
                var a = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute));
                return a != null && !string.IsNullOrEmpty(a.Label) ? a.Label : GetType().Name;
            }
        }

        // ---- lifecycle, overridden by the app
        protected virtual void OnCreate(Bundle aSavedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent aIntent) { }
        protected virtual void OnSaveInstanceState(Bundle aOutState) { }
        protected virtual void OnActivityResult(int aRequestCode, Result aResultCode, Intent aData) { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration aNewConfig) { }
        public virtual void OnRequestPermissionsResult(int aRequestCode, string[] aPermissions, Android.Content.PM.Permission[] aGrantResults) { }
        public virtual bool OnKeyUp(Keycode aKeyCode, KeyEvent aEvent) { return false; }
        /// <summary>
        /// In this stub, Back calls OnBackPressed on key down. Android only starts tracking the key
        /// on down and calls OnBackPressed from the matching OnKeyUp, which here always returns
        /// false.
        /// </summary>
        public virtual bool OnKeyDown(Keycode aKeyCode, KeyEvent aEvent)
        {
            if (aKeyCode == Keycode.Back) { OnBackPressed(); return true; }
            return false;
        }
        public virtual void OnBackPressed() { Finish(); }

        // ---- driven by the stand-in (ActivityThread, LocalActivityManager)
        internal void Attach(Intent aIntent, Activity aParent, string aEmbeddedId)
        {
            Intent = aIntent;
            mParent = aParent;
            mEmbeddedId = aEmbeddedId;
            AttachBaseContext(aParent != null ? (Context)aParent : Application.Current);
        }

        void Dispatch(Action<Application.IActivityLifecycleCallbacks> aCall) { Application.Current.DispatchLifecycle(aCall); }

        /// <summary>
        /// Android throws SuperNotCalledException when an override of a lifecycle method such as
        /// OnCreate skips the base call. This stub never checks for that.
        /// </summary>
        internal void PerformCreate(Bundle aState) { OnCreate(aState); State = ActivityState.Created; Dispatch(c => c.OnActivityCreated(this, aState)); }
        internal void PerformStart() { OnStart(); State = ActivityState.Started; Dispatch(c => c.OnActivityStarted(this)); }
        internal void PerformRestart() { OnRestart(); }
        internal void PerformResume() { OnResume(); State = ActivityState.Resumed; Dispatch(c => c.OnActivityResumed(this)); }
        internal void PerformPause() { OnPause(); State = ActivityState.Paused; Dispatch(c => c.OnActivityPaused(this)); }
        internal void PerformStop() { OnStop(); State = ActivityState.Stopped; Dispatch(c => c.OnActivityStopped(this)); }
        internal void PerformDestroy() { OnDestroy(); State = ActivityState.Destroyed; Dispatch(c => c.OnActivityDestroyed(this)); }
        internal void PerformNewIntent(Intent aIntent) { OnNewIntent(aIntent); }
        internal void PerformActivityResult(int aRequestCode, Result aResultCode, Intent aData)
        {
            // a fragment's request is answered to the fragment (Activity.dispatchActivityResult)
            Fragment f = mResultFragment;
            mResultFragment = null;
            if (f != null) f.OnActivityResult(aRequestCode, aResultCode, aData);
            else OnActivityResult(aRequestCode, aResultCode, aData);
        }
        internal Fragment mResultFragment;

        /// <summary>Runs the lifecycle steps that bring the activity to the given state.</summary>
        internal void MoveTo(ActivityState aTarget)
        {
            for (int guard = 0; State != aTarget && guard < 10; guard++)
            {
                switch (State)
                {
                    case ActivityState.Initializing: PerformCreate(null); break;
                    case ActivityState.Created:
                        if (aTarget == ActivityState.Destroyed) PerformDestroy(); else PerformStart();
                        break;
                    case ActivityState.Started:
                        if (aTarget == ActivityState.Resumed) PerformResume();
                        else if (aTarget == ActivityState.Paused) return;
                        else PerformStop();
                        break;
                    case ActivityState.Resumed: PerformPause(); break;
                    case ActivityState.Paused:
                        if (aTarget == ActivityState.Resumed) PerformResume();
                        else if (aTarget == ActivityState.Started) return;
                        else PerformStop();
                        break;
                    case ActivityState.Stopped:
                        if (aTarget == ActivityState.Destroyed) PerformDestroy();
                        else { PerformRestart(); PerformStart(); }
                        break;
                    default: return;
                }
            }
        }

        // ---- content
        public virtual void SetContentView(int aLayoutResId) { Window.SetContentView(aLayoutResId); }
        public virtual void SetContentView(View aView) { Window.SetContentView(aView); }
        public virtual void SetContentView(View aView, ViewGroup.LayoutParams aParams) { aView.LayoutParameters = aParams; Window.SetContentView(aView); }
        public View FindViewById(int aId) { return Window.FindViewById(aId); }
        public T FindViewById<T>(int aId) where T : View { return (T)Window.FindViewById(aId); }

        public void RunOnUiThread(Action aAction)
        {
            if (Looper.MainLooper.IsCurrentThread) aAction();
            else new Handler(Looper.MainLooper).Post(aAction);
        }

        // ---- other activities
        public override void StartActivity(Intent aIntent) { ActivityThread.StartActivity(aIntent, null, -1); }
        public override void StartActivity(Type aType) { StartActivity(new Intent(this, aType)); }
        public virtual void StartActivityForResult(Intent aIntent, int aRequestCode) { ActivityThread.StartActivity(aIntent, this, aRequestCode); }
        public virtual void StartActivityForResult(Type aType, int aRequestCode) { StartActivityForResult(new Intent(this, aType), aRequestCode); }

        public void SetResult(Result aResultCode) { SetResult(aResultCode, null); }
        public void SetResult(Result aResultCode, Intent aData) { mResultCode = aResultCode; mResultData = aData; }

        /// <summary>Closes the activity; a hosted one asks its parent (which, as in Android, finishes itself).</summary>
        public virtual void Finish()
        {
            if (mParent != null) { mParent.FinishFromChild(this); return; }
            ActivityThread.Finish(this);
        }

        public virtual void FinishFromChild(Activity aChild) { Finish(); }

        /// <summary>The window's progress bar value (0-10000), as the title bar would show it.</summary>
        public int Progress { get; private set; }
        public void SetProgress(int aProgress) { Progress = aProgress; }

        /// <summary>
        /// aNonRoot is ignored here, and the task always moves and true is returned. In Android,
        /// false only moves the task when this activity is its root, and otherwise returns false.
        /// </summary>
        public bool MoveTaskToBack(bool aNonRoot) { return ActivityThread.MoveTaskToBack(); }

        public override string ToString() { return GetType().Name + (mEmbeddedId != null ? "[" + mEmbeddedId + "]" : ""); }
    }

    /// <summary>An activity that hosts other activities (started by its LocalActivityManager) in its own window.</summary>
    public class ActivityGroup : Activity
    {
        LocalActivityManager mLocalActivityManager;

        public LocalActivityManager LocalActivityManager
        {
            get { return mLocalActivityManager ?? (mLocalActivityManager = new LocalActivityManager(this, true)); }
        }

        public Activity CurrentActivity { get { return LocalActivityManager.CurrentActivity; } }

        protected override void OnResume() { base.OnResume(); LocalActivityManager.DispatchResume(); }
        protected override void OnPause() { base.OnPause(); LocalActivityManager.DispatchPause(IsFinishing); }
        protected override void OnStop() { base.OnStop(); LocalActivityManager.DispatchStop(); }
        protected override void OnDestroy() { base.OnDestroy(); LocalActivityManager.DispatchDestroy(IsFinishing); }
    }

    /// <summary>Starts activities inside a parent activity, each under an id, following the parent's state.</summary>
    public class LocalActivityManager : Java.Lang.Object
    {
        readonly Activity mParent;
        readonly List<(string id, Activity activity)> mActivities = new List<(string, Activity)>();
        ActivityState mCurState = ActivityState.Created;

        /// <summary>
        /// aSingleMode is ignored in this stub, so every hosted activity follows the parent into
        /// Resumed. In Android, single mode keeps at most one of them resumed.
        /// </summary>
        public LocalActivityManager(Activity aParent, bool aSingleMode) { mParent = aParent; }

        public Activity CurrentActivity { get; private set; }

        int IndexOf(string aId) { return mActivities.FindIndex(r => r.id == aId); }

        public Activity GetActivity(string aId) { int i = IndexOf(aId); return i < 0 ? null : mActivities[i].activity; }

        /// <summary>
        /// Starts (or keeps) the activity under the id and hands back its window. As in Android: a different
        /// class replaces the old one; SingleTop delivers the intent to the running one; the same intent
        /// (extras aside) without ClearTop keeps it as it is; otherwise it is finished and a new one started.
        /// </summary>
        public Window StartActivity(string aId, Intent aIntent)
        {
            if (aIntent.ComponentType == null) throw new ArgumentException("LocalActivityManager needs an intent naming an activity class");
            var old = GetActivity(aId);
            if (old != null)
            {
                if (old.Intent != null && old.Intent.ComponentType == aIntent.ComponentType)
                {
                    if ((aIntent.Flags & ActivityFlags.SingleTop) != 0)
                    {
                        old.Intent = aIntent;
                        old.PerformNewIntent(aIntent);
                        old.MoveTo(mCurState);
                        CurrentActivity = old;
                        return old.Window;
                    }
                    if (aIntent.FilterEquals(old.Intent) && (aIntent.Flags & ActivityFlags.ClearTop) == 0)
                    {
                        old.Intent = aIntent;
                        old.MoveTo(mCurState);
                        CurrentActivity = old;
                        return old.Window;
                    }
                }
                DestroyActivity(aId, true);
            }
            var activity = (Activity)Activator.CreateInstance(aIntent.ComponentType, true);
            activity.Attach(aIntent, mParent, aId);
            mActivities.Add((aId, activity));
            CurrentActivity = activity;
            activity.MoveTo(mCurState == ActivityState.Paused ? ActivityState.Started : mCurState);
            return activity.Window;
        }

        /// <summary>Destroys the activity under the id and hands back its window (still attached where the app put it).</summary>
        public Window DestroyActivity(string aId, bool aFinish)
        {
            int i = IndexOf(aId);
            if (i < 0) return null;
            var activity = mActivities[i].activity;
            mActivities.RemoveAt(i);
            if (aFinish) activity.IsFinishing = true;
            activity.MoveTo(ActivityState.Destroyed);
            if (CurrentActivity == activity) CurrentActivity = null;
            return activity.Window;
        }

        public void RemoveAllActivities()
        {
            foreach (var r in mActivities.ToArray()) DestroyActivity(r.id, true);
        }

        void MoveAll(ActivityState aTarget)
        {
            mCurState = aTarget;
            foreach (var r in mActivities.ToArray()) r.activity.MoveTo(aTarget);
        }

        public void DispatchResume() { MoveAll(ActivityState.Resumed); }
        public void DispatchPause(bool aFinishing) { MoveAll(ActivityState.Paused); }
        public void DispatchStop() { MoveAll(ActivityState.Stopped); }
        /// <summary>
        /// aFinishing is ignored here, and every hosted activity is destroyed with IsFinishing set.
        /// Android passes the flag through, so with false the hosted activities are not marked as
        /// finishing.
        /// </summary>
        public void DispatchDestroy(bool aFinishing) { mCurState = ActivityState.Destroyed; RemoveAllActivities(); }
    }
}
