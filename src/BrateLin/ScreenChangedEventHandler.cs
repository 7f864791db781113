/*
 * Declares a Preserve-marked delegate for handlers receiving ScreenChangedEventArgs.
 */
using Android.Runtime;

namespace BrateLin
{
    [Preserve]
    public delegate void ScreenChangedEventHandler(object sender, ScreenChangedEventArgs e);
}
