// Stand-in for Android.Widget adapters and adapter views (Mono.Android). No layout pass: the
// device asks an adapter view for its item views (GetItemViews) when it draws the screen, and a
// tap on an item is PerformItemClick(position).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int GetItemViewType(int position);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> mObservers = new List<DataSetObserver>();

        protected BaseAdapter() { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) { return GetView(position, convertView, parent); }
        public virtual int GetItemViewType(int position) { return 0; }
        public virtual int ViewTypeCount { get { return 1; } }
        public virtual bool HasStableIds { get { return false; } }
        public virtual bool IsEmpty { get { return Count == 0; } }
        public virtual bool AreAllItemsEnabled() { return true; }
        public virtual bool IsEnabled(int position) { return true; }

        public void RegisterDataSetObserver(DataSetObserver observer) { lock (mObservers) mObservers.Add(observer); }
        public void UnregisterDataSetObserver(DataSetObserver observer) { lock (mObservers) mObservers.Remove(observer); }

        public virtual void NotifyDataSetChanged() { foreach (var o in Observers()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in Observers()) o.OnInvalidated(); }
        DataSetObserver[] Observers() { lock (mObservers) return mObservers.ToArray(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) { return this[position] as Java.Lang.Object; }
    }


    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetGroup(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetGroupId(int groupPosition);
        long GetChildId(int groupPosition, int childPosition);
        bool HasStableIds { get; }
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
        bool IsEmpty { get; }
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        readonly List<DataSetObserver> mObservers = new List<DataSetObserver>();

        public abstract int GroupCount { get; }
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract bool HasStableIds { get; }
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public virtual bool IsEmpty { get { return GroupCount == 0; } }

        public void RegisterDataSetObserver(DataSetObserver observer) { lock (mObservers) mObservers.Add(observer); }
        public void UnregisterDataSetObserver(DataSetObserver observer) { lock (mObservers) mObservers.Remove(observer); }
        public virtual void NotifyDataSetChanged() { DataSetObserver[] a; lock (mObservers) a = mObservers.ToArray(); foreach (var o in a) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { DataSetObserver[] a; lock (mObservers) a = mObservers.ToArray(); foreach (var o in a) o.OnInvalidated(); }
    }

    /// <summary>The base of views that show an adapter's items.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        /// <summary>The adapter, whatever its interface.</summary>
        public abstract IAdapter RawAdapter { get; }

        public int Count { get { return RawAdapter?.Count ?? 0; } }

        List<View> mItemViews = new List<View>();

        /// <summary>
        /// Asks the adapter for every item's view (GetView(position, null, this)), as when the screen
        /// is drawn; these become the view's children (as after a layout pass) and are the views
        /// PerformItemClick and the device then use. Draw these rather than the children.
        /// </summary>
        public virtual IList<View> GetItemViews()
        {
            var views = MakeItemViews();
            SetLaidOutChildren(views);
            return views.ToArray();
        }

        protected List<View> MakeItemViews()
        {
            var a = RawAdapter;
            var views = new List<View>();
            // Every item's view is made each time, always with a null convertView, whereas Android
            // makes views only for visible items and passes recycled views for reuse.
            if (a != null) for (int i = 0; i < a.Count; i++) views.Add(a.GetView(i, null, this));
            mItemViews = views;
            return views;
        }

        /// <summary>The item view last drawn for the position (drawn now if it was not).</summary>
        public View GetItemView(int position)
        {
            if (position >= mItemViews.Count) GetItemViews();
            return position >= 0 && position < mItemViews.Count ? mItemViews[position] : null;
        }

        /// <summary>A tap on the item at position: raises ItemClick.</summary>
        public virtual bool PerformItemClick(int position)
        {
            if (RawAdapter == null || position < 0 || position >= Count) return false;
            var h = ItemClick;
            if (h == null) return false;
            h(this, new ItemClickEventArgs(this, GetItemView(position), position, RawAdapter.GetItemId(position)));
            return true;
        }

        // ---- selection (spinners); ItemSelected comes after the change, on the main looper, at the next layout:
        // after what was posted with the change (a listener added in a Post still hears the first selection)
        int mSelected = InvalidPosition, mNotified = InvalidPosition;
        bool mCheckPosted;

        public int SelectedItemPosition { get { return mSelected; } }
        public long SelectedItemId { get { return RawAdapter != null && mSelected >= 0 && mSelected < Count ? RawAdapter.GetItemId(mSelected) : long.MinValue; } }
        public Java.Lang.Object SelectedItem { get { return RawAdapter != null && mSelected >= 0 && mSelected < Count ? RawAdapter.GetItem(mSelected) : null; } }

        public virtual void SetSelection(int position)
        {
            mSelected = position;
            ScheduleSelectionCheck();
        }

        protected void ResetSelection()
        {
            mSelected = Count > 0 ? 0 : InvalidPosition;
            mNotified = InvalidPosition;
            ScheduleSelectionCheck();
        }

        protected virtual bool NotifiesSelection { get { return false; } }

        void ScheduleSelectionCheck()
        {
            if (!NotifiesSelection || mCheckPosted) return;
            mCheckPosted = true;
            Post(() => Post(() =>
            {
                mCheckPosted = false;
                if (mSelected == mNotified) return;
                mNotified = mSelected;
                if (mSelected >= 0 && mSelected < Count)
                    ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetItemView(mSelected), mSelected, RawAdapter.GetItemId(mSelected)));
                else NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
            }));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; private set; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T mAdapter;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual T Adapter
        {
            get { return mAdapter; }
            set { mAdapter = value; OnAdapterChanged(); }
        }

        public override IAdapter RawAdapter { get { return mAdapter; } }

        protected virtual void OnAdapterChanged() { }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The first item scrolled to (no layout: the last position scrolled or selected).</summary>
        public int FirstVisiblePosition { get; protected set; }

        /// <summary>
        /// The offset and duration are ignored, and the first position changes at once with no
        /// animation, while Android scrolls smoothly to the offset.
        /// </summary>
        public void SmoothScrollToPositionFromTop(int position, int offset) { FirstVisiblePosition = Math.Max(0, position); }
        public void SmoothScrollToPositionFromTop(int position, int offset, int duration) { FirstVisiblePosition = Math.Max(0, position); }
        public void SetSelectionFromTop(int position, int y) { FirstVisiblePosition = Math.Max(0, position); }
        public override void SetSelection(int position) { FirstVisiblePosition = Math.Max(0, position); }
        /// <summary>
        /// Scrollability comes from the first position alone rather than pixel offsets. For
        /// example, with 3 items and FirstVisiblePosition 2, scrolling down gives false even if
        /// that item is taller than the list.
        /// </summary>
        public override bool CanScrollVertically(int direction) { return direction < 0 ? FirstVisiblePosition > 0 : FirstVisiblePosition < Count - 1; }
    }

    public class ListView : AbsListView
    {
        readonly List<View> mHeaders = new List<View>(), mFooters = new List<View>();

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int DividerHeight { get; set; }
        public int HeaderViewsCount { get { return mHeaders.Count; } }
        public int FooterViewsCount { get { return mFooters.Count; } }

        /// <summary>Header and footer views are children of the list from the start (found by id and tag).</summary>
        public void AddHeaderView(View v) { mHeaders.Add(v); SetLaidOutChildren(mHeaders.Concat(mFooters)); }
        public bool RemoveHeaderView(View v) { bool r = mHeaders.Remove(v); if (r) RemoveView(v); return r; }
        public void AddFooterView(View v) { mFooters.Add(v); SetLaidOutChildren(mHeaders.Concat(mFooters)); }
        public bool RemoveFooterView(View v) { bool r = mFooters.Remove(v); if (r) RemoveView(v); return r; }

        /// <summary>The header views, the adapter's item views, then the footer views (positions count headers, as on Android).</summary>
        public override IList<View> GetItemViews() { return Lay(MakeItemViews()); }

        protected IList<View> Lay(IEnumerable<View> items)
        {
            var all = mHeaders.Concat(items).Concat(mFooters).ToArray();
            SetLaidOutChildren(all);
            return all;
        }

        public override bool PerformItemClick(int position) { return base.PerformItemClick(position - mHeaders.Count); }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter mAdapter;
        readonly HashSet<int> mExpanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ExpandableListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IExpandableListAdapter ExpandableListAdapter { get { return mAdapter; } }
        public void SetAdapter(IExpandableListAdapter adapter) { mAdapter = adapter; mExpanded.Clear(); }

        public bool ExpandGroup(int groupPos) { return mExpanded.Add(groupPos); }
        public bool ExpandGroup(int groupPos, bool animate) { return ExpandGroup(groupPos); }

        /// <summary>Each group's view, followed by its children's views when it is expanded.</summary>
        public override IList<View> GetItemViews()
        {
            var views = new List<View>();
            if (mAdapter == null) return Lay(views);
            for (int g = 0; g < mAdapter.GroupCount; g++)
            {
                bool open = mExpanded.Contains(g);
                views.Add(mAdapter.GetGroupView(g, open, null, this));
                if (!mExpanded.Contains(g)) continue; // (the adapter may expand it while making its view)
                int n = mAdapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++) views.Add(mAdapter.GetChildView(g, c, c == n - 1, null, this));
            }
            return Lay(views);
        }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>
    /// A spinner shows its selected item (SelectedView); its choices are the drop-down views
    /// (GetItemViews); PerformItemClick selects one. ItemSelected follows a change of selection on
    /// the main looper (including the first item when an adapter is set), as on Android.
    /// </summary>
    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected override bool NotifiesSelection { get { return true; } }
        protected override void OnAdapterChanged() { ResetSelection(); }

        public View SelectedView
        {
            // Each read asks the adapter for a new view, whereas Android returns the one view
            // already shown for the selected item.
            get { return Adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < Count ? Adapter.GetView(SelectedItemPosition, null, this) : null; }
        }

        public override IList<View> GetItemViews()
        {
            var views = new List<View>();
            if (Adapter != null) for (int i = 0; i < Adapter.Count; i++) views.Add(Adapter.GetDropDownView(i, null, this));
            return views;
        }

        public void SetSelection(int position, bool animate) { SetSelection(position); }

        public override bool PerformItemClick(int position)
        {
            if (position < 0 || position >= Count) return false;
            SetSelection(position);
            return true;
        }
    }
}
