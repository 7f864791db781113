/*
 * Plays a timed prayer or meditation session in a web view. SetOptions sets a type and a duration,
 * and BuildPage writes both into the page's startup script. The page reports back through button
 * actions. A prayer is recorded with the services layer. Closing or ending the session hides the
 * popup and raises OnPanelClosing. Ending also sends the session to the tracking API for a
 * logged-in user and offers to start over through OnRestart. Navigating elsewhere in the app
 * closes the panel too, through the onNavigateToUrl subscription made in SetOptions.
 */
using System;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using BrateLin;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using System.Collections.Generic;
using BrateLin.Adapters;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Widget;
using Android.App;
using RestSharp;
using Java.Lang;

namespace CydeRio.Core
{
    [Activity (Label = "myZALVALIN")]			
	public partial class MeditatePlayPanel : UI.CoreV5.CustomWebviewPanel
	{



		public MeditatePlayPanel ()
		{
		}







		const int SCRIPTURE = 1;
		const int MYPRAYER = 2;
		const int OTHERSPRAYER = 3;
		const int JOURNAL = 4;
		private int mType;
		private int mDuration;

		/// <summary>
		/// Public delegate fields rather than events; the owning panel attaches its handlers with
		/// +=.
		/// </summary>
		public OnUserInput_Empty OnPanelClosing;
		public OnUserInput_Empty OnRestart;



		public virtual void SetOptions (int aType, int aDuration)
		{
			mType = aType;
			mDuration = aDuration;

			// Lets any app navigation close this popup, through NavigatingToUrl.
			CydeRio_App.INSTANCE.onNavigateToUrl += NavigatingToUrl;

			BuildPage (null);
		
		}


		public override void OnBackPressed ()
		{
			// Tells the page to end the session, if it defines end, before the normal back
			// handling.
			CydeRio_Tools.EvaluateJavascript ("if(window.end){window.end();}", mFeaturedWebView);
			base.OnBackPressed ();
		}



		/// <summary>
		/// Lets the owner clear its reference first, then hides the popup with the slideDown
		/// animation.
		/// </summary>
		protected virtual void NavigatingToUrl (string aUrl)
		{
			if (OnPanelClosing != null) {
				OnPanelClosing (); 
			}
			MainActivity.INSTANCE.HidePanel (FindViewById (Resource.Id.bodyOverlay), ProjectMainActivity.PINSTANCE.slideDown);

		}

		protected override void EmbeddableMessageReceived (string aMessage, NameValueCollection aParams)
		{
			base.EmbeddableMessageReceived (aMessage, aParams);
		}





		public override void ButtonActionReceived (string aAction, string aId, NameValueCollection aParams)
		{
			if (aAction == ("prayed")) {

				CydeRio_Tracker.TrackEvent ("Interaction", "Meditation", "Prayed");

				// Records a prayer action against the content_id sent by the page. Both callbacks
				// are empty, so the result isn't used here.
				CydeRio_Services.INSTANCE.CompleteAction (Custom_App.ACTION_PRAY, Convert.ToInt32 (aParams ["content_id"]), (string aStatus) => {
				}

				, (string aError) => {


				});

				return;

			} else if (aAction == "close_meditation") {


				long timeSpent = 0;

				// A missing time_elapsed or the text "NaN" is tracked as 0. "125" is tracked as
				// 125.
				if (aParams ["time_elapsed"] != null) {
					if (aParams ["time_elapsed"] != "NaN") {
						timeSpent = Int64.Parse (aParams ["time_elapsed"]);
					}
				}


				CydeRio_Tracker.TrackEvent ("Interaction", "Meditation", "Close", timeSpent);

				if (OnPanelClosing != null) {
					OnPanelClosing ();
				}
				ProjectMainActivity.PINSTANCE.HidePanel (FindViewById (Resource.Id.bodyOverlay));

				return;

			} else if (aAction == "meditation_end") {


				CydeRio_Tracker.TrackEvent ("Interaction", "Meditation", "End", mDuration);

				if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {
					Dictionary<string,string> values = new Dictionary<string, string> ();
					values.Add ("duration", mDuration.ToString ());
					values.Add ("type", mType.ToString ());

					CydeRio_Services.INSTANCE.api.Request (Config.APP_API_ROOT + "cyderio_zalvalin/api_meditation_track.php", values, new CydeRio_Api.OnApiComplete (MeditationResultFunction));
				}

				string titlestr = "You've reached the end of your prayer & meditation";
				string messagestr = "Start Over?";

				// OnPanelClosing runs before the dialog appears, so the owner has dropped this
				// panel when "Yes" calls OnRestart to open a new one.
				if (OnPanelClosing != null) {
					OnPanelClosing ();
				}
				ProjectMainActivity.PINSTANCE.HidePanel (FindViewById (Resource.Id.bodyOverlay));


				AlertDialog.Builder startOverAlert = new AlertDialog.Builder (this);
				startOverAlert.SetTitle (titlestr);
				startOverAlert.SetMessage (messagestr);

				startOverAlert.SetPositiveButton ("Yes", (a, b) => {
					if (OnRestart != null) { 
						OnRestart ();
						
					}
				});
				startOverAlert.SetNegativeButton ("No", (a, b) => {

					return;
				});
				startOverAlert.Create ().Show ();

				return;

			} else if (aAction == "audio_pause") {

				return;

			} else if (aAction == "audio_play") {

				return;
			}
			base.ButtonActionReceived (aAction, aId, aParams);
		}







		protected void MeditationResultFunction(JToken aResponse){

			Console.WriteLine ("MEDITATION TRACK API: " + aResponse.ToString ());
			// The "u" format ends in Z. Trimming it leaves the UTC date and time separated by a
			// space.
			CydeRio_App.INSTANCE.currentUser.RawData ["last_meditate_date"] = DateTime.UtcNow.ToString ("u").TrimEnd ('Z');
		}



		protected override void BuildPage (JToken response)
		{
			List<string> pageTags = new List<string> ();
			pageTags.Add ("Meditate");
			ProjectMainActivity.PINSTANCE.bottomNavigationCell.SetPage (pageTags);


			// Values go into the startup script as globals. The stream URL sits inside single
			// quotes.
			string InitScript = "var mType = " + mType.ToString () + ";";
			InitScript += "var mDuration = " + mDuration.ToString () + ";";
			InitScript += "var MEDITATION_STREAM_URL = '" + Lang.NEW_MEDITATION_STATION + "';";
			string Html = new Custom_WebHelper (new string[]{ "MeditatePlayPanel.js" }, new string[]{ "MeditatePlayPanel.css" }, InitScript, "", "").GetHTML ();
			SetUpWebview (mFeaturedWebView, Html, "rad");
		}

	}


}
