// Stand-in for Android.Views input types (Mono.Android): key and motion events, action modes.
using System;

namespace Android.Views
{
    public enum Keycode { Unknown = 0, Back = 4, Num0 = 7, Num1 = 8, Num9 = 16, DpadUp = 19, DpadDown = 20, Space = 62, Enter = 66, Del = 67, Menu = 82, Search = 84 }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; private set; }
        public Keycode KeyCode { get; private set; }
        public int RepeatCount { get; set; }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, Mask = 255 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action, float x, float y) { Action = action; mX = x; mY = y; }
        readonly float mX, mY;
        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked { get { return Action; } }
        public float GetX() { return mX; }
        public float GetY() { return mY; }
        /// <summary>
        /// Raw coordinates equal the local ones in this stub, unlike Android, where RawX and RawY
        /// are on the screen.
        /// </summary>
        public float RawX { get { return mX; } }
        public float RawY { get { return mY; } }
        /// <summary>
        /// The times and metaState are dropped.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(action, x, y);
        }
        public void Recycle() { }
    }

    public enum ActionModeType { Primary = 0, Floating = 1 }

    public abstract class ActionMode : Java.Lang.Object
    {
        public interface ICallback { }
        public abstract void Finish();
    }
}
