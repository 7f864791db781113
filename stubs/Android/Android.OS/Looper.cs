// Stand-in for Android.OS.Looper and Handler (Mono.Android): the main (UI) thread is one
// dedicated thread that runs a queue of messages, each at or after its due time.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        static Looper sMain;
        static readonly object sLock = new object();

        readonly List<(long due, long seq, Action action, object token)> mQueue = new List<(long, long, Action, object)>();
        readonly Thread mThread;
        long mSeq;
        bool mBusy;

        /// <summary>The last exception thrown by a message on this looper (the app would have crashed).</summary>
        public Exception LastError { get; internal set; }
        /// <summary>When the last message finished running (TickCount64).</summary>
        public long LastRunAt { get; private set; }

        public static Looper MainLooper
        {
            get { lock (sLock) { return sMain ?? (sMain = new Looper()); } }
        }

        public static Looper MyLooper() { return MainLooper.IsCurrentThread ? MainLooper : null; }

        Looper()
        {
            mThread = new Thread(Run) { IsBackground = true, Name = "main" };
            mThread.Start();
        }

        public Java.Lang.Thread Thread { get { return new Java.Lang.Thread(mThread); } }

        public bool IsCurrentThread { get { return System.Threading.Thread.CurrentThread == mThread; } }

        static long Now() { return System.Environment.TickCount64; }

        internal void Enqueue(Action aAction, long aDelayMs, object aToken)
        {
            lock (mQueue)
            {
                mQueue.Add((Now() + Math.Max(0, aDelayMs), mSeq++, aAction, aToken));
                mQueue.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
                Monitor.PulseAll(mQueue);
            }
        }

        internal void Remove(Action aAction, object aToken)
        {
            lock (mQueue) { mQueue.RemoveAll(m => m.token == aToken && (aAction == null || m.action == aAction)); }
        }

        void Run()
        {
            // await on the main thread comes back to it, as in Xamarin.Android
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Action next = null;
                lock (mQueue)
                {
                    while (next == null)
                    {
                        if (mQueue.Count > 0 && mQueue[0].due <= Now())
                        {
                            next = mQueue[0].action;
                            mQueue.RemoveAt(0);
                            mBusy = true;
                        }
                        else
                        {
                            Monitor.PulseAll(mQueue);
                            Monitor.Wait(mQueue, mQueue.Count > 0 ? (int)Math.Max(1, mQueue[0].due - Now()) : 100);
                        }
                    }
                }
                try { next(); }
                catch (Exception e) { LastError = e; Console.Error.WriteLine("FATAL on main thread: " + e); }
                lock (mQueue) { mBusy = false; LastRunAt = Now(); Monitor.PulseAll(mQueue); }
            }
        }

        /// <summary>Blocks (off the main thread) until no message is due now and none is running.</summary>
        public bool WaitIdle(int aTimeoutMs = 10000)
        {
            long end = Now() + aTimeoutMs;
            lock (mQueue)
            {
                while (mBusy || (mQueue.Count > 0 && mQueue[0].due <= Now()))
                {
                    if (Now() >= end) return false;
                    Monitor.Wait(mQueue, 20);
                }
                return true;
            }
        }

        /// <summary>Runs the function on the main thread and hands back its result.</summary>
        public T Invoke<T>(Func<T> aFunc)
        {
            if (IsCurrentThread) return aFunc();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() => { try { result = aFunc(); } catch (Exception e) { error = e; } finally { done.Set(); } }, 0, null);
                done.Wait();
            }
            if (error != null) throw error;
            return result;
        }

        public void Invoke(Action aAction) { Invoke<object>(() => { aAction(); return null; }); }
    }

    /// <summary>Posts continuations to the looper (Xamarin.Android's UI synchronization context).</summary>
    sealed class LooperSynchronizationContext : SynchronizationContext
    {
        readonly Looper mLooper;
        public LooperSynchronizationContext(Looper aLooper) { mLooper = aLooper; }
        public override void Post(SendOrPostCallback d, object state) { mLooper.Enqueue(() => d(state), 0, null); }
        public override void Send(SendOrPostCallback d, object state) { mLooper.Invoke(() => d(state)); }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    public class Handler
    {
        readonly Looper mLooper;

        public Handler() : this(Looper.MainLooper) { }
        /// <summary>
        /// A null looper falls back to the main one here, whereas Android's constructor throws
        /// NullPointerException for it.
        /// </summary>
        public Handler(Looper aLooper) { mLooper = aLooper ?? Looper.MainLooper; }

        public Looper Looper { get { return mLooper; } }

        public bool Post(Action aAction) { mLooper.Enqueue(aAction, 0, this); return true; }
        public bool PostDelayed(Action aAction, long aDelayMillis) { mLooper.Enqueue(aAction, aDelayMillis, this); return true; }
        public void RemoveCallbacks(Action aAction) { mLooper.Remove(aAction, this); }
        /// <summary>
        /// The token is ignored and every callback this handler posted is dropped, whereas Android,
        /// for a non-null token, drops only the callbacks and messages carrying that object.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object aToken) { mLooper.Remove(null, this); }
    }
}
