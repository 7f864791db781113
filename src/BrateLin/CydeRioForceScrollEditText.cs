/*
 * EditText that, once its text wraps past one line, asks its parent not to intercept touches.
 * Drags on a multi-line field then scroll its own text instead of an enclosing scroll container.
 * Single-line text leaves touch handling to the parent as usual. The constructors only forward to
 * EditText.
 */
using System;


using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CydeRio.Core;

using Color = Android.Graphics.Color;

namespace BrateLin
{
	public class CydeRioForceScrollEditText : EditText
	{
		protected bool shouldBlockCopyPaste = false;

		public event OnUserInput_Empty onKeyboardDismiss;
		public event OnUserInput_Empty onKeyboardShown;
		public bool IsDestroying = false;

        /// <summary>
        /// This constructor can only be used on Android API 21 and later.
        /// </summary>
        [Android.Runtime.RegisterAttribute(".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;II)V", "", ApiSince = 21)]
        public CydeRioForceScrollEditText(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public CydeRioForceScrollEditText(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CydeRioForceScrollEditText(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        protected CydeRioForceScrollEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CydeRioForceScrollEditText(Android.Content.Context context) : base(context)
        {
        }

        public override bool OnTouchEvent(MotionEvent e)
		{
			// The request moves up through all ancestors and lasts until the current gesture ends,
			// so it is made again on every touch event while the text spans two or more lines.
			if (this.LineCount > 1)
			{
				Parent.RequestDisallowInterceptTouchEvent(true);
			}
			return base.OnTouchEvent(e);
		}
	}
}
