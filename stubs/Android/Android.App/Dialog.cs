// Stand-in for Android.App.Dialog, AlertDialog(.Builder) and TimePickerDialog (Mono.Android): a
// shown dialog is kept by the device (drawn over the screen) until a button, an item or back closes it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly List<Dialog> sShowing = new List<Dialog>();

        /// <summary>The dialogs on the screen, the last one on top.</summary>
        internal static Dialog[] Showing { get { lock (sShowing) return sShowing.ToArray(); } }

        public Dialog(Context aContext) { Context = aContext; }

        public Context Context { get; private set; }
        public string Title { get; set; }
        public View ContentView { get; protected set; }
        public bool Cancelable { get; set; } = true;
        public bool IsShowing { get; private set; }

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;

        public void SetTitle(string aTitle) { Title = aTitle; }
        public void SetCancelable(bool aCancelable) { Cancelable = aCancelable; }
        public void SetContentView(View aView) { ContentView = aView; }

        public virtual void Show()
        {
            if (IsShowing) return;
            IsShowing = true;
            lock (sShowing) sShowing.Add(this);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (sShowing) sShowing.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsShowing) return;
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <summary>
        /// Hide goes through Dismiss, so it drops the dialog from Showing and raises DismissEvent;
        /// in Mono.Android, Hide only makes the dialog invisible and keeps it, with no dismiss
        /// event.
        /// </summary>
        public void Hide() { Dismiss(); }

        /// <summary>The back key on a shown dialog.</summary>
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        /// <summary>The dialog's message and buttons as the device draws them (overridden by the kinds of dialog).</summary>
        public virtual string Message { get { return null; } }
        public virtual IList<string> Buttons { get { return new string[0]; } }
        public virtual IList<string> Items { get { return new string[0]; } }

        /// <summary>The person taps a button (by its text) or an item (by its text); false if there is none.</summary>
        public virtual bool Tap(string aText) { return false; }

        internal static void DismissAll() { foreach (var d in Showing) d.Dismiss(); }
    }

    public class AlertDialog : Dialog
    {
        internal string mMessage;
        internal string[] mItems;
        internal EventHandler<DialogClickEventArgs> mItemsHandler;
        internal readonly List<(int which, string text, EventHandler<DialogClickEventArgs> handler)> mButtons =
            new List<(int, string, EventHandler<DialogClickEventArgs>)>();

        public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;

        protected internal AlertDialog(Context aContext) : base(aContext) { }

        public void SetMessage(string aMessage) { mMessage = aMessage; }
        public override string Message { get { return mMessage; } }
        public override IList<string> Buttons { get { var l = new List<string>(); foreach (var b in mButtons) l.Add(b.text); return l; } }
        public override IList<string> Items { get { return mItems ?? new string[0]; } }

        public override bool Tap(string aText)
        {
            if (mItems != null)
                for (int i = 0; i < mItems.Length; i++)
                    if (mItems[i] == aText)
                    {
                        Dismiss();
                        mItemsHandler?.Invoke(this, new DialogClickEventArgs(i));
                        return true;
                    }
            foreach (var b in mButtons)
                if (string.Equals(b.text, aText, StringComparison.OrdinalIgnoreCase))
                {
                    Dismiss();
                    b.handler?.Invoke(this, new DialogClickEventArgs(b.which));
                    return true;
                }
            return false;
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog mDialog;

            public Builder(Context aContext) { mDialog = new AlertDialog(aContext); }

            public Builder SetTitle(string aTitle) { mDialog.Title = aTitle; return this; }
            public Builder SetMessage(string aMessage) { mDialog.mMessage = aMessage; return this; }
            public Builder SetCancelable(bool aCancelable) { mDialog.Cancelable = aCancelable; return this; }
            public Builder SetView(View aView) { mDialog.ContentView = aView; return this; }
            public Builder SetPositiveButton(string aText, EventHandler<DialogClickEventArgs> aHandler) { return Button(ButtonPositive, aText, aHandler); }
            public Builder SetNegativeButton(string aText, EventHandler<DialogClickEventArgs> aHandler) { return Button(ButtonNegative, aText, aHandler); }
            public Builder SetNeutralButton(string aText, EventHandler<DialogClickEventArgs> aHandler) { return Button(ButtonNeutral, aText, aHandler); }
            public Builder SetItems(string[] aItems, EventHandler<DialogClickEventArgs> aHandler)
            {
                mDialog.mItems = aItems; mDialog.mItemsHandler = aHandler; return this;
            }

            Builder Button(int aWhich, string aText, EventHandler<DialogClickEventArgs> aHandler)
            {
                mDialog.mButtons.RemoveAll(b => b.which == aWhich);
                mDialog.mButtons.Add((aWhich, aText, aHandler));
                mDialog.mButtons.Sort((a, b) => b.which.CompareTo(a.which)); // positive, negative, neutral
                return this;
            }

            /// <summary>
            /// Create hands back the same AlertDialog every time, so later setter calls change a
            /// dialog already created; in Mono.Android, each Create call builds a new dialog.
            /// </summary>
            public AlertDialog Create() { return mDialog; }
            public AlertDialog Show() { mDialog.Show(); return mDialog; }
        }
    }

    /// <summary>A time picker dialog: the person picks a time by tapping "HH:mm" (or "Cancel").</summary>
    public class TimePickerDialog : AlertDialog
    {
        readonly IOnTimeSetListener mListener;

        /// <summary>
        /// aIs24HourView is ignored; the time is always written and tapped as "HH:mm".
        /// </summary>
        public TimePickerDialog(Context aContext, IOnTimeSetListener aListener, int aHourOfDay, int aMinute, bool aIs24HourView) : base(aContext)
        {
            mListener = aListener;
            Hour = aHourOfDay;
            Minute = aMinute;
            // The listener gets null for the TimePicker view, unlike Mono.Android, which passes
            // the dialog's picker.
            mButtons.Add((ButtonPositive, "OK", (s, e) => mListener?.OnTimeSet(null, Hour, Minute)));
            mButtons.Add((ButtonNegative, "Cancel", null));
        }

        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public override string Message { get { return "time " + Hour.ToString("00") + ":" + Minute.ToString("00") + " (tap HH:mm to set another)"; } }

        public override bool Tap(string aText)
        {
            var parts = aText.Split(':');
            if (parts.Length == 2 && int.TryParse(parts[0], out int h) && int.TryParse(parts[1], out int m))
            {
                Hour = h; Minute = m;
                Dismiss();
                mListener?.OnTimeSet(null, h, m);
                return true;
            }
            return base.Tap(aText);
        }

        public interface IOnTimeSetListener
        {
            void OnTimeSet(Android.Widget.TimePicker aView, int aHourOfDay, int aMinute);
        }
    }
}
