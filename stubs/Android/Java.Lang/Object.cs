// Stand-in for Java.Lang (Mono.Android): the Java base object (with Mono.Android's implicit
// conversions from .NET values) and thread wrappers.
namespace Java.Lang
{
    public class Object : System.IDisposable, Android.Runtime.IJavaObject
    {
        public Object() { }
        protected Object(System.IntPtr aHandle, Android.Runtime.JniHandleOwnership aTransfer) { }

        public System.IntPtr Handle { get { return System.IntPtr.Zero; } }
        public virtual void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }

        // A .NET value stored where Java wants an object (Mono.Android wraps it as java.lang.String,
        // Integer, ...); ToString() gives the value's text.
        public static implicit operator Object(string aValue) { return aValue == null ? null : new String(aValue); }
        public static implicit operator Object(bool aValue) { return new BoxedValue(aValue); }
        public static implicit operator Object(char aValue) { return new BoxedValue(aValue); }
        public static implicit operator Object(int aValue) { return new BoxedValue(aValue); }
        public static implicit operator Object(long aValue) { return new BoxedValue(aValue); }
        public static implicit operator Object(float aValue) { return new BoxedValue(aValue); }
        public static implicit operator Object(double aValue) { return new BoxedValue(aValue); }
        // a Java array of objects (e.g. the Uri[] a file chooser callback receives)
        public static implicit operator Object(Object[] aValue) { return aValue == null ? null : new BoxedValue(aValue); }

        public static explicit operator string(Object aValue) { return aValue == null ? null : aValue.ToString(); }
        public static explicit operator int(Object aValue) { return System.Convert.ToInt32(((BoxedValue)aValue).Value); }
        public static explicit operator long(Object aValue) { return System.Convert.ToInt64(((BoxedValue)aValue).Value); }
        public static explicit operator bool(Object aValue) { return System.Convert.ToBoolean(((BoxedValue)aValue).Value); }
    }

    /// <summary>A .NET value (number, bool, char) wrapped as a Java object.</summary>
    public sealed class BoxedValue : Object
    {
        public readonly object Value;
        public BoxedValue(object aValue) { Value = aValue; }
        public override string ToString()
        {
            return System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        }
        public override bool Equals(object o) { return o is BoxedValue b && Equals(b.Value, Value); }
        public override int GetHashCode() { return Value == null ? 0 : Value.GetHashCode(); }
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
