using System;
using System.Linq;
using Android.Animation;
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
	public class GoalButtonCell
	{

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
		public GoalButtonCell (LayoutInflater aInflater, string aSubTitle, String aIcon, int aIconAction, string aUrl, float aProgress, Color aBackgroundColor, Color aBarBackground)
		{

			mUrl = aUrl;
			// Inflated without a parent, so the root's XML layout params are not applied until the
			// view is added to a layout.
			mView = aInflater.Inflate (Resource.Layout.cell_goalbutton, null);
			mView.Click += ViewClicked;

			// SetOptions is posted to the UI thread. The cell may be unpopulated when the
			// constructor returns, even when called on the UI thread.
			MainActivity.INSTANCE.RunOnUiThread (() => {
				SetOptions (aSubTitle, aIcon, aIconAction, aProgress, aBackgroundColor, aBarBackground);
			});
		}

		protected void BuildUI ()
		{
		}

		public void SetOptions (string aSubTitle, String aIcon, int aIconAction, float aPercent, Color aBackgroundColor, Color aBarBackground)
		{

			TextView textViewSubTitle = mView.FindViewById<TextView>(Resource.Id.textViewSubTitle);
			ImageView imageViewIcon = mView.FindViewById<ImageView>(Resource.Id.imageView11);
			ImageView imageViewAction = mView.FindViewById<ImageView>(Resource.Id.imageView12);
			LinearLayout linearLayoutSubTitle = mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutSubTitle);
			LinearLayout linearLayoutBg = mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutBg);
			LinearLayout linearLayoutGoal = mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutGoal);

			textViewSubTitle.Typeface = MainActivity.FONT_SEMIBOLD;

			if (aSubTitle == null) {
				textViewSubTitle.Visibility = ViewStates.Gone;
			} else {
				textViewSubTitle.Text = aSubTitle;
			}

			if (aIcon == null) {
				linearLayoutSubTitle.Visibility = ViewStates.Gone;
			} else {
				linearLayoutSubTitle.Visibility = ViewStates.Visible;
				Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(aIcon)).Fit().CenterInside().Into(imageViewIcon);
			}

			// -1 keeps the layout's default action image.
			if (aIconAction != -1) {
				imageViewAction.SetImageResource (aIconAction);
			}

			// A null subtitle leaves the TextView hidden and empty.
			textViewSubTitle.Text = aSubTitle;
			AndroidTools.SetDrawableBackgroundColor(linearLayoutBg.Background, aBackgroundColor);
			AndroidTools.SetDrawableBackgroundColor(linearLayoutGoal.Background, aBarBackground);



			// Pivot at 0 makes the bar grow from the left edge. aPercent is a fraction of full
			// width: 0.4 ends at 40%.
			mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutProgress).PivotX = 0;
			mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutProgress).ScaleX = 0;

			ObjectAnimator animation = ObjectAnimator.OfFloat (mView.FindViewById<LinearLayout>(Resource.Id.linearLayoutProgress), "scaleX", 0, aPercent);
			animation.SetDuration (500);
			animation.Start ();

		}

		/// <summary>
		/// Event origiginating from clicking "ViewClicked", called via onclicked or simply redirecting to webview
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Event</param>
		public void ViewClicked(object sender, EventArgs e)
		{
			// A subscriber replaces the default behaviour. Without one, the URL opens in the app.
			if (onClicked != null) {
				onClicked (mUrl);
			} else {				
				CydeRio_App.INSTANCE.NavigateToUrl(mUrl);
			}
		}



	}
}
