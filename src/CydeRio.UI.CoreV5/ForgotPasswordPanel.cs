/*
 * Shows a password-reset form with one email field and two buttons, and passes the user's choice
 * to subscribers through the onResetWithEmail and onCancel events. SetContentView inflates the
 * layout on the UI thread and then calls SetupUI. SetupUI finds the controls by tag and connects
 * their handlers, so SetEmail and the button events only work after the layout has been set.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Content;
using CydeRio.Core;
using BrateLin;
using Android.OS;

namespace CydeRio.UI.CoreV5
{
	[Android.App.Activity(Label = "myZALVALIN")]
	public class ForgotPasswordPanel : Android.App.Activity, IForgotPasswordPanel, IBackablePopup
	{
		/// <summary>
		/// These tag values are passed to Utils.CastedViewWithTag to find the matching controls in
		/// the inflated layout.
		/// </summary>
		public const int EMAILTEXT = 10;
		public const int FORGOTBUTTON = 20;
		public const int CANCELBUTTON = 30;
		public const int FORGOTPASSWORDVIEW = 187;


		protected string mEmail;
		EditText mEditTextEmail;

		public event OnUserInput_SelectString	onResetWithEmail;
		public event OnUserInput_Empty			onCancel;

		public void SetEmail(string aEmail)
		{
			
			mEmail = aEmail;
			mEditTextEmail.Text = mEmail;

		}

		public override void 
		SetContentView (int layoutResID)
		{
			// The layout is inflated before SetupUI runs, because SetupUI looks up views that only
			// exist after inflation.
			CydeRio_Tools.RunOnUIThread (() =>
				{
						base.SetContentView (layoutResID);
						SetupUI ();
				});
		}
			
		protected virtual void
		SetupUI()
		{
			mEditTextEmail  = Utils.CastedViewWithTag<EditText>(this, EMAILTEXT);
			mEditTextEmail.KeyPress += OnKeyPressed;
			Utils.CastedViewWithTag<LinearLayout>(this, CANCELBUTTON).Click += OnCancel;
			Utils.CastedViewWithTag<LinearLayout>(this, FORGOTBUTTON).Click += OnReset;
		}

		/// <summary>
		/// Raises onCancel if anyone subscribed, and returns true to the IBackablePopup caller in
		/// every case.
		/// </summary>
		public bool OnBackPressedInPopup()
		{
			if (onCancel != null) {
				onCancel ();
			}

			return true;
		}

		public override void OnBackPressed()
		{
			if (onCancel != null) {
				onCancel ();
			}

			Parent.OnBackPressed ();
		}

		protected virtual void
		OnReset(object sender, EventArgs e)
		{
			if (onResetWithEmail != null) {
				// Sends the field's current text rather than mEmail, so edits made after SetEmail
				// are included.
				onResetWithEmail (mEditTextEmail.Text);
			}
		}

		protected virtual void
		OnCancel(object sender, EventArgs e)
		{
			if (onCancel != null) {
				onCancel ();
			}
		}
		

		protected virtual void OnKeyPressed (object sender, View.KeyEventArgs e)
		{
			if (e != null)
			{
				if (e.KeyCode == Keycode.Enter) 
				{
					InputMethodManager inputManager = (InputMethodManager)this.GetSystemService (Context.InputMethodService);
					// Enter only closes the soft keyboard here; it never submits the form.
					inputManager.HideSoftInputFromWindow (((EditText)sender).ApplicationWindowToken, HideSoftInputFlags.NotAlways);
				}
				else
				{
					// Marking other keys unhandled lets the EditText process ordinary typing.
					e.Handled = false;
				}
			}
		}
	}
}
