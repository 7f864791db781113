/*
 * Android helpers for converting units from the display metrics of MainActivity.INSTANCE, tinting
 * drawables, looking up views and activities, and loading images without using much memory. Large
 * images load in three steps: LoadLargeImage reads only the bounds, CalculateInSampleSize picks a
 * power-of-two downsampling factor for an 800x800 target, and the decode applies that factor and
 * then rotates by the EXIF orientation. The Utils extension methods forward to AndroidTools or
 * search for a view by tag, so callers can call them on the object itself.
 */
using System;

using System.Net.Http;
using System.Net.Http.Headers;

using System.Threading.Tasks;

using Android.App;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using Android.Graphics.Drawables;

using Newtonsoft.Json;

using CydeRio.Core;

using Plugin.Media.Abstractions;
using System.Runtime;
using Android.Media;

namespace BrateLin
{
	public class ViewActivityHolder
	{
		public View View { get; set; }
		public Activity Activity { get; set; }
		public string ClassName { get; set; }
	}

	public static class Utils
	{
		public static int PixelsToDp(this int pixels)
		{
			return AndroidTools.PixelsToDp(pixels);
		}
		public static Bitmap GetResizedBitmap(this Bitmap bm, int newHeight, int newWidth)
		{
			return AndroidTools.GetResizedBitmap(bm, newHeight, newWidth);
		}
		/// <summary>
		/// Finds the first view under the activity's content root whose tag equals the number's
		/// string form, so tag 5 matches a view tagged "5". Convert.ChangeType returns the view
		/// when it already is a T and throws InvalidCastException otherwise.
		/// </summary>
		public static T CastedViewWithTag<T>(this Activity vc, int aTag)
		{
			return (T)Convert.ChangeType(vc.FindViewById(Android.Resource.Id.Content).FindViewWithTag(aTag.ToString()), typeof(T));
		}
		public static T CastedViewWithTag<T>(this Android.Support.V4.App.FragmentActivity vc, int aTag)
		{
			return (T)Convert.ChangeType(vc.FindViewById(Android.Resource.Id.Content).FindViewWithTag(aTag.ToString()), typeof(T));
		}
		public static T CastedViewWithTag<T>(this View vc, int aTag)
		{
			return (T)Convert.ChangeType(vc.FindViewWithTag(aTag.ToString()), typeof(T));
		}
	}

    public class AndroidTools
	{
		/// <summary>
		/// Treats the input as density-independent units and returns pixels, truncated: at a
		/// density of 2.0, 10 gives 20.
		/// </summary>
		public static int PixelsToDp(int pixels)
		{
			return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, pixels, MainActivity.INSTANCE.Resources.DisplayMetrics);
		}

