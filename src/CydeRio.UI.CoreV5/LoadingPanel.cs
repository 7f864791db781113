using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Media;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Provider;

using CydeRio.Core;
using BrateLin;
using BrateLin.Adapters;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class LoadingPanel : Activity, ILoadingPanel
    {
        public const Int32 LOADINGLABEL = 10;
        public const Int32 LOADINGCONTAINER = 20;

        TextView mTextViewLoadingText;

        public void SetFont(Android.Graphics.Typeface aFont)
        {
            mTextViewLoadingText.Typeface = aFont;
        }    

        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
				{
        			base.SetContentView(layoutResID);
        			SetupUI();
				});
        }

        protected virtual void SetupUI()
        {
            mTextViewLoadingText = Utils.CastedViewWithTag<TextView>(this, LOADINGLABEL);
        }        

        public virtual void ChangeMessage(String aMessage)
        {
            CydeRio_Tools.RunOnUIThread(() =>
				{
					mTextViewLoadingText.Text = aMessage;
				});
        }
    }
}
