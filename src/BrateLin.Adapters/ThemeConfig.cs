using Android.Graphics;

namespace BrateLin.Adapters
{
    /// <summary>The app's theme colours used by the adapters.</summary>
    public static class ThemeConfig
    {
        /// <summary>
        /// SpinnerAdapter reads this on every bind; StringAdapter copies it once when it is
        /// constructed.
        /// </summary>
        public static Color SpinnerTextColor = Color.Black;
    }
}
