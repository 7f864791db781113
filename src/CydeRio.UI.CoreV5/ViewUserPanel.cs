/*
 * An activity popup that shows a user's name and avatar and lets the viewer send them a message,
 * report them, or cancel. SetContentView loads the layout, and PrepareControls binds the views by
 * tag and wires their handlers. SetUser must come next: it stores the user and fills in the name
 * and avatar on the UI thread. In the message box, Enter hides the soft keyboard, and the send
 * button is enabled only while the text is not blank. The send, report, cancel and back actions
 * only raise events, carrying the user's id and the message text, the user's id, or nothing.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using CydeRio.Core;


using System;
using Square.Picasso;
using Android.Support.V4.Widget;
using BrateLin;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class ViewUserPanel : BrateLin.Activities.BaseActivity , IViewUserPanel , IBackablePopup
    {
        //MARK:Constants
        public const int CANCELBUTTON 			= 10;
        public const int CONTAINERVIEW 			= 20;
        public const int EMAILUSERBUTTON 		= 30;
        public const int MESSAGETEXTVIEW 		= 40;
        public const int REPORTUSERBUTTON 		= 50;
        public const int REPORTUSERCONTAINER 	= 51;
        public const int USERICONVIEW 			= 60;
        public const int USERNAMELABEL 			= 70;
        public const int EMAILUSERLABEL			= 102;
        
        // MARK: Fields
        protected bool mDescriptionBeganTyping;
        protected User mUser;

        protected TextView mTextViewUsername;
        protected ImageView mImageViewUser;
        protected EditText mEditTextMessage;
        protected LinearLayout mLinearLayoutEmailUser;
        protected LinearLayout mLinearLayoutCancel;
        protected LinearLayout mLinearLayoutReportUser;
        
        // MARK: Events
        public event OnUserInput_MessageUser onEmailUser;
        public event OnUserInput_Empty onCancel;
        public event OnUserInput_SelectInt onReportUser;

        // MARK: Public Methods
        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);
                // PrepareControls runs right after the layout is set, so the tagged views exist
                // when they are looked up.
                PrepareControls();
            });
        }

        //MARK:// Protected and Virtual Methods
        protected virtual void PrepareControls()
        {
            mTextViewUsername = Utils.CastedViewWithTag<TextView>(this, USERNAMELABEL);
            mEditTextMessage = Utils.CastedViewWithTag<EditText>(this, MESSAGETEXTVIEW);
            mLinearLayoutEmailUser = Utils.CastedViewWithTag<LinearLayout>(this, EMAILUSERBUTTON);
            mLinearLayoutCancel = Utils.CastedViewWithTag<LinearLayout>(this, CANCELBUTTON);
            mLinearLayoutReportUser = Utils.CastedViewWithTag<LinearLayout>(this, REPORTUSERBUTTON);
            mImageViewUser = Utils.CastedViewWithTag<ImageView>(this, USERICONVIEW);

            mEditTextMessage.KeyPress += OnKeyPressed;
            mEditTextMessage.TextChanged += OnTextChanged;

            mLinearLayoutEmailUser.Click += OnEmailUserPressed;
            mLinearLayoutCancel.Click += OnCancelPressed;
            mLinearLayoutReportUser.Click += OnReportPressed;
        }

        protected virtual void SetupUI()
        {
            // First name A and last name B give "A B"; a null part concatenates as empty, leaving
            // only the space.
            mTextViewUsername.Text = mUser.Firstname + " " + mUser.Lastname;
            
            // Both sides use the same converted size, so the avatar is square, and CenterCrop
            // fills that square without distortion.
            int sideDimension = AndroidTools.PixelsToDp(140);
            
            Picasso.With(BaseContext).Load(ProjectMainActivity.GetImageUrl(mUser.Avatar)).Transform(new RoundedCornersTransformation(0)).Resize(sideDimension, sideDimension).CenterCrop().Into(mImageViewUser);
        }

        /// <summary>
        /// Returns true when a cancel subscriber has handled the back press; false leaves back
        /// handling to the caller.
        /// </summary>
        public virtual bool OnBackPressedInPopup()
        {
            if (onCancel != null)
            {
                onCancel();
                return true;
            }

            return false;
        }

        protected virtual void OnKeyPressed(object sender, View.KeyEventArgs e)
        {
            if (e != null)
            {
                // Enter keeps the event handled and only hides the soft keyboard; every other key
                // is set unhandled so it still reaches the EditText and types text.
                if (e.KeyCode == Keycode.Enter)
                {
                    InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                    imm.HideSoftInputFromWindow(((EditText)sender).ApplicationWindowToken, HideSoftInputFlags.NotAlways);
                }
                else
                {
                    e.Handled = false;
                }
            }
        }

        protected virtual void OnReportPressed(object sender, EventArgs e)
        {
            if (onReportUser != null)
            {
                // Reports the id of the user given to SetUser, so SetUser must have been called
                // first.
                onReportUser(mUser.Id);
            }
        }

        protected virtual void OnCancelPressed(object sender, EventArgs e)
        {
            if(onCancel != null)
            {
                onCancel();
            }
        }
        
        protected virtual void OnEmailUserPressed(object sender, EventArgs e)
        {
            if(onEmailUser != null)
            {
                // Sends the target user's id together with the current message text; OnTextChanged
                // keeps this button disabled while that text is blank.
                onEmailUser(mUser.Id, mEditTextMessage.Text);
            }
        }
        
        //MARK://Private Methods
        protected virtual void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // Blank or whitespace-only text, e.g. "   ", disables the send button; any visible
            // character enables it.
            if (string.IsNullOrWhiteSpace(mEditTextMessage.Text))
            {
                mLinearLayoutEmailUser.Enabled = false;
            }
            else
            {
                mLinearLayoutEmailUser.Enabled = true;
                
            }
        }

        //MARK: Public Methods
        #region PublicMethods
        public void SetUser(User aUser)
        {
            mUser = aUser;

            CydeRio_Tools.RunOnUIThread(() =>
            {
                SetupUI();
            });
        }

        /// <summary>
        /// Lets the host show or hide reporting for this user.
        /// </summary>
        public virtual void SetReportButton(bool aBool)
        {
            if (aBool)
            {
                mLinearLayoutReportUser.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible keeps the report button's space in the layout, unlike Gone.
                mLinearLayoutReportUser.Visibility = ViewStates.Invisible;
            }
        }
        #endregion
    }
}
