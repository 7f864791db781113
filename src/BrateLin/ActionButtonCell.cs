using System;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;
using Animation = Android.Views.Animations.Animation;

namespace BrateLin
{
	/// <summary>
	/// Wrapper class for a basic action button, use GetElementToDisplay to retrieve a view object which can 
	/// be added to a LinearLayout
	/// </summary>
	public class ActionButtonCell
	{

		/// <summary>
		/// The inflated button, exposed through CellView so it can be added to a layout.
		/// </summary>
		protected View mView;

		protected String mUrl;

		/// <summary>
		/// OnClick listener for when ViewClicked is clicked on
		/// </summary>
		public event OnUserInput_SelectString onClicked;

		public View CellView {
			get{ return mView; }
		}

		/// <summary>
		/// Constructor for Wrapper class for a basic action button, use GetElementToDisplay to retrieve a view object
		/// which can be added to a LinearLayout
		/// </summary>
		/// <param name="aUrl">URL of page to go to when clicked</param>
		public ActionButtonCell (LayoutInflater aInflater, string aSubTitle, string aTitle, String aIcon, int aIconAction, string aUrl, Color aBackgroundColor, bool aShowComplete = false, bool aUserComplete = false)
		{

			mUrl = aUrl;
			// Inflated with no parent, so the layout params come from whichever container it is
			// added to.
			mView = aInflater.Inflate (Resource.Layout.cell_actionbutton, null);
			mView.Click += ViewClicked;

			// Options are posted to the UI thread, so they may be applied after the constructor
			// returns.
			MainActivity.INSTANCE.RunOnUiThread (() => {
				SetOptions (aSubTitle, aTitle, aIcon, aIconAction, aBackgroundColor, aShowComplete, aUserComplete);
			});
		}

		protected void BuildUI ()
		{
		}

		/// <summary>
		/// A null subtitle hides the subtitle text. A null icon hides the whole subtitle row. An
		/// aIconAction of -1 keeps the layout's own action image.
		/// </summary>
		public void SetOptions (string aSubTitle, string aTitle, String aIcon, int aIconAction, Color aBackgroundColor, bool aShowComplete = false, bool aUserComplete = false)
		{

			TextView textViewSubTitle = mView.FindViewById<TextView>(Resource.Id.textViewSubTitle);
			TextView textViewTitle = mView.FindViewById<TextView>(Resource.Id.textViewTitle);
			ImageView imageViewIcon = mView.FindViewById<ImageView>(Resource.Id.imageView11);
			ImageView imageViewAction = mView.FindViewById<ImageView>(Resource.Id.imageView12);
			LinearLayout linearLayoutSubTitle = mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSubTitle);
			LinearLayout linearLayoutBg = mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutBg);
			ImageView imageViewComplete = mView.FindViewById<ImageView>(Resource.Id.imageViewCheck);

			textViewSubTitle.Typeface = MainActivity.FONT_REGULAR;
			textViewTitle.Typeface = MainActivity.FONT_SEMIBOLD;

			if (aSubTitle == null) {
				textViewSubTitle.Visibility = ViewStates.Gone;
			} else {
				textViewSubTitle.Text = aSubTitle;
			}

			if (aIcon == null) {
				linearLayoutSubTitle.Visibility = ViewStates.Gone;
			} else {
				linearLayoutSubTitle.Visibility = ViewStates.Visible;
			}

			if (aIconAction != -1) {
				imageViewAction.SetImageResource (aIconAction);
			}

			textViewTitle.Text = aTitle;
			AndroidTools.SetDrawableBackgroundColor(linearLayoutBg.Background, aBackgroundColor);


			// A completed item shows the checked image and replaces the background colour set
			// above.
			if (aShowComplete == true) {

				imageViewComplete.Visibility = ViewStates.Visible;

				if (aUserComplete == true) {
					imageViewComplete.SetImageResource (Resource.Drawable.checkOn1);
					AndroidTools.SetDrawableBackgroundColor (linearLayoutBg.Background, Color.Rgb (23, 132, 175));
				} else {
					imageViewComplete.SetImageResource (Resource.Drawable.checkoff1);

				}

			} else {
				imageViewComplete.Visibility = ViewStates.Gone;
			}


		}

		/// <summary>
		/// Event origiginating from clicking "ViewClicked", called via onclicked or simply redirecting to webview
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event</param>
		public void ViewClicked(object sender, EventArgs e)
		{
			if (onClicked != null) {
				onClicked (mUrl);
			} else {				
				CydeRio_App.INSTANCE.NavigateToUrl(mUrl);
			}
		}



	}
}
