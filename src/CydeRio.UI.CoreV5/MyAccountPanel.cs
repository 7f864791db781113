/*
 * Edits the signed-in user's profile: name, email, zip, a new password with confirmation, a
 * reply-notification switch and a profile photo. SetContentView inflates the layout on the UI
 * thread and then calls SetupUI, which looks up controls by tag and connects handlers. SetUser or
 * SetUserIcon must be called after that step, because both fill in those controls from the stored
 * User. Saving checks the two password fields and then raises onUpdateUser. A photo is taken or
 * picked, then loaded, shrunk, compressed to JPEG and passed as bytes to onTakePicture.
 */
using System;
using System.IO;
using System.Net.Http;
using CydeRio.Core;
using Android.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android;
using Android.Graphics;
using BrateLin;

using Android.Content.PM;
using Android.Net;
using Plugin.Permissions;
using System.Threading.Tasks;



using Android.Support.V4.App;

namespace CydeRio.UI.CoreV5
{
	[Activity (Label = "myZALVALIN")]
	public class MyAccountPanel : Android.App.Activity, IUpdateUserPanel, IPhotoPicker
	{
		/// <summary>
		/// Tag values that SetupUI uses with Utils.CastedViewWithTag to find each control.
		/// </summary>
		public const int CHOOSEPHOTOBUTTON = 10;
		public const int TAKEPICTUREBUTTON = 20;
		public const int UPDATEINFORMATIONBUTTON = 30;
		public const int USERNAMELABEL = 40;
		public const int FIRSTNAMETEXT = 50;
		public const int EMAILTEXT = 60;
		public const int PASSWORDTEXT = 70;
		public const int CONFIRMPASSWORDTEXT = 80;
		public const int LASTNAMETEXT = 90;
		public const int ZIPTEXT = 100;
		public const int USERICON = 110;
		public const int REPLYNOTIFICATIONSSWITCH = 120;

		/// <summary>
		/// The user most recently passed to SetUser or SetUserIcon; SetupUser and SetupUserIcon
		/// read from it.
		/// </summary>
		protected User					mUser;
		protected ImageView				mImageViewUser;
		protected TextView				mTextViewUserName;

		protected LinearLayout		 	mUpdateUserButton;
		protected LinearLayout			mTakePictureButton;			
		protected LinearLayout 			mChoosePictureButton;

		protected EditText				mEditTextFirstName;
		protected EditText				mEditTextLastName;
		protected EditText				mEditTextEmail;
		protected EditText				mEditTextEnterNewPassword;
		protected EditText				mEditTextConfirmNewPassword;
		protected EditText				mEditTextZip;
		protected CheckBox				mCheckBoxNotifications;


		public event OnUserInput_UpdateUser			onUpdateUser;
		public event OnUserInput_SelectByteArray	onTakePicture;
		public event OnUserInput_SelectString		onMergeWithFacebook;

		public override void
		SetContentView (int layoutResID)
		{
			// Views are looked up in SetupUI, so the layout must be inflated first and on the UI
			// thread.
			CydeRio_Tools.RunOnUIThread (() =>
				{
					base.SetContentView (layoutResID);
					SetupUI ();
				});
		}

		protected override void
		OnSaveInstanceState (Bundle outState)
		{
		}

		protected virtual void
		SetupUI ()
		{
			mImageViewUser = Utils.CastedViewWithTag<ImageView>(this, USERICON);
			mTextViewUserName = Utils.CastedViewWithTag<TextView>(this, USERNAMELABEL);
			mCheckBoxNotifications = Utils.CastedViewWithTag<CheckBox>(this, REPLYNOTIFICATIONSSWITCH);

			mEditTextFirstName = Utils.CastedViewWithTag<EditText>(this, FIRSTNAMETEXT);
			mEditTextZip = Utils.CastedViewWithTag<EditText>(this, ZIPTEXT);
			mEditTextLastName = Utils.CastedViewWithTag<EditText>(this, LASTNAMETEXT);
			mEditTextEmail = Utils.CastedViewWithTag<EditText>(this, EMAILTEXT);
			mEditTextEnterNewPassword = Utils.CastedViewWithTag<EditText>(this, PASSWORDTEXT);
			mEditTextConfirmNewPassword = Utils.CastedViewWithTag<EditText>(this, CONFIRMPASSWORDTEXT);

			mEditTextFirstName.KeyPress += OnKeyPress;
			mEditTextLastName.KeyPress += OnKeyPress;
			mEditTextEmail.KeyPress += OnKeyPress;
			mEditTextEnterNewPassword.KeyPress += OnKeyPress;
			mEditTextConfirmNewPassword.KeyPress += OnKeyPress;
			mEditTextZip.KeyPress += OnKeyPress;

			mUpdateUserButton = Utils.CastedViewWithTag<LinearLayout>(this, UPDATEINFORMATIONBUTTON);
			mTakePictureButton = Utils.CastedViewWithTag<LinearLayout>(this, TAKEPICTUREBUTTON);
			mChoosePictureButton = Utils.CastedViewWithTag<LinearLayout>(this, CHOOSEPHOTOBUTTON);


			mUpdateUserButton.Click += OnSaveUser;
			mTakePictureButton.Click += OnTakePicture;
			mChoosePictureButton.Click += OnChosePicture;
		}

		protected override void
		OnDestroy ()
		{
			base.OnDestroy ();

			// This assumes SetupUI has already run, since the button fields are assigned there.
			mUpdateUserButton.Click -= OnSaveUser;
			mTakePictureButton.Click -= OnTakePicture;
			mChoosePictureButton.Click -= OnChosePicture;
		}

