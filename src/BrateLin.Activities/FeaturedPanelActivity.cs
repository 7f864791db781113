/*
 * Shows a featured home screen made of an auto-advancing rotator, a list of weekly items, badge
 * progress rows and an optional ad, all rebuilt from a single API response. LoadFeatured finds the
 * views, resets old state and requests the data on the UI thread; OnFeaturedLoaded turns the JSON
 * into Content, Badge and Ad objects and hands off to BuildPage, which fills the containers and
 * starts the rotator timer. A System.Timers.Timer fires on a worker thread, so t_Elapsed marshals
 * every page change back to the UI thread and treats a null mViewPager1 as the signal to stop.
 * Login, logout and page-change events from the shared CydeRio_App singleton are subscribed in
 * BuildPage and removed in OnChangePage and OnDestroy.
 */
using System;
using CydeRio.Core;
using BrateLin.Adapters;
using Android.App;
using Android.OS;
using System.Timers;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Support.V4.App;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Android.Content;

namespace BrateLin.Activities
{
	[Activity (Label = "")]			
	public class FeaturedPanelActivity : FragmentActivity, IFeaturedPanel
	{
		// core ui

		#region UI references

		protected TextView mThisWeekTextView;
		protected TextView mGrowthGoalsTextView;
		protected TextView mMeditationTextView;
		protected TextView mAdTextView;
		protected ImageView mAdImageView;
		protected LinearLayout mThisWeekContainer;
		protected LinearLayout mGrowthGoalsContainer;
		protected LinearLayout mMeditationContainer;
		protected LinearLayout mAdContainer;
		protected LinearLayout mAlarmContainer;

		#endregion

		#region Rotator Ref

		/// <summary>
		/// Set to null by OnChangePage, OnDestroy and LoadFeatured; t_Elapsed stops the timer when
		/// it finds this null.
		/// </summary>
		protected SwipeableViewPager mViewPager1;
		protected SliderFragmentAdapter mViewPagerAdapter1;
		/// <summary>
		/// Created fresh by each BuildPage with a 3500 interval; its Elapsed handler runs off the
		/// UI thread.
		/// </summary>
		protected System.Timers.Timer mViewPagerTimer;

		#endregion

		#region Data

		/// <summary>
		/// Rotator slides; its Count decides where t_Elapsed wraps back to the first slide.
		/// </summary>
		protected List<Content> mRotatorContent;
		protected List<Content> mWeeklyContent;
		protected List<Badge> mBadges;
		/// <summary>
		/// Kept from the last response that carried a non-empty "ad" object; a later response with
		/// no ad leaves it unchanged.
		/// </summary>
		protected Ad mAd;

		#endregion



		/// <summary>
		/// Raised by OnViewAd with the current ad before the ad link is opened.
		/// </summary>
		public event OnUserInput_SelectAd onViewAd;




		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView(Resource.Layout.FeaturedPanelActivity);
		}

		/// <summary>
		/// Stops the rotator and detaches handlers so the timer and the app-level events stop
		/// calling into this activity once it is destroyed.
		/// </summary>
		protected override void OnDestroy ()
		{
			if (mViewPagerTimer != null) {
				mViewPagerTimer.Stop ();
				mViewPager1 = null;
			}


			if(mAdImageView!=null)
				mAdImageView.Click -= OnViewAd;

			mThisWeekTextView = null;
			mGrowthGoalsTextView = null;
			mAdTextView = null;
			mThisWeekContainer = null;
			mGrowthGoalsContainer = null;
			mViewPager1 = null;
			mViewPagerAdapter1 = null;
			mRotatorContent = null;
			mWeeklyContent = null;



			mBadges = null;

			if(mAlarmContainer!=null)
				mAlarmContainer.Click -= OnAlarmClicked;
			mAlarmContainer = null;

			// CydeRio_App.INSTANCE outlives this activity, so its events would keep a reference to
			// it if these handlers stayed subscribed.
			CydeRio_App.INSTANCE.currentUser.onUserLogIn -= OnUserLoginChange;
			CydeRio_App.INSTANCE.currentUser.onUserLogOut -= OnUserLoginChange;
			CydeRio_App.INSTANCE.onChangePage -= OnChangePage;

			base.OnDestroy ();
		}

