// Stand-in for Android.Views.InputMethods (Mono.Android): the soft keyboard, kept as a flag
// (shown or not, and for which view); IME actions.
namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeNull = 0 }

    [System.Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [System.Flags]
    public enum ShowFlags { None = 0, Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>The device's one keyboard state.</summary>
        public static bool IsKeyboardShown { get; private set; }
        public static View KeyboardView { get; private set; }

        /// <summary>
        /// Always returns true and sets one static keyboard state; Android passes the request to
        /// the input method service and can return false.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags) { IsKeyboardShown = true; KeyboardView = view; return true; }
        public bool ShowSoftInput(View view, int flags) { return ShowSoftInput(view, (ShowFlags)flags); }

        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, HideSoftInputFlags flags)
        {
            bool was = IsKeyboardShown;
            IsKeyboardShown = false; KeyboardView = null;
            return was;
        }

        public bool HideSoftInputFromWindow(Java.Lang.Object windowToken, int flags) { return HideSoftInputFromWindow(windowToken, (HideSoftInputFlags)flags); }


        public bool IsActive { get { return IsKeyboardShown; } }
    }
}
