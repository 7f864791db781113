/*
 * A class with only a parameterless constructor and no fields, methods or events.
 */
using Android.Views;
using Android.Widget;
using BrateLin.Adapters;
using CydeRio.Core;
using Square.Picasso;
using BrateLin;
using Android.Content;
using Android.Graphics;
using Android.Content.PM;
using Android.OS;

namespace CydeRio.UI.CoreV5
{
    public class SideNavigationPanel
    {
        public SideNavigationPanel()
        {
        }
    }
}
