// Stand-in for Java.Lang (Mono.Android): the Java base object and thread wrappers.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        public System.IntPtr Handle { get { return System.IntPtr.Zero; } }
        public virtual void Dispose() { }
    }

    public class Thread : Object
    {
        readonly System.Threading.Thread mThread;
        public Thread(System.Threading.Thread aThread) { mThread = aThread; }
        public static Thread CurrentThread() { return new Thread(System.Threading.Thread.CurrentThread); }
        public override bool Equals(object o) { return o is Thread t && t.mThread == mThread; }
        public override int GetHashCode() { return mThread.GetHashCode(); }
    }
}
