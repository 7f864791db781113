using Android.Content;
using Android.Util;
using Android.Widget;

namespace BrateLin
{
    /// <summary>The hub's horizontal slider that reveals the side menu; MainActivity snaps it open or closed.</summary>
    public class MainActivityScrollView : HorizontalScrollView
    {
        /// <summary>
        /// Inflation from XML calls this (Context, IAttributeSet) constructor; keep it when adding
        /// others.
        /// </summary>
        public MainActivityScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
