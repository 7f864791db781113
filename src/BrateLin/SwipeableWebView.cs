using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Webkit;

namespace BrateLin
{
	public class SwipeableWebView : WebView
	{
		protected int mHeight;

		public event OnUserInput_Empty OnScrolled;

		public int GetScrollHeight
		{
			get { return ComputeVerticalScrollRange(); }
		}

		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			base.OnScrollChanged(l, t, oldl, oldt);
			// Raised after the base class has applied the new scroll position.
			if (OnScrolled != null)
			{
				OnScrolled();
			}
		}

		public SwipeableWebView(Context context) : base(context)
		{
			Initialize();
		}

		public SwipeableWebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public SwipeableWebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		private void Initialize()
		{

		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			
            //only adjust size if were api 20 or earlier, it seems that if we allow this after api 20 
            //then the background of the webview will be white causing a nasty wahite flash
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                base.OnSizeChanged(w, h, oldw, oldh);
                return;
            }

            
			if (h > 0)
			{
                //only adjust size if were API 20 and earlier,  it seems that if we allow this after api 20 
                //then the background of the webview will be white causing a nasty wahite flash
                
                if (h < oldh && oldh != 0)
                {
					base.OnSizeChanged(w, h, oldw, oldh);
                }
                else
                {
                    Console.WriteLine("Would love to resize a bunch but sam says no!");
                }
			}
			else
			{
				// A height of 0 is always passed through.
				base.OnSizeChanged(w, h, oldw, oldh);
			}
		}
	}
}
