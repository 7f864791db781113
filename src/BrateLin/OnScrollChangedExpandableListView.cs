using Android.Content;
using Android.Util;
using Android.Widget;

namespace BrateLin
{
    /// <summary>The thread list of ThreadableListPanel: tells its listener how far it has scrolled.</summary>
    public class OnScrollChangedExpandableListView : ExpandableListView
    {
        public event OnUserInput_SelectFloat onScrolled;

        public OnScrollChangedExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            if (onScrolled != null)
            {
                // Only the new top offset t goes to listeners; the horizontal values and old
                // offsets are dropped.
                onScrolled(t);
            }
        }
    }
}