		protected override void OnSaveInstanceState (Bundle outState)
		{
		}



		/// <summary>
		/// Whole reload: clears the previous build, re-finds every view, sizes the rotator, applies
		/// labels and requests the home data; OnFeaturedLoaded continues the work when the response
		/// arrives.
		/// </summary>
		public virtual void LoadFeatured(){
			RunOnUiThread(() => {
					// Nulling the pager makes any tick already queued in t_Elapsed return without
					// moving a slide.
					if (mViewPagerTimer != null) {
						mViewPagerTimer.Stop ();
						mViewPager1 = null;
					}

					if(mAdImageView!=null)
						mAdImageView.Click -= OnViewAd;

					// Emptied so that BuildPage appends to blank containers instead of adding to
					// rows from an earlier load.
					if(mGrowthGoalsContainer!=null)
						mGrowthGoalsContainer.RemoveAllViews();
					if(mMeditationContainer!=null)
						mMeditationContainer.RemoveAllViews();
					if (mThisWeekContainer != null)
						mThisWeekContainer.RemoveAllViews ();

					mThisWeekTextView = null;
					mGrowthGoalsTextView = null;
					mAdTextView = null;
					mThisWeekContainer = null;
					mGrowthGoalsContainer = null;
					mMeditationContainer = null;
					mViewPager1 = null;
					mViewPagerAdapter1 = null;
					mRotatorContent = null;
					mWeeklyContent = null;


					mBadges = null;

					if(mAlarmContainer!=null)
						mAlarmContainer.Click -= OnAlarmClicked;
					mAlarmContainer = null;



					// The references are looked up again right after being nulled, so every build
					// after this point works against the current layout.
					mThisWeekTextView = FindViewById<TextView> (Resource.Id.thisWeekTextView1);
					mGrowthGoalsTextView = FindViewById<TextView> (Resource.Id.growthGoalsTextView1);
					mMeditationTextView = FindViewById<TextView> (Resource.Id.meditationTextView1);
					mAdTextView = FindViewById<TextView> (Resource.Id.adTextView1);
					mViewPager1 = FindViewById<SwipeableViewPager> (Resource.Id.viewPager1);
					mThisWeekContainer = FindViewById<LinearLayout> (Resource.Id.thisWeekContainer);
					mGrowthGoalsContainer = FindViewById<LinearLayout> (Resource.Id.growthGoalsContainer);
					mMeditationContainer = FindViewById<LinearLayout> (Resource.Id.meditationContainer);
					mAdContainer = FindViewById<LinearLayout> (Resource.Id.adContainer);
					mAdImageView = FindViewById<ImageView> (Resource.Id.adImageView);
					mAlarmContainer = FindViewById<LinearLayout> (Resource.Id.alarmContainer);






					// The isTablet resource picks the rotator height: AndroidTools.PixelsToDp of
					// 240 on tablets, of 180 otherwise.
					if(ApplicationContext.Resources.GetBoolean(Resource.Boolean.isTablet)) {
						mViewPager1.LayoutParameters.Height = AndroidTools.PixelsToDp(240);	
					}else {
						mViewPager1.LayoutParameters.Height = AndroidTools.PixelsToDp(180);	
					}
					mViewPager1.RequestLayout();



					SetLang ();

					CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
					// Sends no parameters; OnFeaturedLoaded receives the parsed JSON response.
					CydeRio_Services.INSTANCE.api.Request(Config.APP_API_ROOT+ "cyderio_zalvalin/api_home_get.php", new Dictionary<string, string> (), OnFeaturedLoaded);

				});
		}


		protected override void OnStop(){
			base.OnStop();
		}

		protected override void OnPause(){
			base.OnPause();
		}




		/// <summary>
		/// A non-null "iterator_id" other than "-1" opens that roadmap; any other item opens its
		/// card by Id.
		/// </summary>
		private void viewPager_ClickOverride(Content c){
			if (c.RawData ["iterator_id"] != null && (string)c.RawData ["iterator_id"] != "-1") {
				CydeRio_App.INSTANCE.NavigateToUrl ("/" + PageTypes.ROADMAP.ToString () + "/" + (string)c.RawData ["iterator_id"]);
			} else {
				CydeRio_App.INSTANCE.NavigateToUrl ("/" + PageTypes.CARD.ToString () + "/" + c.Id.ToString ());
			}
		}


