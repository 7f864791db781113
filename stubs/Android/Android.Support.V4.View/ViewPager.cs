// Stand-in for Android.Support.V4.View (Xamarin.Android.Support v4): ViewPager and PagerAdapter.
// No layout pass: the pager instantiates its pages (current ± OffscreenPageLimit) through the
// adapter on the main looper after a change, or at once when the device asks for GetItemViews().
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        readonly List<DataSetObserver> mObservers = new List<DataSetObserver>();

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { return InstantiateItem((View)container, position); }
        public virtual Java.Lang.Object InstantiateItem(View container, int position) { throw new NotSupportedException("Required method instantiateItem was not overridden"); }
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { DestroyItem((View)container, position, @object); }
        public virtual void DestroyItem(View container, int position, Java.Lang.Object @object) { throw new NotSupportedException("Required method destroyItem was not overridden"); }
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual int GetItemPosition(Java.Lang.Object @object) { return PositionUnchanged; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) { return null; }

        public void RegisterDataSetObserver(DataSetObserver observer) { lock (mObservers) mObservers.Add(observer); }
        public void UnregisterDataSetObserver(DataSetObserver observer) { lock (mObservers) mObservers.Remove(observer); }
        public virtual void NotifyDataSetChanged() { DataSetObserver[] a; lock (mObservers) a = mObservers.ToArray(); foreach (var o in a) o.OnChanged(); }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter mAdapter;
        int mCurrent;
        bool mPopulatePosted;
        readonly Dictionary<int, Java.Lang.Object> mItems = new Dictionary<int, Java.Lang.Object>();
        readonly Observer mObserver;

        public ViewPager(Context context) : base(context) { mObserver = new Observer(this); }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { mObserver = new Observer(this); }
        protected ViewPager(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { mObserver = new Observer(this); }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        /// <summary>
        /// Any value is kept here, and setting it does not repopulate; ViewPager raises a value
        /// below 1 to 1 and repopulates at once when the limit changes.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get { return mAdapter; }
            set
            {
                if (mAdapter != null)
                {
                    mAdapter.UnregisterDataSetObserver(mObserver);
                    mAdapter.StartUpdate(this);
                    foreach (var kv in mItems) mAdapter.DestroyItem(this, kv.Key, kv.Value);
                    mAdapter.FinishUpdate(this);
                    mItems.Clear();
                    RemoveAllViews();
                }
                mAdapter = value;
                mCurrent = 0;
                if (mAdapter != null) { mAdapter.RegisterDataSetObserver(mObserver); SchedulePopulate(); }
            }
        }

        public int CurrentItem
        {
            get { return mCurrent; }
            set { SetCurrentItem(value, true); }
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (mAdapter == null || mAdapter.Count <= 0) return;
            item = Math.Max(0, Math.Min(item, mAdapter.Count - 1));
            if (item == mCurrent) return;
            mCurrent = item;
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            SchedulePopulate();
        }

        /// <summary>The device swipes to the next (+1) or previous (-1) page.</summary>
        public void Swipe(int direction) { SetCurrentItem(mCurrent + Math.Sign(direction), true); }

        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;
        float mDownX;

        /// <summary>A finger's drag across the pager: dragging, then settling one page on (a drag to the left shows the
        /// next page: PageSelected, then PageScrolled when it is laid out), then idle.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down) mDownX = e.GetX();
            else if (e.Action == MotionEventActions.Move) ScrollState(ScrollStateDragging);
            else if (e.Action == MotionEventActions.Up)
            {
                ScrollState(ScrollStateSettling);
                // Any nonzero horizontal difference between down and up moves one page, with no
                // touch slop, fling velocity or half-page distance as in ViewPager; a difference
                // of 0 keeps the page.
                Swipe(Math.Sign(mDownX - e.GetX()));
                Post(() => ScrollState(ScrollStateIdle));
            }
            return true;
        }

        void ScrollState(int state) { PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(state)); }

        void SchedulePopulate()
        {
            if (mPopulatePosted) return;
            mPopulatePosted = true;
            Post(() => { mPopulatePosted = false; Populate(); });
        }

        /// <summary>Instantiates the pages around the current one and destroys the others (as at layout).</summary>
        public void Populate()
        {
            var a = mAdapter;
            if (a == null) return;
            int count = a.Count;
            int from = Math.Max(0, mCurrent - OffscreenPageLimit), to = Math.Min(count - 1, mCurrent + OffscreenPageLimit);
            a.StartUpdate(this);
            foreach (var pos in mItems.Keys.ToList())
                if (pos < from || pos > to || pos >= count) { a.DestroyItem(this, pos, mItems[pos]); mItems.Remove(pos); }
            for (int i = from; i <= to; i++)
                if (!mItems.ContainsKey(i)) mItems[i] = a.InstantiateItem(this, i);
            if (mItems.TryGetValue(mCurrent, out var primary)) a.SetPrimaryItem(this, mCurrent, primary);
            a.FinishUpdate(this);
            // Raised once, with offset 0 and 0 pixels, after the pages are made; ViewPager raises
            // it again and again during a scroll with fractional offsets.
            if (count > 0) PageScrolled?.Invoke(this, new PageScrolledEventArgs(mCurrent, 0f, 0));
        }

        void DataSetChanged()
        {
            var a = mAdapter;
            if (a == null) return;
            a.StartUpdate(this);
            foreach (var pos in mItems.Keys.ToList())
            {
                int np = a.GetItemPosition(mItems[pos]);
                // Only PositionNone is acted on: a page whose new position differs from its old
                // one keeps its old key, where ViewPager moves it to the new position.
                if (np == PagerAdapter.PositionNone) { a.DestroyItem(this, pos, mItems[pos]); mItems.Remove(pos); }
            }
            a.FinishUpdate(this);
            if (mCurrent >= a.Count) mCurrent = Math.Max(0, a.Count - 1);
            SchedulePopulate();
        }

        /// <summary>The view of the page at position (the child the adapter says is its item), or null.</summary>
        public View GetPageView(int position)
        {
            if (mAdapter == null || !mItems.TryGetValue(position, out var item)) return null;
            if (item is View v && mAdapter.IsViewFromObject(v, item)) return v;
            for (int i = 0; i < ChildCount; i++) if (mAdapter.IsViewFromObject(GetChildAt(i), item)) return GetChildAt(i);
            return null;
        }

        /// <summary>The current page's view (its pages made now when they are not yet), as when the screen is drawn.</summary>
        public IList<View> GetItemViews()
        {
            if (mAdapter != null && !mItems.ContainsKey(mCurrent)) Populate();
            var v = GetPageView(mCurrent);
            return v == null ? new View[0] : new[] { v };
        }


        sealed class Observer : DataSetObserver
        {
            readonly ViewPager mPager;
            public Observer(ViewPager pager) { mPager = pager; }
            public override void OnChanged() { mPager.DataSetChanged(); }
            public override void OnInvalidated() { mPager.DataSetChanged(); }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; private set; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels; }
            public int Position { get; private set; }
            public float PositionOffset { get; private set; }
            public int PositionOffsetPixels { get; private set; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; private set; }
        }
    }
}
