// Stand-in for Java.Lang (Mono.Android): Throwable/Exception as .NET exceptions, Class and ICharSequence.
using System;

namespace Java.Lang
{
    public class Throwable : System.Exception, Android.Runtime.IJavaObject
    {
        public Throwable() { }
        public Throwable(string aMessage) : base(aMessage) { }
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string aMessage) : base(aMessage) { }
    }

    /// <summary>A Java class object: wraps the .NET type.</summary>
    public sealed class Class : Object
    {
        Class(Type aType) { Type = aType; }
        public Type Type { get; private set; }
        public static Class FromType(Type aType) { return new Class(aType); }
        /// <summary>
        /// Gives the .NET full type name, not the Java class name Android reports.
        /// </summary>
        public string Name { get { return Type.FullName; } }
    }

    public interface ICharSequence : Android.Runtime.IJavaObject
    {
        int Length();
        char CharAt(int aIndex);
        string ToString();
    }

    /// <summary>Java's String as an ICharSequence.</summary>
    public sealed class String : Object, ICharSequence
    {
        readonly string mValue;
        public String(string aValue) { mValue = aValue ?? ""; }
        public int Length() { return mValue.Length; }
        public char CharAt(int aIndex) { return mValue[aIndex]; }
        public override string ToString() { return mValue; }
        public override bool Equals(object o) { return o is String s && s.mValue == mValue; }
        public override int GetHashCode() { return mValue.GetHashCode(); }
    }
}