		/// <summary>
		/// Runs on a timer thread. It moves the rotator one slide forward and wraps to slide 0
		/// after the last one, so with 4 slides the order is 0, 1, 2, 3, 0.
		/// </summary>
		protected void t_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (mViewPager1 == null) {
				if (mViewPagerTimer != null)
					mViewPagerTimer.Stop ();
				return;
			}
			RunOnUiThread(() =>
				{
					// Checked again on the UI thread because OnChangePage or LoadFeatured may have
					// cleared the fields after the tick was queued.
					if(mViewPager1 == null || mRotatorContent == null)
						return;

					mViewPagerTimer.Start ();

					if(mViewPager1.CurrentItem == mRotatorContent.Count -1)
						mViewPager1.CurrentItem = 0;
					else
						mViewPager1.CurrentItem = mViewPager1.CurrentItem + 1;


				});
		}






		/// <summary>
		/// Expects "success" as the string "true" and arrays under "rotator_content",
		/// "weekly_content" and "badges"; the page is built on the UI thread only after all three
		/// lists are filled.
		/// </summary>
		protected virtual void OnFeaturedLoaded(JToken response){

			if((string)response ["success"] == "true"){
				CydeRio_App.INSTANCE.HideLoadingPanel ();
				// A missing "ad" key and an empty "ad" object are both skipped, so mAd is created
				// only from an object that has values.
				if (response ["ad"] != null && response ["ad"].HasValues) {
					mAd = new Ad (response ["ad"]);
				}

				mRotatorContent = new List<Content> ();
				foreach (JToken jt in response ["rotator_content"].Children()) {
					mRotatorContent.Add (new Content (jt));
				}

				mWeeklyContent = new List<Content> ();
				foreach (JToken jt in response ["weekly_content"].Children()) {
					mWeeklyContent.Add (new Content (jt));
				}

				mBadges = new List<Badge> ();
				foreach (JToken jt in response ["badges"].Children ()) {
					mBadges.Add (new Badge (jt));
				}

				RunOnUiThread (() => {
						BuildPage ();
					});




			}else{
				// Any "success" value other than "true" shows a retry message, and
				// HideLoadingPanel(1000) then hides the loading panel.
				CydeRio_App.INSTANCE.ChangeLoadingPanel("Busy, Try Again Later");
				CydeRio_App.INSTANCE.HideLoadingPanel(1000);
			}
		}

		/// <summary>
		/// Must run on the UI thread after OnFeaturedLoaded has filled mRotatorContent,
		/// mWeeklyContent and mBadges, since it reads all three and adds views.
		/// </summary>
		protected void BuildPage(){

			if (mViewPagerTimer != null) {
				mViewPagerTimer.Stop ();
				mViewPagerTimer = null;
			}

			// The timer is started before the null-container check below, so it keeps ticking even
			// when that check returns early.
			mViewPagerTimer = new System.Timers.Timer();
			mViewPagerTimer.Interval = 3500;
			mViewPagerTimer.Elapsed += new System.Timers.ElapsedEventHandler(t_Elapsed);
			mViewPagerTimer.Start (); 


			if (mThisWeekContainer == null)
				return;

			if(mAlarmContainer != null)
				mAlarmContainer.Click += OnAlarmClicked;



			try {

				// The first touch on the pager calls StopSlideTimer, so auto-advance stops once
				// the user interacts with the rotator.
				mViewPager1.SetOnFirstTouch (StopSlideTimer);
				mViewPagerAdapter1 = new SliderFragmentAdapter (SupportFragmentManager);
				mViewPagerAdapter1.SetData (typeof(HomeRotatorFragment), mRotatorContent, viewPager_ClickOverride);
				mViewPager1.Adapter = mViewPagerAdapter1;
				// A tap is turned into a navigation for the slide currently shown, using the same
				// rules as viewPager_ClickOverride.
				mViewPager1.SetOnClick (() => {
						viewPager_ClickOverride(mRotatorContent[mViewPager1.CurrentItem]);
					});

			} catch {
				// If the pager setup throws, auto-advance is turned off and the rest of the page
				// is still built.
				mViewPagerTimer.Stop();
				mViewPagerTimer = null;
			}



			Content c;
			Badge b;
			// Each weekly item goes to one container: devotionals go to "this week", items with an
			// iterator go to the meditation container as progress rows, and all other items go
			// there as plain action rows.
			for (int i = 0; i < mWeeklyContent.Count; i++) {

				c = mWeeklyContent [i];
				// Buckets[0] is read here with no length check, so every weekly item needs at
				// least one bucket.
				if (c.Buckets [0].Name == "DailyDevotional" || c.Buckets [0].Name == "ZALVALINDailyDevotional") {
					string bHeader = c.Buckets [0].Display;
					UserAction userAction = c.GetActionById (Custom_App.ACTION_COMPLETE);
					string targetUrl = "/" + PageTypes.CARD.ToString () + "/" + c.Id.ToString ();
					ActionButtonCell cell = new ActionButtonCell (LayoutInflater, bHeader, c.Name, null, GetIconFromContent (c), targetUrl, Color.Rgb (33, 189, 250), userAction != null, userAction != null && userAction.UserCompleted);
					mThisWeekContainer.AddView (cell.CellView, AndroidTools.GetContainerOfHeight (50));
				

					// The meditate row is added only when the item at index 1 is a devotional, and
					// it is placed directly after that item's row.
					if (i == 1) { // dud
						bool meditatedToday = false;
						if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {
							DateTime lastMeditateDate = new DateTime ();
							DateTime today = DateTime.UtcNow.Date;
							// If parsing fails, lastMeditateDate stays DateTime.MinValue and never
							// matches today; the stored value is parsed without any zone
							// adjustment but compared with the UTC date.
							DateTime.TryParseExact ((string)CydeRio_App.INSTANCE.currentUser.RawData ["last_meditate_date"], new string[] { "yyyy-MM-dd HH:mm:ss" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lastMeditateDate);
							lastMeditateDate = lastMeditateDate.Date;
							Console.WriteLine("LAST MEDITATE DATE: " +lastMeditateDate.ToShortDateString());
							if (lastMeditateDate == today) {
								Console.WriteLine ("MEDITATED TODAY BITCHES");
								meditatedToday = true;
							}
						}
						string meditateTargetUrl = "/" + PageTypes.MEDITATE.ToString () + "/Meditate";
					
						ActionButtonCell meditateCell = new ActionButtonCell (LayoutInflater, Lang.MEDITATE_FEATURED_BUTTON_TITLE, Lang.MEDITATE_FEATURED_BUTTON_SUBTITLE, null, GetIconFromContent (c), meditateTargetUrl, Color.Rgb (33, 189, 250), true, meditatedToday);
						mThisWeekContainer.AddView (meditateCell.CellView, AndroidTools.GetContainerOfHeight (50));
					}


				} else if (c.RawData ["iterator_id"] != null && (string)c.RawData ["iterator_id"] != "-1") {

					// Progress is position divided by total, so position "3" of total "10" gives
					// 0.3; a missing key becomes an empty string, which float.Parse rejects with a
					// FormatException.
					float total = float.Parse (c.RawData ["iterator_total"]?.ToString () ?? "");
					float prog = (float.Parse (c.RawData ["iterator_position"]?.ToString () ?? "") + 0) / total;
					string targetUrl = "/" + PageTypes.ROADMAP.ToString () + "/" + (string)c.RawData ["iterator_id"];

					string tagString = c.Name;
					// When the name is "Foundations of Faith" and the item has a non-empty
					// SocialDescription, the row label becomes "Continue FoF " followed by that
					// description.
					if (tagString.Equals ("Foundations of Faith") && c.SocialDescription != null && c.SocialDescription.Length > 0) {
						tagString = "FoF " + c.SocialDescription;
					}
					GoalButtonCell cell = new GoalButtonCell (LayoutInflater, "Continue " + tagString, null, GetIconFromContent (c), targetUrl, prog, Color.Rgb (33, 189, 250), Color.Rgb (35, 127, 163));
					mMeditationContainer.AddView (cell.CellView, AndroidTools.GetContainerOfHeight (50));
				} else { // a track or a live event!
					// Bucket "Tracks" gives "Start Track", "LiveEvent" gives "Learn More", and any
					// other bucket keeps "Read".
					string buttonHeader = "Read";
					if (c.Buckets [0].Name == "Tracks") {
						buttonHeader = "Start Track";
					} else if (c.Buckets [0].Name == "LiveEvent") {
						buttonHeader = "Learn More";
					}
					string targetUrl = "/" + PageTypes.CARD.ToString () + "/" + c.Id.ToString ();
					ActionButtonCell cell = new ActionButtonCell (LayoutInflater, buttonHeader, c.Name, null, GetIconFromContent (c), targetUrl, Color.Rgb (33, 189, 250), false, false);
					mMeditationContainer.AddView (cell.CellView, AndroidTools.GetContainerOfHeight (50));

				}

			}




			for(int i = 0; i < mBadges.Count; i++){

				b = mBadges[i];
				int badgeId = b.Id;

				// The badge Id is passed as the row's target string; onClicked hands it back to
				// OnViewBadge, which parses it to an int again.
				GoalButtonCell badgeCell = new GoalButtonCell(LayoutInflater, b.Social, b.Image, Resource.Drawable.e_featured_medal_blank, badgeId.ToString(), b.PercentCompleted, Color.Rgb(138,210,98), Color.Rgb(80,140,46));
				mGrowthGoalsContainer.AddView(badgeCell.CellView, AndroidTools.GetContainerOfHeight(50));
				badgeCell.onClicked += OnViewBadge;
			}


			// The ad height is set in AdjustAspectRatio after the view is shown; with no ad the
			// container is Invisible, so its space in the layout stays reserved.
			if (mAd != null) {
				Square.Picasso.Picasso.With (MainActivity.INSTANCE.BaseContext).Load (ProjectMainActivity.GetImageUrl (mAd.WideImage)).Fit ().CenterInside ().Into (mAdImageView);
				mAdImageView.Click += OnViewAd;
				mAdContainer.Visibility = ViewStates.Visible;
				AdjustAspectRatio ();
			} else {
				mAdContainer.Visibility = ViewStates.Invisible;

			}


			// Removing each handler before adding it means repeated BuildPage runs leave exactly
			// one subscription per event.
			CydeRio_App.INSTANCE.currentUser.onUserLogIn -= OnUserLoginChange;
			CydeRio_App.INSTANCE.currentUser.onUserLogOut -= OnUserLoginChange;
			CydeRio_App.INSTANCE.onChangePage -= OnChangePage;

			CydeRio_App.INSTANCE.currentUser.onUserLogIn += OnUserLoginChange;
			CydeRio_App.INSTANCE.currentUser.onUserLogOut += OnUserLoginChange;
			CydeRio_App.INSTANCE.onChangePage += OnChangePage;
		}




		/// <summary>
		/// aId is the Id string that BuildPage gave the badge row.
		/// </summary>
		protected void OnViewBadge(string aId){
			ProjectMainActivity.PINSTANCE.CreateAndShowBadgeViewPanel(int.Parse(aId));
		}

		/// <summary>
		/// A completed ACTION_COMPLETE action gives the filled medal; a null item, no such action,
		/// or an incomplete action gives the blank one.
		/// </summary>
		protected int GetIconFromContent(Content c){
			if (c == null)
				return Resource.Drawable.e_featured_medal_blank;
			UserAction action = c.GetActionById (Custom_App.ACTION_COMPLETE);
			if (action != null && action.UserCompleted)
				return Resource.Drawable.e_featured_medal_10;
			else {
				return Resource.Drawable.e_featured_medal_blank;

			}
			

		}



		/// <summary>
		/// Unlike viewPager_ClickOverride, this treats any non-null "iterator_id", including "-1",
		/// as a roadmap link.
		/// </summary>
		private void adapater_ResourceSelected(Content aContent){
			
			if (aContent.RawData ["iterator_id"] != null) {
				CydeRio.Core.CydeRio_App.INSTANCE.NavigateToUrl ("/" + CydeRio.Core.PageTypes.ROADMAP.ToString () + "/" + aContent.RawData ["iterator_id"]?.ToString ());
			} else {
				CydeRio.Core.CydeRio_App.INSTANCE.NavigateToUrl ("/" + CydeRio.Core.PageTypes.CARD.ToString () + "/" + aContent.Id.ToString ());
			}
		}

		protected void OnAlarmClicked(object sender, EventArgs e){
			ProjectMainActivity.PINSTANCE.OnShouldShowAlarmPanel(true);
		}



		/// <summary>
		/// Notifies onViewAd subscribers first, then opens mAd.Link with an ACTION_VIEW intent.
		/// </summary>
		protected void OnViewAd(object sender, EventArgs e){
			onViewAd (mAd);
			var uri = Android.Net.Uri.Parse(mAd.Link);
			var intent = new Intent(Intent.ActionView, uri);
			StartActivity(intent);
		}

		/// <summary>
		/// Navigating to the featured page after a login or logout makes it load again for the new
		/// user state.
		/// </summary>
		public void OnUserLoginChange(User aUser){

			CydeRio_App.INSTANCE.NavigateToUrl("/" + CydeRio.Core.PageTypes.FEATURED.ToString ());

		}

		/// <summary>
		/// Stops auto-advance and drops the app-level subscriptions when the app moves to another
		/// page; BuildPage adds them back on the next load.
		/// </summary>
		protected void OnChangePage(){
			if (mViewPagerTimer != null) {
				mViewPagerTimer.Stop();
				mViewPager1 = null;
			}

			CydeRio_App.INSTANCE.currentUser.onUserLogIn -= OnUserLoginChange;
			CydeRio_App.INSTANCE.currentUser.onUserLogOut -= OnUserLoginChange;
			CydeRio_App.INSTANCE.onChangePage -= OnChangePage;
		}

		/// <summary>
		/// Needs the text views found by LoadFeatured beforehand; mMeditationTextView gets no label
		/// here.
		/// </summary>
		protected void SetLang(){
			mThisWeekTextView.Text = Lang.TODAY_LABEL;
			mGrowthGoalsTextView.Text = Lang.GOALS_LABEL;

			mAdTextView.Text = Lang.ADS_LABEL;
		}

		/// <summary>
		/// Back presses are passed to the hosting parent activity, not handled by this one.
		/// </summary>
		public override void OnBackPressed(){
			this.Parent.OnBackPressed ();

		}





		/// <summary>
		/// Reloads the page when the app regains focus; an exception thrown while scheduling the
		/// reload is discarded.
		/// </summary>
		public void OnReturnToApp(){
			
			try{
				RunOnUiThread(() =>
					{
						LoadFeatured();
					});
			}catch(Exception){
			}

		}


		/// <summary>
		/// Only stops the timer and leaves it in place; the next BuildPage replaces it.
		/// </summary>
		protected void StopSlideTimer(){
			//stop timer
			if(mViewPagerTimer != null){
				mViewPagerTimer.Stop();
			}
		}

		/// <summary>
		/// Sets the ad image height to 23% of its current width and leaves the width unchanged.
		/// </summary>
		protected virtual void AdjustAspectRatio(){
			CydeRio_Tools.RunOnUIThread (() => {
					if(mAdImageView != null){
						Console.WriteLine("~~~~~~ ImageView:" + mAdImageView.Width + "x" + mAdImageView.Height + " Container:" + mAdContainer.Width + "x" + mAdContainer.Height);
						int w = mAdImageView.Width;
						// For example, a width of 1000 gives Math.Floor(230.0) = 230;
						// Convert.ToInt16 limits the result to the short range.
						int newHeight = Convert.ToInt16(Math.Floor(w * 0.23f));
						
							mAdImageView.LayoutParameters.Height = newHeight;
							mAdImageView.LayoutParameters.Width = w;
							mAdImageView.RequestLayout();
						}

				});
		}
	}
}
