/*
 * An Android activity serving as the registration panel: after the layout is set, it looks up ten
 * inputs and two buttons by integer tag. Register first checks that the two password fields match,
 * and shows an alert and stops if they don't. Otherwise it raises onRegister with every field's
 * text and the e-mail checkbox as a string. Cancel and the back key both raise onCancel, and back
 * always counts as handled.
 */
using System;
using Android.Widget;
using CydeRio.Core;
using BrateLin;

namespace CydeRio.UI.CoreV5
{
	[Android.App.Activity(Label = "myZALVALIN")]
	public class RegisterPanel : Android.App.Activity, IRegisterPanel, IBackablePopup
	{
		/// <summary>
		/// These are the values of the view tags in the layout. SetupUI uses each lookup without a
		/// check, so all twelve are expected.
		/// </summary>
		public const int FIRSTNAMETEXT = 10;
		public const int LASTNAMETEXT = 20;
		public const int EMAILTEXT = 30;
		public const int ZIPTEXT = 40;
		public const int USERNAMETEXT = 50;
		public const int PASSWORDTEXT = 60;
		public const int CONFIRMPASSWORDTEXT = 70;
		public const int DATEOFBIRTHTEXT = 80;
		public const int GENDERTEXT = 90;
		public const int GETEMAILCHECKBOX = 100;
		public const int REGISTERBUTTON = 110;
		public const int CANCELBUTTON = 120;

		EditText mEditTextFirstName;
		EditText mEditTextLastName;
		EditText mEditTextEmail;
		EditText mEditTextZip;
		EditText mEditTextUsername;
		EditText mEditTextPassword;
		EditText mEditTextConfirmPassword;
		EditText mEditTextDateOfBirth;
		EditText mEditTextGender;
		CheckBox mCheckBoxGetEmail;

		public event OnUserInput_Register	onRegister;
		public event OnUserInput_Empty		onCancel;

		public override void
		SetContentView (int layoutResID)
		{
			CydeRio_Tools.RunOnUIThread (() =>
				{
					base.SetContentView (layoutResID);
					SetupUI ();
				});
		}

		protected virtual void
		SetupUI()
		{
			mEditTextFirstName = Utils.CastedViewWithTag<EditText>(this, FIRSTNAMETEXT);
			mEditTextLastName = Utils.CastedViewWithTag<EditText>(this, LASTNAMETEXT);
			mEditTextEmail = Utils.CastedViewWithTag<EditText>(this, EMAILTEXT);
			mEditTextZip = Utils.CastedViewWithTag<EditText>(this, ZIPTEXT);
			mEditTextUsername = Utils.CastedViewWithTag<EditText>(this, USERNAMETEXT);
			mEditTextPassword = Utils.CastedViewWithTag<EditText>(this, PASSWORDTEXT);
			mEditTextConfirmPassword = Utils.CastedViewWithTag<EditText>(this, CONFIRMPASSWORDTEXT);
			mEditTextDateOfBirth = Utils.CastedViewWithTag<EditText>(this, DATEOFBIRTHTEXT);
			mEditTextGender = Utils.CastedViewWithTag<EditText>(this, GENDERTEXT);
			mCheckBoxGetEmail = Utils.CastedViewWithTag<CheckBox>(this, GETEMAILCHECKBOX);
			Utils.CastedViewWithTag<LinearLayout>(this, REGISTERBUTTON).Click += OnRegister;
			Utils.CastedViewWithTag<LinearLayout>(this, CANCELBUTTON).Click += OnCancel;
		}

		public bool OnBackPressedInPopup()
		{
			if (onCancel != null) {
				onCancel ();
			}

			return true;
		}

		protected virtual void
		OnRegister(object sender, EventArgs e)
		{
			// This is plain string equality, so a trailing space or a change of case counts as a
			// mismatch: "abc" against "abc " shows the alert and onRegister is not raised.
			if (mEditTextPassword.Text != mEditTextConfirmPassword.Text) {
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (this);
				builder.SetTitle ("Passwords Do Not Match");
				builder.SetMessage ("");
				// The button's handler is empty, so pressing it only closes the dialog.
				builder.SetNegativeButton ("Okay", (zsender, args) => {

				});
				var dialog = builder.Create ();
				dialog.Show ();

				return;
			}

			if (onRegister != null) {
				// Checked.ToString() gives "True" or "False", which is lowered here to "true" or
				// "false". The last argument is always null.
				onRegister (mEditTextFirstName.Text, mEditTextLastName.Text, mEditTextEmail.Text, mEditTextZip.Text,
					mEditTextUsername.Text, mEditTextPassword.Text, mEditTextDateOfBirth.Text, mEditTextGender.Text,
					mCheckBoxGetEmail.Checked.ToString().ToLower(), null);
			}
		}

		protected virtual void
		OnCancel(object sender, EventArgs e)
		{
			if (onCancel != null) {
				onCancel ();
			}
		}
	}
}
