// Stand-in for Android.Runtime (Mono.Android): the binding attributes, handle ownership, JNIEnv
// (no Java VM: field access does nothing) and JavaCast.
using System;

namespace Android.Runtime
{
    /// <summary>Names the app's generated Resource class: [assembly: ResourceDesigner("BrateLin.Resource", IsApplication = true)].</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string aFullName) { FullName = aFullName; }
        public string FullName { get; private set; }
        public bool IsApplication { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string aName) { Name = aName; }
        public RegisterAttribute(string aName, string aSignature, string aConnector) { Name = aName; Signature = aSignature; Connector = aConnector; }
        public string Name { get; private set; }
        public string Signature { get; private set; }
        public string Connector { get; private set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
        public bool Conditional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public static class JNIEnv
    {
        public static IntPtr GetFieldID(IntPtr aClass, string aName, string aSignature) { return IntPtr.Zero; }
        public static void SetField(IntPtr aInstance, IntPtr aField, IntPtr aValue) { }
    }

    /// <summary>A Java object: Java.Lang.Object and Java.Lang.Throwable.</summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static class Extensions
    {
        /// <summary>Java's checked cast: the object itself as TResult (null stays null).</summary>
        public static TResult JavaCast<TResult>(this IJavaObject aInstance) where TResult : class, IJavaObject
        {
            return aInstance == null ? null : (TResult)(object)aInstance;
        }
    }
}
