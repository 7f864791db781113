// Stand-in for Android.Content.BroadcastReceiver and its [BroadcastReceiver] attribute, and the
// dialog-button types of Android.Content (Mono.Android).
using System;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context aContext, Intent aIntent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int aWhich) { Which = aWhich; }
        public int Which { get; private set; }
    }
}
