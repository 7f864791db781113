/*
 * Detail panel for one content item, built on CustomContentPanel. It adds favorite and share icons
 * and a header image with a parallax offset. PrepareControls finds the views and wires the click
 * handlers. SetupUI then shows each icon only when the content offers the matching action, and
 * loads the image through Picasso. OnDetach unhooks the handlers and drops the view references,
 * and UpdateFavorited can change the favorite icon from any thread.
 */
using System;

namespace BrateLin
{
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Support.V4.App;
	using Android.Media;
	using Android.Widget;
	using Android.Provider;
	using Android.Views;
	using Android.Text;
	using Android.Graphics;
	using Android.Util;
	using Android.Text.Style;
	using Android.Net;
	using Android.Content.Res;
	using System.Collections.Specialized;
	using CydeRio.Core;
	using Square.Picasso;


	public class ContentPanelFragment : CustomContentPanel, IScrollViewListener{
		protected ImageView mImageViewFacebookShare, mImageViewFavorite;
		protected LayoutInflater mLayoutInflater;
		protected ImageView mResourceImageView;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container,  Bundle savedInstanceState)
		{
			mLayoutInflater = inflater;

			// The view is not attached to the container here, because the fragment manager adds
			// the returned view itself.
			return inflater.Inflate(Resource.Layout.frag_contentpanel, container, false);
		}

		public override void OnDetach(){
			base.OnDetach ();
			// Assumes PrepareControls has run, since both image views are dereferenced without
			// checks.
			mImageViewFavorite.Click -= OnFavoriteClicked;
			mImageViewFavorite = null;

			mImageViewFacebookShare.Click -= FacebookShareClick;
			mImageViewFacebookShare = null;


				
			mImageViewFacebookShare = null;
			mLayoutInflater = null;
			mResourceImageView = null;

		}

		protected override void PrepareControls ()
		{
			base.PrepareControls ();
			mImageViewFacebookShare = View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Facebook);
			mImageViewFavorite = View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Favorite);

			mImageViewFacebookShare.Click += FacebookShareClick;

			mImageViewFavorite.Click += OnFavoriteClicked;
			// Stays hidden until SetupUI finds the favorite action on the content.
			mImageViewFavorite.Visibility = ViewStates.Gone;

			mResourceImageView = View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Resource);



		}

		public void SetScrollPosition(float aScrollPosition) {
			// The image view is null before PrepareControls and after OnDetach, so scroll calls
			// outside that window are ignored. The image moves at 35% of the scroll: a scroll of
			// 200 shifts it 70 pixels.
			if (mResourceImageView != null) {
				mResourceImageView.TranslationY = aScrollPosition * .35f;

			}
		}

		protected override void SetupUI()
		{
			base.SetupUI ();

			if (!mContent.ContainsActionId (Custom_App.ACTION_FAVORITE)) {
				mImageViewFavorite.Visibility = ViewStates.Gone;
			} else {
				mImageViewFavorite.Visibility = ViewStates.Visible;
			}


			if (!mContent.ContainsActionId (Custom_App.ACTION_SHARE)) {
				mImageViewFacebookShare.Visibility = ViewStates.Gone;
			}
			else
			{
				mImageViewFacebookShare.Visibility = ViewStates.Visible;
			}
				
			// Reads the first bucket, so the content must have at least one. Daily devotional
			// images span the full width at their natural height, while other images are fitted
			// and centred inside the view. An empty image name hides the view instead.
			if (mContent.Buckets [0].Name == "DailyDevotional") {
				LinearLayout.LayoutParams lLayoutParams = new LinearLayout.LayoutParams (LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
				mResourceImageView.LayoutParameters = lLayoutParams;
				mResourceImageView.RequestLayout ();

				if (mContent.Image != "") {
					Picasso.With (MainActivity.INSTANCE.BaseContext).Load (ProjectMainActivity.GetImageUrl (mContent.Image)).Into (View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Resource));
				} else {
					View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Resource).Visibility = ViewStates.Gone;
				}
			} else {
				if (mContent.Image != "") {
					Picasso.With (MainActivity.INSTANCE.BaseContext).Load (ProjectMainActivity.GetImageUrl (mContent.Image)).Fit ().CenterInside ().Into (View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Resource));
				} else {
					View.FindViewById<ImageView> (Resource.Id.ContentPanelImage_Resource).Visibility = ViewStates.Gone;
				}
			}

		}
			
		public override void UpdateFavorited(UserAction aAction){

			// Posted to the UI thread so callers on other threads can still change the icon.
			Activity.RunOnUiThread (() =>{
				if (aAction.UserCompleted) {
					mImageViewFavorite.SetImageResource (Resource.Drawable.details_favorite);
				} else {
					mImageViewFavorite.SetImageResource (Resource.Drawable.details_unfavorite);
				}
			});
		}


			
		// Facebook Share

		private void FacebookShareClick(object sender, EventArgs e){
			// Daily devotionals share StringOption2 and the name; any other content is passed
			// whole to the other Share overload.
			if (mContent.Buckets [0].Name.Equals ("DailyDevotional")) {
				Share (mContent.StringOption2, mContent.Name, mContent.GetActionById (Custom_App.ACTION_SHARE));
			} else {
				Share (mContent, mContent.GetActionById (Custom_App.ACTION_SHARE));
			}

		}
			
		// toggle for hearting items
		protected void OnFavoriteClicked(object sender, EventArgs e){
			UserAction lLikeAction = mContent.GetActionById (Custom_App.ACTION_FAVORITE);

			// The icon is swapped before Complete or UnComplete runs, so it shows the new state at
			// once. The button is only visible when the favorite action exists, so GetActionById
			// is expected to find it.
			if (lLikeAction.UserCompleted) {
				mImageViewFavorite.SetImageResource (Resource.Drawable.details_unfavorite);
				lLikeAction.UnComplete (mContent.Id);
			} else {
				mImageViewFavorite.SetImageResource (Resource.Drawable.details_favorite);
				lLikeAction.Complete (mContent.Id);
			}
		}

		protected override void EditCommitment(NameValueCollection aCollection){

			// int.Parse throws if "id" is missing or not a whole number.
			int lCommitmentId = int.Parse (aCollection ["id"]);
			Commitment lCommitment = GetCommitmentFromId (lCommitmentId);

			// The item order must match the switch indexes below: 0 completes, 1 edits, 2 removes
			// and 3 only closes the dialog.
			string[] lItems = {"Complete", "Edit", "Remove", "Cancel"};
			Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(Activity);
			dialog.SetTitle("Options");
			dialog.SetItems(lItems, (innersender, innerargs)=>{
				switch(innerargs.Which){



				case 0:
					CompleteCommitment(lCommitmentId);
					break;
				case 1:
					CHThread lThread = new CHThread ();
					lThread.Description = lCommitment.Description;
					// Editing reuses the comment box. A fresh CHThread carries the current
					// description, and the edited thread comes back with the commitment id.
					mThreadManager.ShowAddCommentBox (lThread, "edit", (CHThread r)=>{ OnUpdateCommitment (lCommitment.Id, r);});
					break;
				case 2:
					DeleteCommitment(lCommitmentId);
					break;
				case 3:
					break;
				}
			});
			dialog.Create().Show();
		}
	}
}