		protected virtual void 
		OnKeyPress (object sender, View.KeyEventArgs e)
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
					// Any key other than Enter is left unhandled so the EditText processes it
					// normally; Enter only hides the keyboard.
					e.Handled = false;
				}
			}
		}

		protected virtual void
		SetupUser ()
		{
			mTextViewUserName.Text = string.Format ("{0} {1}", mUser.Firstname, mUser.Lastname);
			mEditTextFirstName.Text = mUser.Firstname;
			mEditTextLastName.Text = mUser.Lastname;
			mEditTextEmail.Text = mUser.Email;
			mEditTextZip.Text = mUser.Zip;

			mCheckBoxNotifications.Checked = mUser.ReceiveReplyToNotification;

			// The base size of 60 is converted with PixelsToDp and used for both width and height
			// before the centre crop.
			int iconSize = 60.PixelsToDp ();

			Square.Picasso.Picasso.With (MainActivity.INSTANCE.BaseContext)
				.Load (ProjectMainActivity.GetImageUrl (mUser.Icon))
				.Transform (new RoundedCornersTransformation (30))
				.Resize (iconSize, iconSize)
				.CenterCrop ()
				.Into (mImageViewUser);
		}

		protected virtual async void 
		OnChosePicture (object sender, EventArgs e)
		{
			// Passes this panel to MainActivity as the IPhotoPicker that the photo request is made
			// for.
			MainActivity.INSTANCE.TryChoosePhoto (this);
		}

		protected virtual async void 
		OnTakePicture (object sender, EventArgs e)
		{
			MainActivity.INSTANCE.TryTakePhoto (this);
		}

		protected override async void
		OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
		}

		public void ShowExplanation (string title, string message, string[] permissions, int permissionRequestCode)
		{
			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (this);
			builder.SetTitle (title);
			builder.SetMessage (message);
			builder.SetPositiveButton ("Ok", (a, b) => {
				// Permissions are requested against MainActivity.INSTANCE with the caller's
				// request code, not against this activity.
				ActivityCompat.RequestPermissions (MainActivity.INSTANCE, permissions, permissionRequestCode);
			});
			builder.Create().Show();

		}

		public async void PerformTakePhoto()
		{
			// The capture is also saved to the album, in directory "CH" with the fixed name
			// PictureCapture.jpg.
			var mediaFile = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
			{
				SaveToAlbum = true,
				Directory = "CH",
				Name = "PictureCapture.jpg"
			});

			// A null result, such as when no photo is taken, stops the flow before anything is
			// loaded or uploaded.
			if (mediaFile != null) {
				LoadBitmapFromDisk(mediaFile.Path);
			}
		}

		public async Task PerformChoosePhoto()
		{
			var mediaFile = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();

			if (mediaFile != null) { 
				LoadBitmapFromDisk(mediaFile.Path);
			}
		}

		public async void LoadBitmapFromDisk(string aPath)
		{
			// Loads the file asynchronously; a null bitmap ends the flow without raising any
			// event.
			Bitmap loadedBitmap = await AndroidTools.LoadLargeImage (aPath);

			if (loadedBitmap != null) {				
				UploadBitmap (loadedBitmap);
			}
		}

		public void UploadBitmap(Bitmap aBitmap)
		{
			const int maxSize = 800;
			// Both bounds are 800, so the bitmap is scaled by AndroidTools.GetResizedBitmap to fit
			// an 800 by 800 box before compression.
			Bitmap resized = AndroidTools.GetResizedBitmap (aBitmap, maxSize, maxSize);

			MemoryStream bitmapStream = new MemoryStream();
			// JPEG quality 60 trades image detail for a smaller upload.
			resized.Compress (Bitmap.CompressFormat.Jpeg, 60, bitmapStream);

			var bytes = bitmapStream.ToArray();

			if (bytes != null && onTakePicture != null) {
				onTakePicture(bytes);
			}
		}

		protected virtual void 
		OnSaveUser (object sender, EventArgs e)
		{
			// Two empty fields count as a match, so saving without a new password passes this
			// check and sends an empty password.
			if (mEditTextEnterNewPassword.Text != mEditTextConfirmNewPassword.Text) {
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (this);
				builder.SetTitle ("Passwords Do Not Match");
				builder.SetMessage ("");
				builder.SetNegativeButton ("Okay", (zsender, args) => {
					
				});
				var dialog = builder.Create ();
				dialog.Show ();

				return;
			}

			if (onUpdateUser != null) {
				// The email text is passed twice, as the fourth and fifth arguments. The checkbox
				// becomes lowercase text, for example Checked true gives "True" and then "true".
				onUpdateUser (mEditTextFirstName.Text, mEditTextLastName.Text, mEditTextEmail.Text, mEditTextZip.Text, 
					mEditTextEmail.Text, mEditTextEnterNewPassword.Text, mCheckBoxNotifications.Checked.ToString().ToLower(), null);
			}


		}

		protected virtual void
		SetupUserIcon()
		{
			int iconSize = 60.PixelsToDp ();

			Square.Picasso.Picasso.With (MainActivity.INSTANCE.BaseContext)
				.Load (ProjectMainActivity.GetImageUrl (mUser.Icon))
				.Transform (new RoundedCornersTransformation (30))
				.Resize (iconSize, iconSize)
				.CenterCrop ()
				.Into (mImageViewUser);
		}

		public virtual void
		SetUser(User aUser)
		{
			mUser = aUser;
			// The field is set right away, but the controls are filled on the UI thread, so they
			// need SetupUI to have run.
			CydeRio_Tools.RunOnUIThread(() => 
			{
				SetupUser ();	
			});
		}

		public virtual void
		SetUserIcon(User aUser)
		{
			// Only the avatar is redrawn; the name and text fields keep their current values.
			mUser = aUser;
			CydeRio_Tools.RunOnUIThread(() => 
			{
				SetupUserIcon();	
			});
		}

	}
}
