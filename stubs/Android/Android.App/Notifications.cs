// Stand-in for Android.App.AlarmManager, PendingIntent, NotificationManager and Notification
// (Mono.Android): the alarms and notifications the app gives are kept; the device fires the alarms
// that are due and opens a notification when the person taps it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.App
{
    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    [Flags]
    public enum PendingIntentFlags { None = 0, OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x8000000, Immutable = 0x4000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        enum Kind { Activity, Broadcast }
        readonly Kind mKind;

        PendingIntent(Kind aKind, int aRequestCode, Intent aIntent) { mKind = aKind; RequestCode = aRequestCode; Intent = aIntent; }

        public int RequestCode { get; private set; }
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context aContext, int aRequestCode, Intent aIntent, PendingIntentFlags aFlags)
        {
            return new PendingIntent(Kind.Activity, aRequestCode, aIntent);
        }

        public static PendingIntent GetBroadcast(Context aContext, int aRequestCode, Intent aIntent, PendingIntentFlags aFlags)
        {
            return new PendingIntent(Kind.Broadcast, aRequestCode, aIntent);
        }

        /// <summary>Same kind, request code and intent (extras aside), as Android matches pending intents.</summary>
        public bool Matches(PendingIntent aOther)
        {
            return aOther != null && aOther.mKind == mKind && aOther.RequestCode == RequestCode && aOther.Intent.FilterEquals(Intent);
        }

        /// <summary>Performs the intent: starts the activity or delivers the broadcast (on the main looper).</summary>
        public void Send()
        {
            if (mKind == Kind.Activity) ActivityThread.StartActivity(Intent, null, -1);
            else new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => ActivityThread.SendBroadcast(Intent));
        }

        public override string ToString() { return mKind + " #" + RequestCode + " " + Intent; }
    }

    public class AlarmManager : Java.Lang.Object
    {
        public const long IntervalDay = 86400000L;
        public const long IntervalHour = 3600000L;

        public sealed class Alarm
        {
            public AlarmType Type;
            /// <summary>When it fires: ms since 1970 (RTC) as the app gave it.</summary>
            public long TriggerAtMillis;
            public long IntervalMillis;
            public PendingIntent Operation;
            public override string ToString()
            {
                return DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).LocalDateTime.ToString("yyyy-MM-dd HH:mm")
                    + (IntervalMillis > 0 ? " every " + TimeSpan.FromMilliseconds(IntervalMillis) : "") + " " + Operation;
            }
        }

        readonly List<Alarm> mAlarms = new List<Alarm>();

        /// <summary>The alarms set and not yet fired or cancelled.</summary>
        public Alarm[] Alarms { get { lock (mAlarms) return mAlarms.ToArray(); } }

        void Add(AlarmType aType, long aTrigger, long aInterval, PendingIntent aOperation)
        {
            lock (mAlarms)
            {
                mAlarms.RemoveAll(a => a.Operation.Matches(aOperation));
                mAlarms.Add(new Alarm { Type = aType, TriggerAtMillis = aTrigger, IntervalMillis = aInterval, Operation = aOperation });
            }
        }

        public void Set(AlarmType aType, long aTriggerAtMillis, PendingIntent aOperation) { Add(aType, aTriggerAtMillis, 0, aOperation); }
        public void SetExact(AlarmType aType, long aTriggerAtMillis, PendingIntent aOperation) { Add(aType, aTriggerAtMillis, 0, aOperation); }
        public void SetRepeating(AlarmType aType, long aTriggerAtMillis, long aIntervalMillis, PendingIntent aOperation) { Add(aType, aTriggerAtMillis, aIntervalMillis, aOperation); }
        public void Cancel(PendingIntent aOperation) { lock (mAlarms) mAlarms.RemoveAll(a => a.Operation.Matches(aOperation)); }

        /// <summary>Fires the alarms due at the given time (ms since 1970); a repeating one is set again. Returns how many fired.</summary>
        public int FireDue(long aNowMillis)
        {
            List<Alarm> due;
            lock (mAlarms)
            {
                due = mAlarms.Where(a => a.TriggerAtMillis <= aNowMillis).ToList();
                foreach (var a in due)
                {
                    mAlarms.Remove(a);
                    if (a.IntervalMillis > 0)
                    {
                        long next = a.TriggerAtMillis;
                        while (next <= aNowMillis) next += a.IntervalMillis;
                        mAlarms.Add(new Alarm { Type = a.Type, TriggerAtMillis = next, IntervalMillis = a.IntervalMillis, Operation = a.Operation });
                    }
                }
            }
            foreach (var a in due) a.Operation.Send();
            return due.Count;
        }
    }

    [Flags]
    public enum NotificationFlags { None = 0, OngoingEvent = 2, AutoCancel = 16 }

    public class Notification : Java.Lang.Object
    {
        public Notification() { }
        public Notification(int aIcon, string aTickerText) { Icon = aIcon; TickerText = aTickerText; }

        public int Icon { get; set; }
        public string TickerText { get; set; }
        public string ContentTitle { get; set; }
        public string ContentText { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public NotificationFlags Flags { get; set; }
        public Android.Net.Uri Sound { get; set; }
        /// <summary>What opening it does when it has no intent (a push notification of the device).</summary>
        internal Action OnOpen;

        public void SetLatestEventInfo(Context aContext, string aTitle, string aText, PendingIntent aContentIntent)
        {
            ContentTitle = aTitle; ContentText = aText; ContentIntent = aContentIntent;
        }

        public override string ToString() { return (ContentTitle ?? TickerText) + (ContentText != null ? ": " + ContentText : ""); }
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly SortedDictionary<int, Notification> mShown = new SortedDictionary<int, Notification>();

        /// <summary>The notifications in the status bar, by id.</summary>
        public IDictionary<int, Notification> Shown { get { lock (mShown) return new SortedDictionary<int, Notification>(mShown); } }

        public void Notify(int aId, Notification aNotification) { lock (mShown) mShown[aId] = aNotification; }
        public void Cancel(int aId) { lock (mShown) mShown.Remove(aId); }
        public void CancelAll() { lock (mShown) mShown.Clear(); }

        /// <summary>The person taps a notification: its intent is sent; AutoCancel removes it.</summary>
        public bool Open(int aId)
        {
            Notification n;
            lock (mShown) { if (!mShown.TryGetValue(aId, out n)) return false; if ((n.Flags & NotificationFlags.AutoCancel) != 0) mShown.Remove(aId); }
            if (n.ContentIntent != null) n.ContentIntent.Send(); else n.OnOpen?.Invoke();
            return true;
        }
    }
}
