/*
 * A popup for entering text, with a title, a text field, and Send and Cancel buttons. SetOptions
 * has to run after SetContentView, because it looks up the tagged views, fills them in and wires
 * the buttons. The owner gets the result through onSendMessage, with the text, or through
 * onCancel. The button handlers hide the keyboard through EndEditing before raising either event.
 * Back presses raise onCancel too, whether they arrive at the activity or through IBackablePopup.
 */
using System;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using BrateLin;
using Newtonsoft.Json.Linq;
using BrateLin.Adapters;
using Android.Views;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Widget;
using Android.App;


namespace CydeRio.Core
{
    [Activity(Label = "myZALVALIN")]
    public partial class MessageEntryPanel : Activity, IBackablePopup
    {
        /// <summary>
        /// Tag values that SetOptions uses to find each view in the inflated layout.
        /// </summary>
        public const int MESSAGETEXT = 10;
        public const int SENDBUTTON = 20;
        public const int CANCELBUTTON = 30;
        public const int TITLELABEL = 40;




        public event OnUserInput_SelectString onSendMessage;
        public event OnUserInput_Empty onCancel;

        protected string mTitle;
        protected string mText;
        protected CydeRioEditText messageField;
        protected TextView titleLabel;
        protected LinearLayout sendButton;
        protected LinearLayout cancelButton;

        public virtual void SetOptions(string aTitle, string aText)
        {
            mTitle = aTitle;
            mText = aText;

            titleLabel = Utils.CastedViewWithTag<TextView>(this, TITLELABEL);
            // A null title or text leaves whatever the layout already shows.
            if (mTitle != null)
            {
                titleLabel.Text = mTitle;
            }

            messageField = Utils.CastedViewWithTag<CydeRioEditText>(this, MESSAGETEXT);

            if (mText != null)
            {
                messageField.Text = mText;
            }

            sendButton = Utils.CastedViewWithTag<LinearLayout>(this, SENDBUTTON);
            cancelButton = Utils.CastedViewWithTag<LinearLayout>(this, CANCELBUTTON);

            messageField.RequestFocus();
            sendButton.Click += SendMessagePressed;
            cancelButton.Click += CancelPressed;
        }

        public override void OnBackPressed()
        {
            if (onCancel != null)
            {
                onCancel();
            }

            this.Parent.OnBackPressed();
        }

        protected virtual void EndEditing()
        {
            // Acts only when the app's focused view is a CydeRioEditText. That field is flagged
            // IsDestroying and the soft keyboard is hidden from its window.
            View cf = ProjectMainActivity.PINSTANCE.CurrentFocus;

            if (cf is CydeRioEditText && cf != null)
            {
                ((CydeRioEditText)cf).IsDestroying = true;
                ((InputMethodManager)ProjectMainActivity.PINSTANCE.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(cf.WindowToken, 0);
            }

        }

        public virtual void CancelPressed(object sender, EventArgs e)
        {
            EndEditing();

            if (onCancel != null)
            {
                onCancel();
            }
        }

        protected virtual void SendMessagePressed(object sender, EventArgs e)
        {
            EndEditing();

            if (onSendMessage != null)
            {
                // Sends the field's current text, which may be empty.
                onSendMessage(messageField.Text);
            }
        }



        /// <summary>
        /// Raises onCancel and returns true every time.
        /// </summary>
        public bool OnBackPressedInPopup()
        {
            if (onCancel != null)
            {
                onCancel();
            }

            return true;
        }

    }
}
