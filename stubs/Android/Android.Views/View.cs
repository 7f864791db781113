// Stand-in for Android.Views.View and ViewGroup (Mono.Android): a view keeps its id, tag,
// visibility, layout params, colours and children; events are raised by Perform*/Dispatch*.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Top = 48, Right = 5, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613, FillHorizontal = 7, FillVertical = 112, Fill = 119 }

    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }

    public interface IViewParent
    {
        IViewParent Parent { get; }
        void RequestDisallowInterceptTouchEvent(bool aDisallowIntercept);
        void RequestLayout();
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        /// <summary>
        /// One focused view for the whole process, unlike Android, where each window keeps its own
        /// focus.
        /// </summary>
        static View sFocused;

        readonly Context mContext;
        ViewStates mVisibility = ViewStates.Visible;
        Java.Lang.Object mTag;
        IOnClickListener mClickListener;

        public View(Context context) { mContext = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Context Context { get { return mContext; } }

        public int Id { get; set; } = NoId;
        public virtual Java.Lang.Object Tag { get { return mTag; } set { mTag = value; } }

        public virtual ViewStates Visibility
        {
            get { return mVisibility; }
            set { mVisibility = value; }
        }

        /// <summary>Visible itself and through all its parents.</summary>
        public bool IsShown
        {
            get
            {
                // A view with no parent counts as shown; Android's IsShown is false for a view not
                // attached to a window.
                for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false;
                return true;
            }
        }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public View RootView { get { View v = this; while (v.Parent is View p) v = p; return v; } }

        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool Selected { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }

        public float Alpha { get; set; } = 1f;
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float X { get { return Left + TranslationX; } set { TranslationX = value - Left; } }
        public float Y { get { return Top + TranslationY; } set { TranslationY = value - Top; } }

        // No layout pass: sizes are those of the layout params when they are exact.
        public int Left { get; set; }
        public int Top { get; set; }
        /// <summary>
        /// Without a layout pass, wrap_content and match_parent give 0 here, unlike Android, where
        /// Width is the laid-out size.
        /// </summary>
        public int Width { get { return LayoutParameters != null && LayoutParameters.Width > 0 ? LayoutParameters.Width : 0; } }
        public int Height { get { return LayoutParameters != null && LayoutParameters.Height > 0 ? LayoutParameters.Height : 0; } }
        public int MeasuredWidth { get { return Width; } }
        public int MeasuredHeight { get { return Height; } }
        public int Right { get { return Left + Width; } }
        public int Bottom { get { return Top + Height; } }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }

        public Drawable Background { get; set; }
        public int BackgroundResource { get; private set; }
        public virtual void SetBackgroundColor(Android.Graphics.Color color) { Background = new ColorDrawable(color); }
        /// <summary>
        /// The resource is not loaded: any id gives an empty GradientDrawable, unlike Android,
        /// which sets that resource's drawable.
        /// </summary>
        public virtual void SetBackgroundResource(int resid) { BackgroundResource = resid; Background = new GradientDrawable(); }

        /// <summary>
        /// The root view stands in for the token, so it is never null; Android gives null for a
        /// view not attached to a window.
        /// </summary>
        public Java.Lang.Object WindowToken { get { return RootView; } }
        public Java.Lang.Object ApplicationWindowToken { get { return RootView; } }

        public Android.Views.Animations.Animation Animation { get; set; }

        // ---- events
        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener l) { mClickListener = l; if (l != null) Clickable = true; }

        public virtual bool PerformClick()
        {
            bool handled = false;
            // Both the listener and the Click handlers run; in Xamarin.Android, Click is carried
            // by the view's one OnClickListener, so each replaces the other.
            if (mClickListener != null) { mClickListener.OnClick(this); handled = true; }
            if (Click != null) { Click(this, EventArgs.Empty); handled = true; }
            return handled;
        }

        public bool HasClickHandler { get { return Click != null || mClickListener != null; } }

        public virtual bool PerformLongClick()
        {
            if (LongClick == null) return false;
            var e = new LongClickEventArgs(true);
            LongClick(this, e);
            return e.Handled;
        }

        /// <summary>A touch goes to the Touch handlers, then to OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            // Touch handlers run even on a disabled view; Android calls the touch listener only
            // when the view is enabled.
            if (Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled) return true;
            }
            return OnTouchEvent(e);
        }

        /// <summary>A tapped view that is clickable (or has click handlers) is clicked on the up.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            // Neither Enabled nor an earlier Down is checked; Android clicks only an enabled view
            // that was pressed, and a disabled clickable view takes the touch without a click.
            if (e.Action == MotionEventActions.Up && (Clickable || HasClickHandler)) { PerformClick(); return true; }
            return Clickable || HasClickHandler;
        }

        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (KeyPress != null)
            {
                var args = new KeyEventArgs(true, e.KeyCode, e);
                KeyPress(this, args);
                if (args.Handled) return true;
            }
            // Multiple, too, goes to OnKeyUp; Android sends it to OnKeyMultiple.
            return e.Action == KeyEventActions.Down ? OnKeyDown(e.KeyCode, e) : OnKeyUp(e.KeyCode, e);
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool OnKeyLongPress(Keycode keyCode, KeyEvent e) { return false; }
        public virtual bool OnKeyPreIme(Keycode keyCode, KeyEvent e) { return false; }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }
        public virtual bool CanScrollVertically(int direction) { return false; }
        protected virtual int ComputeVerticalScrollRange() { return Height; }
        public virtual bool CanScrollHorizontally(int direction) { return false; }

        public virtual void ScrollTo(int x, int y)
        {
            int oldX = ScrollX, oldY = ScrollY;
            ScrollX = x; ScrollY = y;
            if (oldX != x || oldY != y) OnScrollChanged(x, y, oldX, oldY);
        }


        public virtual ActionMode StartActionMode(ActionMode.ICallback callback) { return null; }
        public virtual ActionMode StartActionMode(ActionMode.ICallback callback, ActionModeType type) { return null; }

        // ---- focus (one focused view on the device)
        public static View FocusedView { get { return sFocused; } }
        public bool IsFocused { get { return sFocused == this; } }
        public virtual bool HasFocus { get { return IsFocused; } }

        public bool RequestFocus() { return RequestFocus(FocusSearchDirection.Down); }
        /// <summary>
        /// Focusable and visibility are not checked, so this always succeeds; Android returns false
        /// for a view that cannot take focus.
        /// </summary>
        public bool RequestFocus(FocusSearchDirection direction)
        {
            if (sFocused == this) return true;
            var old = sFocused;
            sFocused = this;
            old?.FocusChange?.Invoke(old, new FocusChangeEventArgs(true, false));
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, true));
            return true;
        }

        /// <summary>The focused view in this view's tree, or null.</summary>
        public View FindFocus()
        {
            for (View v = sFocused; v != null; v = v.Parent as View) if (v == this) return sFocused;
            return null;
        }

        public virtual void ClearFocus()
        {
            if (sFocused != this) return;
            sFocused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, false));
        }

        // ---- tree search
        public View FindViewById(int id) { return FindViewTraversal(id); }
        public T FindViewById<T>(int id) where T : View { return (T)FindViewTraversal(id); }

        public View FindViewWithTag(Java.Lang.Object tag)
        {
            // Tags match by their string forms, so two objects with the same ToString match;
            // Android compares them with equals.
            return tag == null ? null : FindViewWithTagTraversal(tag.ToString());
        }

        internal virtual View FindViewTraversal(int id) { return id != NoId && Id == id ? this : null; }
        internal virtual View FindViewWithTagTraversal(string tag)
        {
            return Tag != null && Tag.ToString() == tag ? this : null;
        }

        // ---- main thread
        public bool Post(Action action) { new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(action, delayMillis); return true; }

        // ---- animation: runs to its end at once (its end raised on the main looper)
        public void StartAnimation(Android.Views.Animations.Animation animation)
        {
            Animation = animation;
            animation?.RunOn(this);
        }

        public void ClearAnimation() { Animation = null; }

        protected virtual void OnFinishInflate() { }
        internal void OnFinishInflateInternal() { OnFinishInflate(); }

        public virtual void RequestLayout() { }

        // ---- event args and listeners
        public interface IOnClickListener { void OnClick(View v); }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }

        public class KeyEventArgs : EventArgs
        {
            public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
            public bool Handled { get; set; }
            public Keycode KeyCode { get; private set; }
            public KeyEvent Event { get; private set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
            public bool Handled { get; set; }
            public bool HasFocus { get; private set; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> mChildren = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount { get { return mChildren.Count; } }
        public View GetChildAt(int index) { return index >= 0 && index < mChildren.Count ? mChildren[index] : null; }
        public int IndexOfChild(View child) { return mChildren.IndexOf(child); }
        /// <summary>The children, in order (a copy).</summary>
        public IList<View> Children { get { return mChildren.ToArray(); } }

        public virtual void AddView(View child) { AddView(child, -1); }
        public virtual void AddView(View child, int index) { AddView(child, index, child.LayoutParameters); }
        public virtual void AddView(View child, LayoutParams lp) { AddView(child, -1, lp); }
        public virtual void AddView(View child, int width, int height) { AddView(child, -1, GenerateLayoutParams(width, height)); }
        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            if (child == null) throw new ArgumentNullException(nameof(child));
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = lp ?? child.LayoutParameters ?? GenerateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            // An index past the end appends; Android throws IndexOutOfBoundsException for it.
            if (index < 0 || index > mChildren.Count) mChildren.Add(child); else mChildren.Insert(index, child);
            child.Parent = this;
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && mChildren.Remove(view)) view.Parent = null;
        }

        public virtual void RemoveViewAt(int index) { RemoveView(GetChildAt(index)); }
        public void RemoveViewInLayout(View view) { RemoveView(view); }

        public virtual void RemoveAllViews()
        {
            foreach (var c in mChildren) c.Parent = null;
            mChildren.Clear();
        }

        public void RemoveAllViewsInLayout() { RemoveAllViews(); }

        /// <summary>Makes the views the group's children, as a layout pass does for an adapter view's shown items.</summary>
        protected void SetLaidOutChildren(IEnumerable<View> views)
        {
            foreach (var c in mChildren) c.Parent = null;
            mChildren.Clear();
            foreach (var v in views)
            {
                if (v == null || mChildren.Contains(v)) continue;
                (v.Parent as ViewGroup)?.RemoveView(v);
                if (v.LayoutParameters == null) v.LayoutParameters = GenerateLayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
                mChildren.Add(v);
                v.Parent = this;
            }
        }

        /// <summary>The layout params this group gives a child (overridden by each layout).</summary>
        public virtual LayoutParams GenerateLayoutParams(int width, int height) { return new MarginLayoutParams(width, height); }

        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { Parent?.RequestDisallowInterceptTouchEvent(disallowIntercept); }
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }

        internal override View FindViewTraversal(int id)
        {
            var v = base.FindViewTraversal(id);
            if (v != null) return v;
            foreach (var c in mChildren.ToArray()) { v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }

        internal override View FindViewWithTagTraversal(string tag)
        {
            var v = base.FindViewWithTagTraversal(tag);
            if (v != null) return v;
            foreach (var c in mChildren.ToArray()) { v = c.FindViewWithTagTraversal(tag); if (v != null) return v; }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }
}
