// Stand-in for the Pushwoosh Xamarin binding: registration answers with a token; a push message
// is delivered by the device to the app's NotificationServiceExtension subclass.
using System;
using Android.OS;

namespace Pushwoosh.Exception
{
    public class PushwooshException : Java.Lang.Exception
    {
        public PushwooshException(string aMessage) : base(aMessage) { }
    }
}

namespace Pushwoosh.Function
{
    public sealed class Result : Java.Lang.Object
    {
        internal Result(Java.Lang.Object aData, Pushwoosh.Exception.PushwooshException aException) { Data = aData; Exception = aException; }
        public bool IsSuccess { get { return Exception == null; } }
        public Java.Lang.Object Data { get; private set; }
        public Pushwoosh.Exception.PushwooshException Exception { get; private set; }
    }

    public interface ICallback : Android.Runtime.IJavaObject
    {
        void Process(Result aResult);
    }
}

namespace Pushwoosh
{
    public sealed class PushNotificationsManager : Java.Lang.Object
    {
        public static PushNotificationsManager Instance { get; } = new PushNotificationsManager();

        /// <summary>The token the next registration gives (the device may set another; null makes registration fail).</summary>
        public static string Token { get; set; } = "standin-push-token-0001";

        public bool Registered { get; private set; }

        public void RegisterForPushNotifications(Pushwoosh.Function.ICallback aCallback)
        {
            string token = Token;
            Registered = token != null;
            new Handler(Looper.MainLooper).Post(() => aCallback?.Process(token != null
                ? new Pushwoosh.Function.Result(token, null)
                : new Pushwoosh.Function.Result(null, new Pushwoosh.Exception.PushwooshException("registration failed"))));
        }

        public void RegisterForPushNotifications() { RegisterForPushNotifications(null); }
        public string PushToken { get { return Registered ? Token : null; } }
    }
}

namespace Pushwoosh.Notification
{
    public class PushMessage : Java.Lang.Object
    {
        public PushMessage(string aHeader, string aMessage, string aCustomData) { Header = aHeader; Message = aMessage; CustomData = aCustomData; }
        public string Header { get; private set; }
        public string Message { get; private set; }
        public string CustomData { get; private set; }

        public string ToJson()
        {
            return new System.Text.StringBuilder("{\"header\":").Append(Q(Header)).Append(",\"message\":").Append(Q(Message))
                .Append(",\"userdata\":").Append(Q(CustomData)).Append('}').ToString();
        }

        static string Q(string s) { return s == null ? "null" : System.Text.Json.JsonSerializer.Serialize(s); }
    }

    /// <summary>The app's hook for push messages. The device delivers a message to the app's subclass.</summary>
    public class NotificationServiceExtension : Java.Lang.Object
    {
        public Android.Content.Context ApplicationContext { get { return Android.App.Application.Current; } }

        /// <summary>True when an activity of the app is shown and resumed.</summary>
        public bool IsAppOnForeground
        {
            get
            {
                var top = Android.App.ActivityThread.Top;
                return top != null && !Android.App.ActivityThread.InBackground && top.State == Android.App.ActivityState.Resumed;
            }
        }

        /// <summary>Return true when the app handled the message; otherwise a notification is shown.</summary>
        protected virtual bool OnMessageReceived(PushMessage aMessage) { return false; }

        /// <summary>The person opened the notification: brings the app to the front (the launcher activity if none runs),
        /// queued as a start is: the activity resumes after the caller returns.</summary>
        protected virtual void StartActivityForPushMessage(PushMessage aMessage)
        {
            if (Android.App.ActivityThread.Top != null) new Handler(Looper.MainLooper).Post(Android.App.ActivityThread.BringToFront);
            else StandIn.Device.Phone.Current.LaunchMain();
        }

        internal bool DeliverMessage(PushMessage aMessage) { return OnMessageReceived(aMessage); }
        internal void DeliverOpen(PushMessage aMessage) { StartActivityForPushMessage(aMessage); }
    }
}
