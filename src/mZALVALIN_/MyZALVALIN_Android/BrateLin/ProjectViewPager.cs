using System;
using Android.Runtime;

namespace BrateLin
{
    [Android.Runtime.PreserveAttribute(AllMembers = true)]
    public class ScreenChangedEventArgs : EventArgs
    {
        public int CurrentScreen { get; set; }
        public int CurrentX { get; set; }
    }
}
