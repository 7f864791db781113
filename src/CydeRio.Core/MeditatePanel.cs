/*
 * Shows the prayer and meditation page in a web view. Its meditate_get_duration action asks for a
 * number of minutes in a dialog that keeps the value within 1 to 60. StartPlay then opens a
 * MeditatePlayPanel popup with the chosen type and duration. The open popup is kept in
 * currentPlayPanel so that Back closes it rather than the page. Its OnRestart callback opens a
 * fresh popup with the same settings.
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

namespace CydeRio.Core
{
	[Activity (Label = "myZALVALIN")]			
	public partial class MeditatePanel : UI.CoreV5.CustomWebviewPanel
	{
		public MeditatePanel ()
		{
		}




		/// <summary>
		/// Set by StartPlay. Cleared by Back or by the play panel's OnPanelClosing callback.
		/// </summary>
		MeditatePlayPanel currentPlayPanel;

		public override void SetContentView (int layoutResID)
		{
			base.SetContentView (layoutResID);
		}

		public override void OnBackPressed ()
		{
			if (currentPlayPanel != null) {
				
				// The popup's web views are stopped before it is hidden, and the field is cleared
				// here as well as by OnPanelClosing.
				currentPlayPanel.StopWebviews ();

				ProjectMainActivity.PINSTANCE.HidePanel (currentPlayPanel.FindViewById (Resource.Id.bodyOverlay));
				currentPlayPanel = null;

				return;
			}

			base.OnBackPressed ();
		}







		protected void StartPlay (int type, int duration)
		{
			ViewActivityHolder holder = AndroidTools.GetActivityFromString ("MeditatePlayPanel", typeof(MeditatePlayPanel));

			currentPlayPanel = (MeditatePlayPanel)holder.Activity;

			currentPlayPanel.OnPanelClosing += delegate() {
				currentPlayPanel = null;
			};

			// Restart calls StartPlay again with the captured type and duration. The layout is set
			// before SetOptions, which builds the page at once.
			currentPlayPanel.OnRestart += delegate() { StartPlay (type, duration); };
			((MeditatePlayPanel)holder.Activity).SetContentView (Resource.Layout.Custom_MeditatePlayPanel);
			((MeditatePlayPanel)holder.Activity).SetOptions (type, duration);

			ProjectMainActivity.PINSTANCE.ShowMessage (holder.View);

		}


		public override void ButtonActionReceived (string aAction, string aId, NameValueCollection aParams)
		{
			if (aAction == "meditate_get_duration") {

				string title = "How many minutes would you like to meditate for?";

				int type = Convert.ToInt16 (aParams ["type"]);
				// Types 2 and 3 are the values MeditatePlayPanel names MYPRAYER and OTHERSPRAYER,
				// so those types ask about praying instead.
				if (type == 2 || type == 3) {
					
					title = "How many minutes would you like to pray for?";
				}


				string text = "Choose a Time (maxiumum 60)";

				AlertDialog.Builder alert = new AlertDialog.Builder (this);

				EditText input = new EditText (this);

				input.Text = 5.ToString () ?? "";

				input.InputType = Android.Text.InputTypes.ClassNumber;

				// Keeps typed values within 1 to 60. "90" becomes "60" and "0" becomes "1", and
				// empty text is left so the field can be cleared.
				input.TextChanged += delegate(object sender, Android.Text.TextChangedEventArgs e) {
					if (input.Text != "") {

						if (Convert.ToInt16 (input.Text) > 60) {

							input.Text = 60.ToString () ?? "";

						} else if (Convert.ToInt16 (input.Text) < 1) {

							input.Text = 1.ToString () ?? "";
						}
					}

				};


				alert.SetView (input);

				alert.SetTitle (title);

				alert.SetMessage (text);

				alert.SetNegativeButton ("Cancel", (zsender, args) => {
				});

				alert.SetPositiveButton ("Start", (a, b) => {

					int duration = 0;

					// Unparsable text, such as an empty field, falls back to 5 minutes, and values
					// over 60 are capped.
					if (!Int32.TryParse (input.Text, out duration)) { 
						duration = 5;
					}

					if (duration > 60) {
						duration = 60;
					}

					StartPlay (Convert.ToInt16 (aParams ["type"]), duration);


				});

				alert.Create ().Show ();

			}


			// Every action, including meditate_get_duration, also reaches the base handler.
			base.ButtonActionReceived (aAction, aId, aParams);
		}





		public override void LoadCustom (string aOpt1, string aOpt2, NameValueCollection aParams)
		{
			CydeRio_App.INSTANCE.hud.SetSection ("Prayer & Meditation");



			BuildPage (null);



			JToken helpShown = CydeRio_App.INSTANCE.currentUser.AppData ["meditation_help"];

		}


		/// <summary>
		/// Shows the help dialog, records "shown" under meditation_help in the user's AppData, and
		/// saves the user.
		/// </summary>
		protected virtual void showMeditationHelp ()
		{
			string title = "Prayer & Meditation";

			string text = "Take a moment in your day to meditate on scripture, journal your thoughts and pray for others.";

			AlertDialog.Builder alert = new AlertDialog.Builder (this);

			alert.SetTitle (title);

			alert.SetMessage (text);

			alert.SetPositiveButton ("Ok", (zsender, args) => {
			});

			alert.Create ().Show ();

			CydeRio_App.INSTANCE.currentUser.AppData ["meditation_help"] = "shown";

			CydeRio_App.INSTANCE.SaveUser (CydeRio_App.INSTANCE.currentUser);
		}



		/// <summary>
		/// Marks "Meditate" as the current page in the bottom navigation before loading the page.
		/// The response is not used.
		/// </summary>
		protected override void BuildPage (JToken response)
		{
			List<string> pageTags = new List<string> ();
			pageTags.Add ("Meditate");
			ProjectMainActivity.PINSTANCE.bottomNavigationCell.SetPage (pageTags);



			string InitScript = "";
			string Html = new Custom_WebHelper (new string[]{ "MeditatePanel.js" }, new string[]{ "MeditatePanel.css" }, InitScript, "", "").GetHTML ();
			SetUpWebview (mFeaturedWebView, Html, "rad");
		}



	}
}
