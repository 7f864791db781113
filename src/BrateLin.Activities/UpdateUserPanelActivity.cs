/*
 * Shows the current user's name and picture, and lets the user replace the picture or leave to
 * update account details on the web. A taken or picked photo is decoded from its file path in two
 * passes: bounds only first, then with a power-of-two sample size aimed at 800x800. The image is
 * then rotated by its EXIF orientation, scaled to fit 800x800, compressed to JPEG and handed as
 * bytes to onTakePicture subscribers. SetUser and SetUserIcon store the user and redraw on the UI
 * thread with Picasso.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Square.Picasso;
using Plugin.Media;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using CydeRio.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Android;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Media;
using Java.Lang;
using Exception = System.Exception;

namespace BrateLin.Activities {
    [Activity(Label = "myZALVALIN")]
    public class UpdateUserPanelActivity : Activity, IUpdateUserPanel, IPhotoPicker {

        public event OnUserInput_UpdateUser onUpdateUser;
        public event OnUserInput_SelectByteArray onTakePicture;
        public event OnUserInput_SelectString onMergeWithFacebook;
        

        private ImageView mImageViewUser;
        private TextView mTextViewUserName;
        private ProgressBar mProgressBarUser;

        private User mUser;
        

        protected override void OnCreate(Bundle bundle) {
            
            base.OnCreate(bundle);
            
            SetContentView(Resource.Layout.UpdateUserMainLayout);
            PrepareControls();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
        }

        /// <summary>
        /// Takes height before width. It scales by the smaller of the two ratios, so the result
        /// fits inside the box with aspect ratio kept, and small images are enlarged. For example,
        /// 1600x1200 into 800x800 gives factors 0.5 and 0.667, uses 0.5, and yields 800x600.
        /// </summary>
        public Bitmap GetResizedBitmap(Bitmap bm, int newHeight, int newWidth)
        {

            int width = bm.Width;
            int height = bm.Height;

            float scaleWidth = ((float) newWidth) / width;
            float scaleHeight = ((float) newHeight) / height;
            float factor = System.Math.Min(scaleWidth, scaleHeight);
            
            Matrix matrix = new Matrix();
            matrix.PostScale(factor, factor);

            // create the new Bitmap object
            Bitmap resizedBitmap = Bitmap.CreateBitmap(bm, 0, 0, width, height, matrix, false);
            return resizedBitmap;
        }
        
        /// <summary>
        /// Needs OutWidth and OutHeight from a bounds-only decode. The factor starts at 1 and
        /// doubles while both half-dimensions divided by it stay above the request. For 4000x3000
        /// at 800x800, the halves are 2000x1500: factor 1 passes and becomes 2, then 750 is not
        /// above 800, so the result is 2. An image no larger than requested returns 1.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float height = options.OutHeight;
            float width = options.OutWidth;
            double inSampleSize = 1D;

            if (height > reqHeight || width > reqWidth)
            {
                int halfHeight = (int)height / 2;
                int halfWidth = (int)width / 2;

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                    && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return (int) inSampleSize;
        }

        /// <summary>
        /// The options must already carry the bounds from GetBitmapOptionsOfImageAsync. Turning
        /// InJustDecodeBounds off makes this second decode return pixels.
        /// </summary>
        public async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(string aPath, BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            
            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            Bitmap bitmap = await BitmapFactory.DecodeFileAsync(aPath, options);
            
            // EXIF orientation 90, 180 or 270 rotates by that angle. Any other value, including
            // the default -1, returns the bitmap as decoded.
            float rotationAngle = 0;
            ExifInterface exif = new ExifInterface(aPath);
            int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, -1);
            switch(orientation) {
                case (int)Android.Media.Orientation.Rotate90:
                    rotationAngle = 90;
                    break;
                
                case (int)Android.Media.Orientation.Rotate180:
                    rotationAngle = 180;
                    break;
                
                case (int)Android.Media.Orientation.Rotate270:
                    rotationAngle = 270;
                    break;
            }
            
            if (rotationAngle == 0) return bitmap;
            
            Matrix matrix = new Matrix();
            matrix.PostRotate(rotationAngle);
            
            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);
            
        }

        /// <summary>
        /// A bounds-only decode fills OutWidth and OutHeight without keeping pixels; the same
        /// options object is reused for the real decode.
        /// </summary>
        public async Task<BitmapFactory.Options> GetBitmapOptionsOfImageAsync(string aPath)
        {
           
            BitmapFactory.Options options = new BitmapFactory.Options();

            // The inJustDecodeBounds property is set to true to avoid memory allocation.
            options.InJustDecodeBounds = true;
            
            await BitmapFactory.DecodeFileAsync(aPath, options);

            int height = options.OutHeight;
            int width = options.OutWidth;
            return options;
        }
        
        /// <summary>
        /// Here 800x800 only picks the sample size; the exact fit happens later in UploadBitmap.
        /// </summary>
        public async Task<Bitmap> LoadLargeImage(string aPath)
        {
            BitmapFactory.Options options = await GetBitmapOptionsOfImageAsync(aPath);

            // Calculate inSampleSize and read bitmap
            Bitmap lScaledBitmap = await LoadScaledDownBitmapForDisplayAsync(aPath, options, 800, 800);

            return lScaledBitmap;
        }
        
        /// <summary>
        /// Re-encodes to JPEG at quality 60. The bytes go only to onTakePicture subscribers, and
        /// with none attached nothing is invoked.
        /// </summary>
        public void UploadBitmap(Bitmap b) {
            Bitmap lBitmapResized = GetResizedBitmap(b, 800, 800);
            MemoryStream lMemoryStream = new MemoryStream();
            lBitmapResized.Compress(Bitmap.CompressFormat.Jpeg, 60, lMemoryStream);
            byte[] lBitmapData = lMemoryStream.ToArray();
            if (lBitmapData != null && onTakePicture != null) {
                onTakePicture.Invoke(lBitmapData);
            }
        }

        /// <summary>
        /// A null decode result ends the chain without uploading.
        /// </summary>
        public async void LoadBitmapFromDisk(string aPath) {
            Bitmap lBitmapHiRes = await LoadLargeImage(aPath);
            if (lBitmapHiRes != null) {
                UploadBitmap(lBitmapHiRes);
            }
        }
        
        /// <summary>
        /// The view update is posted to the UI thread, so callers need not be on it.
        /// </summary>
        public void SetUser(User aUser) {
            mUser = aUser;
            RunOnUiThread(() =>
            {
                SetupUser();
            });
        }

        /// <summary>
        /// Redraws only the picture; the name is left as it is.
        /// </summary>
        public void SetUserIcon(User aUser) {
            mUser = aUser;
            CydeRio_Tools.RunOnUIThread(() =>
            {
                SetupUserIcon();
            });
        }
        

        private void PrepareControls() {        
            
            mImageViewUser = FindViewById<ImageView>(Resource.Id.imageViewUser);
            mTextViewUserName = FindViewById<TextView>(Resource.Id.textViewUserName);
            
            LinearLayout buttonChangeInformation = FindViewById<LinearLayout>(Resource.Id.linearLayoutButtonChangeInformation);
            LinearLayout buttonTakePicture = FindViewById<LinearLayout>(Resource.Id.linearLayoutButtonTakePicture);
            LinearLayout buttonChooseNewImage = FindViewById<LinearLayout>(Resource.Id.linearLayoutButtonChooseNewImage);

            buttonChangeInformation.Click += linearLayoutButtonChangeInformation_Click;
            buttonTakePicture.Click += linearLayoutButtonTakePicture_Click;
            buttonChooseNewImage.Click += linearLayoutChooseNewImage_Click;
            
            SetTheme();
            SetLang();
        }

        protected virtual void SetTheme() {
            
        }

        protected virtual void SetLang() {
            TextView buttonTakePicture = FindViewById<TextView>(Resource.Id.buttonSetHomeImage1);
            buttonTakePicture.SetText(Lang.BUTTON_TAKENEWIMAGE, TextView.BufferType.Normal);
            
            TextView buttonChooseNewImage = FindViewById<TextView>(Resource.Id.buttonSetHomeImage);
            buttonChooseNewImage.SetText(Lang.BUTTON_CHOOSENEWIMAGE, TextView.BufferType.Normal);
        }
        

        private void SetupUser() {
            mTextViewUserName.Text = string.Format("{0} {1}", mUser.Firstname, mUser.Lastname);
            // Loads the URL that GetImageUrl gives for the user's icon. Fit and CenterInside scale
            // it inside the view without cropping.
            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(mUser.Icon)).Fit().CenterInside().Into(mImageViewUser);
        }

        private void SetupUserIcon() {
            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(mUser.Icon)).Fit().CenterInside().Into(mImageViewUser);
        }

        private void SetProgress(float progress) {
        }

        /// <summary>
        /// Passes this activity, which implements IPhotoPicker, to the main activity.
        /// </summary>
        private void linearLayoutChooseNewImage_Click(object sender, EventArgs e) {
            MainActivity.INSTANCE.TryChoosePhoto(this);
        }

        private void linearLayoutButtonTakePicture_Click(object sender, EventArgs e) {
            MainActivity.INSTANCE.TryTakePhoto(this);
        }

        /// <summary>
        /// Permissions are requested only after Ok is tapped, and they are requested on the main
        /// activity instance, so the result is delivered to that activity.
        /// </summary>
        public void ShowExplanation(string title, string message, string[] permissions, int permissionRequestCode) {
            
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetPositiveButton("Ok", (senderAlert, args) =>
            {
                Android.Support.V4.App.ActivityCompat.RequestPermissions(MainActivity.INSTANCE, permissions, permissionRequestCode);
            });
            alert.Create().Show();
        }

        public async void PerformTakePhoto() {
            // The photo is stored under directory "CH" as PictureCapture.jpg; a null result ends
            // here without decoding.
            MediaFile mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "CH", Name = "PictureCapture.jpg" });
            if (mediaFile != null) {
                LoadBitmapFromDisk(mediaFile.Path);
            }
        }

        public async Task PerformChoosePhoto() {
            // A null pick ends here without decoding.
            MediaFile file = await CrossMedia.Current.PickPhotoAsync();
            if (file != null) {
                LoadBitmapFromDisk(file.Path);
            }
        }

        /// <summary>
        /// Only the Yes choice acts. It logs the current user out, navigates the app to its opening
        /// URL, then opens the account update page through an ACTION_VIEW intent.
        /// </summary>
        private void linearLayoutButtonChangeInformation_Click(object sender, EventArgs e) {
            
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetTitle("Update Account");
            alert.SetMessage("Login on zalvalin.com to update your account information.  You will need to login again on the app to see your changes.  Continue?");
            alert.SetPositiveButton("Yes", (zsender, args) => {
                CydeRio_App.INSTANCE.currentUser.Logout();
                CydeRio_App.INSTANCE.NavigateToUrl(Config.APP_OPENURL);    

                Android.Net.Uri uri = Android.Net.Uri.Parse(Config.APP_EXTERNALACCOUNTUPDATE);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);

            });
            alert.SetNegativeButton("Not Now", (zsender, args) => {
                
            });
            alert.Create().Show();
        }


        private void linearLayoutButtonUpdateInformation_Click(object sender, EventArgs e) {
        }
    }
}
