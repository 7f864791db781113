/*
 * An Android activity serving as the login panel: once a layout is set, it looks up its fields and
 * buttons by integer tags and wires their clicks to raise the panel events. Login passes the typed
 * username and password, forgot-password passes only the username, and cancel and register pass
 * nothing. The back key raises onCancel, and Enter in the password field only hides the keyboard.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Content;
using CydeRio.Core;
using BrateLin;

namespace CydeRio.UI.CoreV5
{
	[Android.App.Activity(Label = "myZALVALIN")]
	public class LoginPanel : Android.App.Activity, ILoginPanel, IBackablePopup
	{
		/// <summary>
		/// SetupUI subscribes to each tag lookup directly, so every one of these tags is expected
		/// in the layout.
		/// </summary>
		public const int USERNAMETEXT = 10;
		public const int PASSWORDTEXT = 20;
		public const int LOGINBUTTON = 30;
		public const int CANCELBUTTON = 40;
		public const int REGISTERBUTTON = 50;
		public const int FORGOTBUTTON = 60;

		EditText mEditTextUsername;
		EditText mEditTextPassword;

		public event OnUserInput_Login			onLogin;
		public event OnUserInput_SelectString	onForgotPassword;
		public event OnUserInput_Empty			onCancel;
		public event OnUserInput_Empty			onRegister;
		public event OnUserInput_SelectString	onLoginWithFacebook;

		public override void
		SetContentView (int layoutResID)
		{
			// SetupUI runs in the same UI-thread delegate right after the layout is set, so the
			// fields stay null until that delegate has run.
			CydeRio_Tools.RunOnUIThread (() =>
				{
					base.SetContentView (layoutResID);
					SetupUI ();
				});
		}

		protected virtual void
		SetupUI()
		{
			mEditTextUsername = Utils.CastedViewWithTag<EditText>(this, USERNAMETEXT);
			mEditTextPassword = Utils.CastedViewWithTag<EditText>(this, PASSWORDTEXT);
			mEditTextPassword.KeyPress += OnKeyPressed;
			Utils.CastedViewWithTag<LinearLayout>(this, LOGINBUTTON).Click += OnLogin;
			Utils.CastedViewWithTag<LinearLayout>(this, CANCELBUTTON).Click += OnCancel;
			Utils.CastedViewWithTag<LinearLayout>(this, REGISTERBUTTON).Click += OnRegister;
			Utils.CastedViewWithTag<LinearLayout>(this, FORGOTBUTTON).Click += OnForgotPassword;
		}

		public bool OnBackPressedInPopup()
		{
			if (onCancel != null) {
				onCancel ();
			}

			// Back is always reported as handled, whether or not anyone listens to onCancel.
			return true;
		}

		protected virtual void
		OnLogin(object sender, EventArgs e)
		{
			if (onLogin != null) {
				onLogin (mEditTextUsername.Text, mEditTextPassword.Text);
			}
		}

		protected virtual void
		OnCancel(object sender, EventArgs e)
		{
			if (onCancel != null) {
				onCancel ();
			}
		}

		protected virtual void
		OnRegister(object sender, EventArgs e)
		{
			if (onRegister != null) {
				onRegister ();
			}
		}

		protected virtual void
		OnForgotPassword(object sender, EventArgs e)
		{
			if (onForgotPassword != null) {
				onForgotPassword (mEditTextUsername.Text);
			}
		}

		protected virtual void OnKeyPressed (object sender, View.KeyEventArgs e)
		{
			if (e != null)
			{
				if (e.KeyCode == Keycode.Enter) 
				{
					InputMethodManager inputManager = (InputMethodManager)this.GetSystemService (Context.InputMethodService);
					inputManager.HideSoftInputFromWindow (((EditText)sender).ApplicationWindowToken, HideSoftInputFlags.NotAlways);
				}
				else
				{
					// Xamarin marks KeyPress as handled by default, so any other key is released
					// here to reach the EditText. Enter stays consumed and does not raise onLogin.
					e.Handled = false;
				}
			}
		}
	}
}
