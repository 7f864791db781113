/*
 * Holds the screen-change event args and a ViewPager that reports touches. The first touch runs a
 * one-time action. A Down/Up pair less than 10 pixels apart horizontally counts as a tap and runs
 * the click action.
 */
using System;
using Android.Runtime;

namespace BrateLin
{
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class ScreenChangedEventArgs : EventArgs
    {
        public int CurrentScreen { get; set; }
        public int CurrentX { get; set; }
    }
}

namespace BrateLin
{
    /// <summary>The app's view pager: tells the page about the first touch and about a tap on the current page.</summary>
    public class SwipeableViewPager : Android.Support.V4.View.ViewPager
    {
        protected Action mOnFirstTouch;
        protected Action mOnClick;
        protected float mDownX;

        public SwipeableViewPager(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetOnFirstTouch(Action aAction)
        {
            mOnFirstTouch = aAction;
        }

        public void SetOnClick(Action aAction)
        {
            mOnClick = aAction;
        }

        public override bool OnTouchEvent(Android.Views.MotionEvent e)
        {
            if (mOnFirstTouch != null)
            {
                // Cleared before it is called, so the action runs only once.
                Action lFirst = mOnFirstTouch;
                mOnFirstTouch = null;
                lFirst();
            }

            if (e.Action == Android.Views.MotionEventActions.Down)
            {
                mDownX = e.GetX();
            }
            else if (e.Action == Android.Views.MotionEventActions.Up && Math.Abs(e.GetX() - mDownX) < 10 && mOnClick != null)
            {
                mOnClick();
            }

            // Every event still reaches the base class, so paging works whether or not a tap
            // fired.
            return base.OnTouchEvent(e);
        }
    }
}
