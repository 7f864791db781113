/*
 * A class with only a parameterless constructor and no other members.
 */
using BrateLin;
using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;

namespace CydeRio.UI.CoreV5
{
    public class FeaturedPanel
    {
        public FeaturedPanel()
        {
        }
    }
}
