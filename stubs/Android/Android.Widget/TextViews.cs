// Stand-in for Android.Widget text views (Mono.Android): TextView, EditText, Button and the
// compound buttons keep their text, hint, colour, typeface and state; setting text raises the
// text-changed events and watchers; OnEditorAction raises EditorAction.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{

    public class TextView : View
    {
        ICharSequence mText = new SpannableString("");
        readonly List<ITextWatcher> mWatchers = new List<ITextWatcher>();
        IInputFilter[] mFilters = new IInputFilter[0];

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public enum BufferType { Normal = 0, Spannable = 1, Editable = 2 }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get { return mText.ToString(); }
            set { TextFormatted = new SpannableString(value ?? ""); }
        }

        public ICharSequence TextFormatted
        {
            get { return mText; }
            set { SetText(value, BufferType.Normal); }
        }

        public void SetText(string text, BufferType type) { SetText(new SpannableString(text ?? ""), type); }

        public virtual void SetText(ICharSequence text, BufferType type)
        {
            text = text ?? new SpannableString("");
            foreach (var f in mFilters)
            {
                var cut = f.FilterFormatted(text, 0, text.Length(), new SpannableString(""), 0, 0);
                if (cut != null) text = cut;
            }
            var old = mText;
            // The type argument is ignored: only Editable decides whether the text is copied into
            // a SpannableStringBuilder, whereas Android also keeps an editable buffer when
            // BufferType.Editable is passed.
            var stored = Editable ? (ICharSequence)new SpannableStringBuilder(text) : text;
            foreach (var w in mWatchers.ToArray()) w.BeforeTextChanged(old, 0, old.Length(), stored.Length());
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old.ToString(), 0, old.Length(), stored.Length()));
            mText = stored;
            foreach (var w in mWatchers.ToArray()) w.OnTextChanged(stored, 0, old.Length(), stored.Length());
            TextChanged?.Invoke(this, new TextChangedEventArgs(stored.ToString(), 0, old.Length(), stored.Length()));
            // A plain TextView never calls watchers' AfterTextChanged or raises AfterTextChanged
            // here; Android makes the text editable and calls them whenever a watcher is attached.
            var editable = stored as IEditable;
            if (editable != null)
            {
                foreach (var w in mWatchers.ToArray()) w.AfterTextChanged(editable);
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(editable));
            }
        }

        /// <summary>EditText keeps its text as an IEditable.</summary>
        protected virtual bool Editable { get { return false; } }


        public string Hint { get; set; }
        public string Error { get; set; }

        public Color CurrentTextColor { get; private set; } = Color.Black;
        public void SetTextColor(Color color) { CurrentTextColor = color; }

        public Typeface Typeface { get; set; }


        public GravityFlags Gravity { get; set; }

        public int MaxLines { get; private set; } = int.MaxValue;
        public void SetLines(int lines) { MaxLines = lines; }
        public void SetMaxLines(int maxLines) { MaxLines = maxLines; }
        /// <summary>
        /// Counts newline-split lines, so empty text gives 1 and wrapping is ignored; Android
        /// counts laid-out lines and gives 0 before layout.
        /// </summary>
        public int LineCount { get { return Text.Split('\n').Length; } }

        public IMovementMethod MovementMethod { get; set; }
        /// <summary>
        /// The scroller is ignored, unlike Android.
        /// </summary>
        public void SetScroller(Scroller s) { }

        public InputTypes InputType { get; set; } = InputTypes.ClassText;
        public void SetRawInputType(InputTypes type) { InputType = type; }
        public ImeAction ImeOptions { get; set; }
        public bool TextIsSelectable { get; private set; }
        public void SetTextIsSelectable(bool selectable) { TextIsSelectable = selectable; }

        public void SetFilters(IInputFilter[] filters) { mFilters = filters ?? new IInputFilter[0]; }

        public void AddTextChangedListener(ITextWatcher watcher) { mWatchers.Add(watcher); }

        /// <summary>The IME action key (e.g. Done/Search on the keyboard): raises EditorAction.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode, null));
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; private set; }
            public KeyEvent Event { get; private set; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; FocusableInTouchMode = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Focusable = true; FocusableInTouchMode = true; }
        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override bool Editable { get { return true; } }

        public IEditable EditableText { get { return (IEditable)TextFormatted; } }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) { SetSelection(index, index); }
        public void SetSelection(int start, int stop)
        {
            // Rejects only a start below zero or a stop past the end, with .NET's
            // IndexOutOfRangeException; Android rejects any out-of-range bound with
            // IndexOutOfBoundsException.
            if (start < 0 || stop > Text.Length) throw new IndexOutOfRangeException("setSelection " + start + ", " + stop + " out of bounds");
            SelectionStart = start; SelectionEnd = stop;
        }

        /// <summary>A tap focuses the field (as on a phone) before the click.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Up && Enabled) RequestFocus();
            return base.OnTouchEvent(e);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        bool mChecked;
        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual bool Checked
        {
            get { return mChecked; }
            // No change event is raised here; Android notifies its checked-change listener when
            // the state changes.
            set { mChecked = value; }
        }

        /// <summary>A click toggles the state, then raises Click.</summary>
        public override bool PerformClick() { Checked = !Checked; base.PerformClick(); return true; }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }
        public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

}
