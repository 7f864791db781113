/*
 * An EditText that scrolls its own text, raises onKeyboardShown when tapped and onKeyboardDismiss
 * when Back reaches it before the IME. On listed device models it also disables the copy/paste
 * menus. Every constructor except the JNI one calls Initialize, which wires the focus and click
 * handlers and decides the blocking once from Config.ANDROID_COPY_PASTE_BLOCK. The StartActionMode
 * overrides then return null while blocking is on, so no selection action mode starts.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using CydeRio.Core;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Views.InputMethods;

using Newtonsoft.Json.Linq;

namespace BrateLin
{

    public class CydeRioEditText : EditText
    {
        /// <summary>
        /// Decided once in Initialize from the device model and SDK level.
        /// </summary>
        protected bool shouldBlockCopyPaste;
        /// <summary>
        /// Once true, the keyboard request posted by OnFocusChange is skipped.
        /// </summary>
        public bool IsDestroying;

        public event OnUserInput_Empty onKeyboardDismiss;
        public event OnUserInput_Empty onKeyboardShown;

        public CydeRioEditText(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }
        public CydeRioEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public CydeRioEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }
        /// <summary>
        /// Does not call Initialize, so a view wrapped from a Java reference gets no handlers or
        /// blocking check.
        /// </summary>
        protected CydeRioEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
        public CydeRioEditText(Context context) : base(context)
        {
            Initialize();
        }


        private void Initialize()
        {
            IsDestroying = false;

            FocusChange += (sender, e) =>
            {
                OnFocusChange(e);
                
            };

            Click += (sender, e) =>
            {
                OnKeyboardShow();
            };

            // Scrolls within the field for up to 50 lines.
            SetScroller(new Scroller(base.Context));
            VerticalScrollBarEnabled = true;
            MovementMethod = new ScrollingMovementMethod();
            SetMaxLines(50);

            //REMARKS: COPY PASTE!!!
            shouldBlockCopyPaste = false;
            string lModelLower = Build.Model.ToLower();
            
            // Each entry's "id" is matched case-insensitively as a substring of the device model.
            // Blocking applies when the SDK is at least start_ver and below end_ver. Example: with
            // start_ver 21 and end_ver 23, SDK 22 blocks and SDK 23 does not. An entry without
            // start_ver never blocks, and a later matching entry can clear what an earlier one
            // set.
            if (Config.ANDROID_COPY_PASTE_BLOCK.Length > 0)
            {
                JArray lArray = JArray.Parse(Config.ANDROID_COPY_PASTE_BLOCK);

                foreach (JObject ljson in lArray)
                {
                    if (ljson["id"] != null && lModelLower.Contains(ljson["id"].ToString().ToLower()))
                    {
                        double lAvailability = Convert.ToDouble(Android.OS.Build.VERSION.SdkInt);
                        if (ljson["start_ver"] != null && lAvailability >= Convert.ToDouble(ljson["start_ver"]))
                        {
                            shouldBlockCopyPaste = true;
                            if (ljson["end_ver"] != null && lAvailability >= Convert.ToDouble(ljson["end_ver"]))
                            {
                                shouldBlockCopyPaste = false;
                            }
                        }
                        
                    }
                }

            }
            

            // Turns off long-press, which otherwise opens the selection menu.
            if (shouldBlockCopyPaste)
            {
                LongClickable = false;
                LongClick += (sender, e) =>
                {

                };
            }

        }

        /// <summary>
        /// A null return means no action mode starts, so no copy or paste menu appears.
        /// </summary>
        public override ActionMode StartActionMode(ActionMode.ICallback callback)
        {
            if (shouldBlockCopyPaste)
            {
                return null;
            }
            else
            {
                return base.StartActionMode(callback);
            }
        }
        public override ActionMode StartActionMode(ActionMode.ICallback callback, ActionModeType type)
        {
            if (shouldBlockCopyPaste)
            {
                return null;
            }
            else
            {
                return base.StartActionMode(callback, type);
            }
        }

        /// <summary>
        /// Stops parent views from taking over touch gestures, so drags scroll the text instead of
        /// the surrounding container.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            Parent.RequestDisallowInterceptTouchEvent(true);
            return base.OnTouchEvent(e);
        }

        public override bool OnKeyLongPress(Keycode keyCode, KeyEvent e)
        {
            return base.OnKeyLongPress(keyCode,e);
        }

        private void OnFocusChange(View.FocusChangeEventArgs e)
        {

            // On losing focus, flips the focus flags off and on, makes the text selectable and
            // resets the input type to plain text.
            if (e.HasFocus == false)
            {
                FocusableInTouchMode = false;
                Focusable = false;
                FocusableInTouchMode = true;
                Focusable = true;
                SetTextIsSelectable(true);
                SetRawInputType(InputTypes.ClassText);
                
                return;
            }

            // Posted so the keyboard request runs after the focus change has finished. It is
            // skipped if the field is being destroyed.
            Post(()=> { if (!this.IsDestroying) { ((InputMethodManager)ProjectMainActivity.PINSTANCE.GetSystemService(Context.InputMethodService)).ShowSoftInput(this, ShowFlags.Implicit);
                    SetRawInputType(InputTypes.ClassText);
                } });


        }

        private void OnKeyboardShow()
        {
            // The field grows to five lines when tapped, before listeners hear onKeyboardShown.
            SetLines(5);
            if (onKeyboardShown != null)
                onKeyboardShown();
        }

        public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
        {
            // Only the Back key-down counts, so a single press raises onKeyboardDismiss once. The
            // key still goes on to the base class.
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Down)
            {
                SetTextIsSelectable(false);
                if (onKeyboardDismiss != null)
                {
                    onKeyboardDismiss();
                }
            }
                return base.OnKeyPreIme(keyCode, e);
        }

       
    }
}