		public static LinearLayout.LayoutParams GetContainerOfHeight(int aHeight)
		{
			return new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent)
			{
				Height = PixelsToDp(aHeight)
			};
		}

		/// <summary>
		/// Only shape and gradient drawables are recolored; any other drawable is left as it is.
		/// </summary>
		public static void SetDrawableBackgroundColor(Drawable d, Android.Graphics.Color c)
		{
			if (d is ShapeDrawable)
			{
				((ShapeDrawable)d).Paint.Color = c;
			}
			else if (d is GradientDrawable)
			{
				((GradientDrawable)d).SetColor(c);
			}
		}

		/// <summary>
		/// The same string is the key for both the view from MainActivity.INSTANCE and the activity
		/// in its LocalActivityManager.
		/// </summary>
		public static ViewActivityHolder GetActivityFromString(string aTypeString, System.Type aType)
		{
			View view = MainActivity.INSTANCE.GetViewFromIntent(aTypeString, aType);
			Activity activity = MainActivity.INSTANCE.LocalActivityManager.GetActivity(aTypeString);

			return new ViewActivityHolder()
			{
				Activity = activity,
				View = view,
				ClassName = aTypeString
			};
		}

		/// <summary>
		/// Expects options already filled by a bounds-only decode, as GetBitmapOptionsOfImageAsync
		/// does, since CalculateInSampleSize reads OutWidth and OutHeight.
		/// </summary>
		public async static Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(string aPath, BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Calculate inSampleSize
			options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

			// Decode bitmap with inSampleSize set
			options.InJustDecodeBounds = false;

			Bitmap oldBitmap = await BitmapFactory.DecodeFileAsync(aPath, options);

			float result = 0;

			ExifInterface ei = new ExifInterface(aPath);
			int orientation = ei.GetAttributeInt(ExifInterface.TagOrientation, -1);
			// Only the three rotation values turn the image; any other value, including the -1
			// default when the tag is missing, returns the decoded bitmap unchanged.
			switch (orientation)
			{
				case (int)Android.Media.Orientation.Rotate90:
					result = 90;
					break;
				case (int)Android.Media.Orientation.Rotate180:
					result = 180;
					break;
				case (int)Android.Media.Orientation.Rotate270:
					result = 270;
					break;
			}

			if(result == 0)
            {
				return oldBitmap;
            }

			Matrix newBitmapMatrix = new Matrix();
			newBitmapMatrix.PostRotate(result);

			Bitmap rotatedBitmap = Bitmap.CreateBitmap(oldBitmap, 0, 0, oldBitmap.Width, oldBitmap.Height, newBitmapMatrix, false);

			// The unrotated decode is freed at once, so the caller owns only the returned bitmap.
			oldBitmap.Recycle();

			return rotatedBitmap;
		}

		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Raw height and width of image
			float h = options.OutHeight;
			float w = options.OutWidth;
			double inSampleSize = 1D;

			// Example: a 3000 high, 4000 wide image with an 800x800 request halves to 1500 and
			// 2000; both exceed 800, so the size becomes 2, then 750 is not above 800 and 2 is
			// returned. An image within the request keeps 1.
			if (h > reqHeight || w > reqWidth)
			{
				int halfHeight = (int)(h / 2);
				int halfWidth = (int)(w / 2);

				// Calculate the largest inSampleSize value that is a power of 2 and keeps both
				// height and width larger than the requested height and width.
				while ((halfHeight / inSampleSize) > reqHeight
						&& (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 2;
				}
			}

			return (int)inSampleSize;
		}


		public async static Task<BitmapFactory.Options> GetBitmapOptionsOfImageAsync(string aPath)
		{
			BitmapFactory.Options options = new BitmapFactory.Options()
			{
				InJustDecodeBounds = true
			};
			// With InJustDecodeBounds set, the decode fills OutWidth and OutHeight without
			// allocating pixels, so the bitmap is normally null and the check guards the recycle.
			Bitmap myBitmap = await BitmapFactory.DecodeFileAsync(aPath, options);
			int imageHeight = options.OutHeight;
			int imageWidth = options.OutWidth;

			if (myBitmap != null)
			{
				myBitmap.Recycle();
			}

			return options;
		}

		public async static Task<Bitmap> LoadLargeImage(string aPath)
		{
			BitmapFactory.Options options = await GetBitmapOptionsOfImageAsync(aPath);

			Bitmap output = await LoadScaledDownBitmapForDisplayAsync(aPath, options, 800, 800);

			return output;
		}

		/// <summary>
		/// Takes height before width and scales both sides by the smaller ratio, keeping the aspect
		/// ratio inside the box: 1000x500 into 200x200 gives ratios 0.2 and 0.4, so 200x100.
		/// </summary>
		public static Bitmap GetResizedBitmap(Bitmap bm, int newHeight, int newWidth)
		{
			int width = bm.Width;
			int height = bm.Height;

			float scaleWidth = ((float)newWidth) / width;
			float scaleHeight = ((float)newHeight) / height;

			float scaleFactor = System.Math.Min(scaleWidth, scaleHeight);

			// createa matrix for the manipulation
			Matrix matrix = new Matrix();
			// resize the bit map
			matrix.PostScale(scaleFactor, scaleFactor);

			// recreate the new Bitmap
			return Bitmap.CreateBitmap(bm, 0, 0, width, height, matrix, false);
		}
	}
}
