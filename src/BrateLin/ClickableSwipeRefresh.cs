/*
 * Two layout classes for pull-to-refresh screens. ClickableSwipeRefresh writes each touch event's
 * action to the console and otherwise behaves like a SwipeRefreshLayout.
 * FrameLayoutForSwipeRefresh reports that it can scroll vertically if it, or any of its direct
 * children, can. A SwipeRefreshLayout that wraps it therefore starts a refresh only when none of
 * those children can scroll further up.
 */
using System;
using Android.Support.V4.Content;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Content;

namespace BrateLin
{

	public class ClickableSwipeRefresh: SwipeRefreshLayout
	{
		public ClickableSwipeRefresh(Android.Content.Context context) : base(context)
		{
		}

		public ClickableSwipeRefresh(Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public override bool OnTouchEvent(Android.Views.MotionEvent e)
		{
            Console.WriteLine(e.Action);

            // Logging does not change the result; the base layout still decides whether the touch
            // is consumed.
            return base.OnTouchEvent(e);
		}
	}

    public class FrameLayoutForSwipeRefresh : Android.Widget.FrameLayout
    {
        public FrameLayoutForSwipeRefresh(Context context) : base(context)
        {
        }

        public FrameLayoutForSwipeRefresh(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayoutForSwipeRefresh(Context context, IAttributeSet attrs, int aStyles) : base(context, attrs, aStyles)
        {
        }

        /// <summary>
        /// A negative direction means up and a positive one means down. For example, a child list
        /// that has been scrolled down returns true for -1, so a pull scrolls the list instead of
        /// refreshing. Only direct children are checked, not deeper descendants.
        /// </summary>
        public override bool CanScrollVertically(int direction)
        {
            if (base.CanScrollVertically(direction))
            {
                return true;
            }

            var count = ChildCount;
            for (var i = 0; i < count; i++)
            {
                var child = GetChildAt(i);
                if (child.CanScrollVertically(direction))
                {
                    return true;
                }

            }
            return false;
        }

    }
}
