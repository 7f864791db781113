// Stand-in for the phone (StandIn.Device): runs the app's activities on the main looper, keeps the
// task, dialogs, toasts, notifications and alarms, draws the screen as text, and takes the
// person's input. Every input runs on the UI thread and then waits for the looper to be idle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace StandIn.Device
{
    public sealed class Phone
    {
        public static Phone Current { get; } = new Phone();

        Phone()
        {
            // the phone's network indicator: the runtime's count of HTTP requests in flight
            mNetwork.InstrumentPublished = (i, l) => { if (i.Meter.Name == "System.Net.Http" && i.Name == "http.client.active_requests") l.EnableMeasurementEvents(i); };
            mNetwork.SetMeasurementEventCallback<long>((i, v, t, s) => { System.Threading.Interlocked.Add(ref mRequests, v); mNetworkAt = System.Environment.TickCount64; });
            mNetwork.Start();
        }

        readonly System.Diagnostics.Metrics.MeterListener mNetwork = new System.Diagnostics.Metrics.MeterListener();
        long mRequests, mNetworkAt;

        /// <summary>The app's assembly (where the MainLauncher activity, receivers and push extension are found).</summary>
        public Assembly App { get; private set; }

        /// <summary>How long an input waits for the UI thread to be idle.</summary>
        public int IdleTimeoutMs { get; set; } = 15000;

        /// <summary>The last exception thrown on the UI thread (the app would have crashed), or null.</summary>
        public Exception LastError { get { return Looper.MainLooper.LastError; } }

        // ---------------------------------------------------------------- start and state

        /// <summary>Starts the app: its [Activity(MainLauncher = true)] activity, as the launcher does.</summary>
        public void Start(Assembly aApp)
        {
            App = aApp;
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create); // the app's files folder, there on Android before the app starts
            LaunchMain();
            Idle();
        }

        /// <summary>A fresh install: the app's activities destroyed, its dialogs closed, its preferences cleared.</summary>
        public void Reset()
        {
            Do(() =>
            {
                foreach (var d in Dialog.Showing) d.Dismiss();
                ActivityThread.Reset();
                SharedPreferences.ClearAll();
                Looper.MainLooper.LastError = null;
                new Android.Views.InputMethods.InputMethodManager().HideSoftInputFromWindow(null, 0);
            });
        }

        internal void LaunchMain()
        {
            var type = MainLauncher ?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + App);
            var intent = new Intent(Application.Current, type).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            ActivityThread.StartActivity(intent, null, -1);
        }

        public Type MainLauncher
        {
            get
            {
                return AppTypes.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                    && ((ActivityAttribute)Attribute.GetCustomAttribute(t, typeof(ActivityAttribute)))?.MainLauncher == true);
            }
        }

        IEnumerable<Type> AppTypes
        {
            get
            {
                if (App == null) return Enumerable.Empty<Type>();
                try { return App.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            }
        }

        /// <summary>Starts an activity from an intent (as another app or the system would).</summary>
        public void StartActivity(Intent aIntent) { ActivityThread.StartActivity(aIntent, null, -1); Idle(); }

        /// <summary>The task's activities, bottom first.</summary>
        public IList<Activity> Activities { get { return ActivityThread.Stack; } }
        /// <summary>The activity on the screen (null when the app is closed).</summary>
        public Activity Top { get { return ActivityThread.Top; } }
        public bool InBackground { get { return ActivityThread.InBackground; } }
        /// <summary>The dialogs shown, the last on top.</summary>
        public IList<Dialog> Dialogs { get { return Dialog.Showing; } }
        /// <summary>Every toast shown in this run, oldest first.</summary>
        public IList<string> Toasts { get { return Toast.Shown.Select(t => t.Text).ToArray(); } }
        /// <summary>The intents meant for other apps (share, browser, pickers), oldest first.</summary>
        public IList<Intent> ExternalIntents { get { return ActivityThread.ExternalIntents; } }
        public NotificationManager NotificationManager { get { return (NotificationManager)Application.Current.GetSystemService(Context.NotificationService); } }
        public AlarmManager AlarmManager { get { return (AlarmManager)Application.Current.GetSystemService(Context.AlarmService); } }

        /// <summary>Waits until the UI thread has nothing due to run; false on timeout.</summary>
        public bool Idle() { return Looper.MainLooper.WaitIdle(IdleTimeoutMs); }

        /// <summary>Waits until no HTTP request is in flight and the UI thread has run nothing for the quiet time
        /// (answers come back through it), at most IdleTimeoutMs; false on timeout.</summary>
        public bool Settle(int aQuietMs = 500)
        {
            var end = System.Environment.TickCount64 + IdleTimeoutMs;
            while (!Idle() || System.Threading.Interlocked.Read(ref mRequests) > 0
                || System.Environment.TickCount64 - Math.Max(Looper.MainLooper.LastRunAt, mNetworkAt) < aQuietMs)
            {
                if (System.Environment.TickCount64 > end) return false;
                System.Threading.Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Waits (polling the screen) until the condition holds on the UI thread; false on timeout.</summary>
        public bool WaitFor(Func<bool> aCondition, int aTimeoutMs = 10000)
        {
            var end = System.Environment.TickCount64 + aTimeoutMs;
            while (true)
            {
                Idle();
                if (Looper.MainLooper.Invoke(aCondition)) return true;
                if (System.Environment.TickCount64 > end) return false;
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the drawn screen contains the text; false on timeout.</summary>
        public bool WaitForText(string aText, int aTimeoutMs = 10000) { return WaitFor(() => Draw().Contains(aText), aTimeoutMs); }

        /// <summary>Runs the action on the UI thread, then waits for idle.</summary>
        public void Do(Action aAction) { Looper.MainLooper.Invoke(aAction); Idle(); }
        public T Get<T>(Func<T> aFunc) { return Looper.MainLooper.Invoke(aFunc); }

        // ---------------------------------------------------------------- the screen

        /// <summary>The screen as text: the top window's shown views, then dialogs, notifications and the last toast.</summary>
        public string Screen() { Idle(); return Looper.MainLooper.Invoke(() => Draw()); }

        string Draw() { return ScreenWriter.Draw(this); }

        // ---------------------------------------------------------------- finding views

        /// <summary>
        /// The shown view named by the target: "#name" an id, "@tag" a tag, otherwise the first view whose id
        /// name, then tag, then text, then hint is the target, the top-most first as a finger reaches it (the newest
        /// dialog's views first, then the top window's, where stacked children lie the later over the earlier).
        /// </summary>
        public View Find(string aTarget) { return Looper.MainLooper.Invoke(() => FindOnUi(aTarget)); }

        internal IEnumerable<View> Roots()
        {
            foreach (var d in Dialog.Showing.Reverse()) if (d.ContentView != null) yield return d.ContentView;
            var top = Top;
            if (top != null) yield return top.Window.DecorView;
        }

        /// <summary>The shown views under the root, parents first; aTopFirst: a FrameLayout's or RelativeLayout's children,
        /// which lie over one another (the later on top), come last first.</summary>
        internal static IEnumerable<View> Shown(View aRoot, bool aTopFirst = false)
        {
            if (aRoot == null || aRoot.Visibility != ViewStates.Visible) yield break;
            yield return aRoot;
            if (aRoot is AdapterView av)
            {
                foreach (var item in av.GetItemViews()) foreach (var v in Shown(item, aTopFirst)) yield return v;
            }
            else if (aRoot is ViewGroup g)
                for (int i = 0, n = g.ChildCount; i < n; i++)
                    foreach (var v in Shown(g.GetChildAt(aTopFirst && (g is FrameLayout || g is RelativeLayout) ? n - 1 - i : i), aTopFirst)) yield return v;
        }

        internal static string IdName(View v)
        {
            if (v.Id == View.NoId || v.Id == 0) return null;
            if (v.Id == Android.Resource.Id.Content) return "content";
            return Android.Content.Res.Resources.System.GetResourceEntryName(v.Id);
        }

        View FindOnUi(string aTarget)
        {
            var all = Roots().SelectMany(r => Shown(r, true)).ToList();
            if (aTarget.StartsWith("#")) return all.FirstOrDefault(v => IdName(v) == aTarget.Substring(1));
            if (aTarget.StartsWith("@")) return all.FirstOrDefault(v => v.Tag?.ToString() == aTarget.Substring(1));
            return all.FirstOrDefault(v => IdName(v) == aTarget)
                ?? all.FirstOrDefault(v => v.Tag?.ToString() == aTarget)
                ?? all.FirstOrDefault(v => v is TextView t && t.Text == aTarget)
                ?? all.FirstOrDefault(v => v is TextView t && t.Hint == aTarget)
                ?? all.FirstOrDefault(v => v is TextView t && t.Text != null && t.Text.Trim() == aTarget.Trim());
        }

        View Need(string aTarget)
        {
            return FindOnUi(aTarget) ?? throw new InvalidOperationException("no shown view \"" + aTarget + "\" on the screen");
        }

        // ---------------------------------------------------------------- input

        /// <summary>Taps the view (by id name, tag or text): its click, or the nearest clickable parent's (none when that one is disabled).</summary>
        public void Tap(string aTarget)
        {
            Do(() =>
            {
                var v = Need(aTarget);
                if (v.Focusable) v.RequestFocus();
                for (var p = v; p != null; p = p.Parent as View)
                    if (p.HasClickHandler || p.Clickable || p is CompoundButton) { if (p.Enabled) p.PerformClick(); return; }
                v.PerformClick();
            });
        }

        /// <summary>Types the text into the view (replacing what it holds), as the person would.</summary>
        public void Type(string aTarget, string aText)
        {
            Do(() =>
            {
                var v = Need(aTarget) as TextView ?? throw new InvalidOperationException("\"" + aTarget + "\" is not a text field");
                v.RequestFocus();
                v.Text = aText;
            });
        }

        /// <summary>Presses the keyboard's action key (Done, Search...) in the text field named by the target.</summary>
        public void Enter(string aTarget)
        {
            Do(() =>
            {
                var v = Need(aTarget) as TextView ?? throw new InvalidOperationException("\"" + aTarget + "\" is not a text field");
                v.OnEditorAction(v.ImeOptions);
            });
        }

        /// <summary>The shown view named by the target, or the nearest parent of it, that is a T.</summary>
        T Holding<T>(string aTarget, string aCan) where T : View
        {
            for (View v = Need(aTarget); v != null; v = v.Parent as View) if (v is T t) return t;
            throw new InvalidOperationException("\"" + aTarget + "\" can't be " + aCan);
        }

        /// <summary>Pulls down to refresh the list named by the target (its pull-to-refresh layout).</summary>
        public void Pull(string aTarget) { Do(() => Holding<Android.Support.V4.Widget.SwipeRefreshLayout>(aTarget, "pulled to refresh").PerformRefresh()); }

        /// <summary>Swipes the view pager named by the target (or holding it): a finger's down, move and up across it,
        /// to the left (the next page) or to the right (the previous page).</summary>
        public void Swipe(string aTarget, bool aToRight = false)
        {
            Do(() =>
            {
                var pager = Holding<Android.Support.V4.View.ViewPager>(aTarget, "swiped");
                float from = aToRight ? 100 : 300, to = 400 - from;
                pager.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, from, 100));
                pager.DispatchTouchEvent(new MotionEvent(MotionEventActions.Move, 200, 100));
                pager.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, to, 100));
            });
        }

        /// <summary>Taps the item at the position of the list (or grid, spinner) named by the target (null: the first shown list).</summary>
        public void TapItem(string aList, int aPosition)
        {
            Do(() =>
            {
                var list = FindList(aList);
                if (!list.PerformItemClick(aPosition)) throw new InvalidOperationException("no item " + aPosition + " in the list");
            });
        }

        /// <summary>Taps the first item of the list whose drawn views hold the text.</summary>
        public void TapItem(string aList, string aItemText)
        {
            Do(() =>
            {
                var list = FindList(aList);
                var items = list.GetItemViews();
                for (int i = 0; i < items.Count; i++)
                    if (Shown(items[i]).Any(v => v is TextView t && t.Text != null && t.Text.Contains(aItemText)))
                    {
                        list.PerformItemClick(i);
                        return;
                    }
                throw new InvalidOperationException("no item showing \"" + aItemText + "\"");
            });
        }

        AdapterView FindList(string aList)
        {
            var v = aList == null ? Roots().SelectMany(r => Shown(r, true)).OfType<AdapterView>().FirstOrDefault() : Need(aList);
            return v as AdapterView ?? throw new InvalidOperationException("no list " + (aList ?? "on the screen"));
        }

        /// <summary>The back key: closes the outside activity in front (returning to the app, Canceled to a waiting
        /// activity), else the top dialog, else the focused view sees it before the keyboard (OnKeyPreIme),
        /// a shown keyboard takes it (hides), else it goes to the top activity.</summary>
        public void Back()
        {
            Do(() =>
            {
                if (ActivityThread.ExternalInFront != null) { ActivityThread.AnswerExternal(Result.Canceled, null); return; }
                var d = Dialog.Showing.LastOrDefault();
                if (d != null) { d.OnBackPressed(); return; }
                var top = Top;
                var key = new KeyEvent(KeyEventActions.Down, Keycode.Back);
                if (top?.CurrentFocus is View f && f.OnKeyPreIme(Keycode.Back, key)) return;
                if (Android.Views.InputMethods.InputMethodManager.IsKeyboardShown) { new Android.Views.InputMethods.InputMethodManager().HideSoftInputFromWindow(null, 0); return; }
                if (top != null) top.OnKeyDown(Keycode.Back, key);
            });
        }

        /// <summary>Taps a button (or an item) of the top dialog by its text.</summary>
        public void TapDialog(string aText)
        {
            Do(() =>
            {
                var d = Dialog.Showing.LastOrDefault() ?? throw new InvalidOperationException("no dialog is shown");
                if (!d.Tap(aText)) throw new InvalidOperationException("the dialog has no button or item \"" + aText + "\"");
            });
        }

        /// <summary>Opens the URL in the shown web view (the one named, else the last shown): its WebViewClient may take it.</summary>
        public void OpenUrl(string aUrl, string aWebView = null)
        {
            Do(() =>
            {
                var web = aWebView != null ? Need(aWebView) as Android.Webkit.WebView
                    : Roots().Reverse().SelectMany(r => Shown(r)).OfType<Android.Webkit.WebView>().LastOrDefault();
                if (web == null) throw new InvalidOperationException("no web view on the screen");
                web.OpenUrl(aUrl);
            });
        }

        /// <summary>Home: the task goes behind the home screen.</summary>
        public void Home() { Do(() => ActivityThread.MoveTaskToBack()); }

        /// <summary>The app's icon: brings the task back, or starts the app when it is closed.</summary>
        public void OpenApp() { Do(() => { if (Top == null) LaunchMain(); else ActivityThread.BringToFront(); }); }

        /// <summary>A push message arrives (Pushwoosh): the app's extension gets it; if it does not handle it, a notification is shown.</summary>
        public void Push(string aMessage, string aCustomData = null, string aHeader = null)
        {
            var msg = new Pushwoosh.Notification.PushMessage(aHeader ?? "myZALVALIN", aMessage, aCustomData);
            var extType = AppTypes.FirstOrDefault(t => typeof(Pushwoosh.Notification.NotificationServiceExtension).IsAssignableFrom(t) && !t.IsAbstract);
            var ext = extType != null ? (Pushwoosh.Notification.NotificationServiceExtension)Activator.CreateInstance(extType, true)
                : new Pushwoosh.Notification.NotificationServiceExtension();
            Do(() =>
            {
                if (ext.DeliverMessage(msg)) return;
                var n = new Notification { ContentTitle = msg.Header, ContentText = msg.Message, Flags = NotificationFlags.AutoCancel };
                n.OnOpen = () => ext.DeliverOpen(msg);
                NotificationManager.Notify(PushNotificationId++, n);
            });
        }

        int PushNotificationId = 1000;

        /// <summary>Taps the notification with the id (the newest when null).</summary>
        public void OpenNotification(int? aId = null)
        {
            Do(() =>
            {
                var shown = NotificationManager.Shown;
                if (shown.Count == 0) throw new InvalidOperationException("no notification");
                NotificationManager.Open(aId ?? shown.Keys.Max());
            });
        }

        /// <summary>Fires the alarms due at the time (now when null); returns how many fired.</summary>
        public int RunDueAlarms(DateTimeOffset? aNow = null)
        {
            long now = (aNow ?? DateTimeOffset.Now).ToUnixTimeMilliseconds();
            int n = Looper.MainLooper.Invoke(() => AlarmManager.FireDue(now));
            Idle();
            return n;
        }

        /// <summary>The phone restarts: the BOOT_COMPLETED receivers of the app get the broadcast.</summary>
        public void Boot()
        {
            foreach (var t in AppTypes.Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var filters = (IntentFilterAttribute[])Attribute.GetCustomAttributes(t, typeof(IntentFilterAttribute));
                if (filters.Any(f => f.Actions != null && f.Actions.Contains(Intent.ActionBootCompleted)))
                    Do(() => ActivityThread.SendBroadcast(new Intent(Application.Current, t).SetAction(Intent.ActionBootCompleted)));
            }
        }

        /// <summary>The person shakes the phone: two accelerometer readings 250 ms apart to the registered listeners.</summary>
        public void Shake()
        {
            var sensors = (Android.Hardware.SensorManager)Application.Current.GetSystemService(Context.SensorService);
            Do(() => sensors.Deliver(Android.Hardware.SensorType.Accelerometer, new float[] { 0f, 0f, 9.8f }));
            System.Threading.Thread.Sleep(250);
            Do(() => sensors.Deliver(Android.Hardware.SensorType.Accelerometer, new float[] { 30f, 30f, 40f }));
        }

        /// <summary>The next photo taken or picked through the media plugin is this file (null: the person cancels).</summary>
        public void QueueMedia(string aPath) { Plugin.Media.StandInMedia.QueueAnswer(aPath); }

        /// <summary>Answers the outside activity last started for a result (a picker): Ok with the file, or Canceled when null.</summary>
        public void AnswerActivity(string aPath)
        {
            Do(() =>
            {
                var data = aPath == null ? null : new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(aPath)));
                if (!ActivityThread.AnswerExternal(aPath == null ? Result.Canceled : Result.Ok, data))
                    throw new InvalidOperationException("no activity is waiting for a result");
            });
        }
    }
}
