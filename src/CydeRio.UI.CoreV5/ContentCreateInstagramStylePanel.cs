using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Widget;
using Android.Views;

using CydeRio.Core;
using BrateLin.Adapters;

namespace CydeRio.UI.CoreV5
{
    public class ContentCreateInstagramStylePanel : ContentCreatePanel
    {
        public const int CHOOSEPHOTOOVERLAY = 120;
                
        public ContentCreateInstagramStylePanel()
        {
           
        }
    }
}
