// Stand-in for Android's activity manager (android.app.ActivityThread): the task's back stack,
// launching and finishing activities on the main looper, results, NoHistory, ClearTop, and the
// intents meant for other apps (share, view, pick). Driven by the app and by StandIn.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.App
{
    internal static class ActivityThread
    {
        static readonly List<Activity> sStack = new List<Activity>();
        static readonly List<Intent> sExternal = new List<Intent>();
        static (Activity to, int code)? sPendingExternal;
        static Handler sHandler;

        static Handler H { get { return sHandler ?? (sHandler = new Handler(Looper.MainLooper)); } }

        /// <summary>True while the task is behind the home screen (MoveTaskToBack).</summary>
        internal static bool InBackground { get; private set; }

        internal static Activity[] Stack { get { lock (sStack) return sStack.ToArray(); } }
        internal static Activity Top { get { lock (sStack) return sStack.LastOrDefault(); } }
        internal static Intent[] ExternalIntents { get { lock (sExternal) return sExternal.ToArray(); } }
        /// <summary>The outside activity the app started, while it is in front (until back or its answer returns to the app).</summary>
        internal static Intent ExternalInFront { get; private set; }

        internal static bool IsNoHistory(Activity a)
        {
            var attr = (ActivityAttribute)Attribute.GetCustomAttribute(a.GetType(), typeof(ActivityAttribute));
            return (attr != null && attr.NoHistory) || (a.Intent != null && (a.Intent.Flags & ActivityFlags.NoHistory) != 0);
        }

        internal static void StartActivity(Intent aIntent, Activity aResultTo, int aRequestCode)
        {
            H.Post(() => Launch(aIntent, aResultTo, aRequestCode));
        }

        static void Launch(Intent aIntent, Activity aResultTo, int aRequestCode)
        {
            var type = aIntent.ComponentType;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                // meant for another app: kept for the device to show; a result may be given back by the device
                lock (sExternal) sExternal.Add(aIntent);
                ExternalInFront = aIntent;
                sPendingExternal = aResultTo != null && aRequestCode >= 0 ? (aResultTo, aRequestCode) : ((Activity, int)?)null;
                return;
            }

            InBackground = false;
            if ((aIntent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int at = Stack.ToList().FindLastIndex(a => a.GetType() == type);
                if (at >= 0)
                {
                    foreach (var above in Stack.Skip(at + 1).Reverse()) Destroy(above);
                    var existing = Top;
                    if ((aIntent.Flags & ActivityFlags.SingleTop) != 0)
                    {
                        existing.Intent = aIntent;
                        existing.PerformNewIntent(aIntent);
                        existing.MoveTo(ActivityState.Resumed);
                        return;
                    }
                    Destroy(existing);
                }
            }

            var prev = Top;
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Attach(aIntent, null, null);
            activity.mResultTo = aResultTo;
            activity.mRequestCode = aRequestCode;
            if (prev != null && prev.State == ActivityState.Resumed) prev.PerformPause();
            lock (sStack) sStack.Add(activity);
            activity.MoveTo(ActivityState.Resumed);
            if (prev != null && prev != activity && !prev.IsDestroyed)
            {
                prev.MoveTo(ActivityState.Stopped);
                if (IsNoHistory(prev)) { prev.IsFinishing = true; Destroy(prev); }
            }
        }

        static void Destroy(Activity a)
        {
            lock (sStack) sStack.Remove(a);
            a.IsFinishing = true;
            a.MoveTo(ActivityState.Destroyed);
        }

        internal static void Finish(Activity aActivity)
        {
            aActivity.IsFinishing = true;
            H.Post(() =>
            {
                bool wasTop;
                lock (sStack)
                {
                    if (!sStack.Contains(aActivity)) return;
                    wasTop = sStack.LastOrDefault() == aActivity;
                    if (wasTop && aActivity.State == ActivityState.Resumed) aActivity.PerformPause();
                    sStack.Remove(aActivity);
                }
                var next = Top;
                if (wasTop && next != null && !InBackground)
                {
                    if (next.State == ActivityState.Stopped) { next.PerformRestart(); next.PerformStart(); }
                    DeliverResult(aActivity);
                    next.MoveTo(ActivityState.Resumed);
                }
                else DeliverResult(aActivity);
                aActivity.MoveTo(ActivityState.Destroyed);
            });
        }

        static void DeliverResult(Activity aFinished)
        {
            if (aFinished.mResultTo != null && aFinished.mRequestCode >= 0 && !aFinished.mResultTo.IsDestroyed)
                aFinished.mResultTo.PerformActivityResult(aFinished.mRequestCode, aFinished.mResultCode, aFinished.mResultData);
        }

        /// <summary>Gives the result of the last outside activity started for a result (a picker, a chooser).</summary>
        internal static bool AnswerExternal(Result aResult, Intent aData)
        {
            var pending = sPendingExternal;
            sPendingExternal = null;
            ExternalInFront = null;
            if (pending == null || pending.Value.to.IsDestroyed) return false;
            pending.Value.to.PerformActivityResult(pending.Value.code, aResult, aData);
            return true;
        }

        internal static bool MoveTaskToBack()
        {
            InBackground = true;
            var top = Top;
            if (top != null) top.MoveTo(ActivityState.Stopped);
            return true;
        }

        /// <summary>The person comes back to the app (launcher or recents): the top activity resumes.</summary>
        internal static void BringToFront()
        {
            InBackground = false;
            var top = Top;
            if (top != null) top.MoveTo(ActivityState.Resumed);
        }

        /// <summary>Delivers an intent to a broadcast receiver class (a fired alarm, a boot message).</summary>
        internal static void SendBroadcast(Intent aIntent)
        {
            var type = aIntent.ComponentType;
            if (type == null || !typeof(BroadcastReceiver).IsAssignableFrom(type)) return;
            var receiver = (BroadcastReceiver)Activator.CreateInstance(type, true);
            receiver.OnReceive(Application.Current, aIntent);
        }

        /// <summary>Forgets every activity (a fresh start of the process).</summary>
        internal static void Reset()
        {
            foreach (var a in Stack.Reverse()) { try { Destroy(a); } catch { } }
            lock (sExternal) sExternal.Clear();
            sPendingExternal = null;
            ExternalInFront = null;
            InBackground = false;
        }
    }
}
