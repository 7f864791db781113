namespace CydeRio.Core
{
    // Analytics: screens and events go to whoever subscribes (Custom_App hooks both in OnConfigsLoaded).
    public static class CydeRio_Tracker
    {
        public static event OnUserInput_SelectString onTrackCustomScreen;
        public static event OnUserInput_SelectStringStringString onTrackCustomEvent;

        public static void TrackScreen(string aScreenName)
        {
            onTrackCustomScreen?.Invoke(aScreenName);
        }

        public static void TrackEvent(string aCategory, string aName, string aLabel)
        {
            onTrackCustomEvent?.Invoke(aCategory, aName, aLabel);
        }

        public static void TrackEvent(string aCategory, string aName, string aLabel, long aValue)
        {
            TrackEvent(aCategory, aName, aLabel + " " + aValue);
        }

        // Nothing is buffered, so there is nothing to flush.
        public static void StopTracker()
        {
        }
    }
}
