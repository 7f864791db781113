/*
 * Shows the journal page in a web view and acts on its button actions. New and edit open a
 * MessageEntryPanel popup, delete asks for confirmation first, and a duration prompt starts a
 * MeditatePlayPanel. Changes go back to the page through the window functions newJournal,
 * updateJournal and deleteJournal, with any text Base64-encoded. mMessageEntryPanel holds the open
 * popup and mEditing holds the journal being edited. CancelJournal clears both and detaches the
 * popup's handlers, and it runs after every submit, update or delete. currentPlayPanel tracks the
 * open play popup, so Back closes that popup before the page.
 */
using System;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using BrateLin;
using Newtonsoft.Json.Linq;
using System.Collections.Specialized;
using BrateLin.Adapters;
using Android.Views.InputMethods;
using Android.Runtime;
using Android.Widget;
using Android.App;

namespace CydeRio.Core
{
	[Activity (Label = "myZALVALIN")]			
	public partial class MeditateJournalPanel : UI.CoreV5.CustomWebviewPanel
	{
		public MeditateJournalPanel ()
		{
		}



	
		protected MessageEntryPanel mMessageEntryPanel;
		/// <summary>
		/// The journal chosen for editing, whose journal_id UpdateJournal sends to the page. It is
		/// null outside an edit.
		/// </summary>
		protected JObject mEditing;

		MeditatePlayPanel currentPlayPanel;





		public override void OnBackPressed ()
		{
			// The play popup is hidden here, but currentPlayPanel is cleared only by the
			// OnPanelClosing handler attached in StartPlay.
			if (currentPlayPanel != null) {

				currentPlayPanel.StopWebviews ();

				ProjectMainActivity.PINSTANCE.HidePanel (currentPlayPanel.FindViewById (Resource.Id.bodyOverlay));

				return;
			}

			base.OnBackPressed ();
		}

		protected void StartPlay (int type, int duration)
		{
			ViewActivityHolder holder = AndroidTools.GetActivityFromString ("MeditatePlayPanel", typeof(MeditatePlayPanel));

			currentPlayPanel = (MeditatePlayPanel)holder.Activity;

			// Clears the field when the play panel closes itself, so later Back presses reach the
			// page again.
			currentPlayPanel.OnPanelClosing += delegate() {
				currentPlayPanel = null;
			};

			// Restart reopens a fresh popup with the same type and duration. The layout is set
			// before SetOptions because SetOptions builds the page straight away.
			currentPlayPanel.OnRestart += delegate() { StartPlay (type, duration); };
			((MeditatePlayPanel)holder.Activity).SetContentView (Resource.Layout.Custom_MeditatePlayPanel);
			((MeditatePlayPanel)holder.Activity).SetOptions (type, duration);

			ProjectMainActivity.PINSTANCE.ShowMessage (holder.View);

		}



		public override void ButtonActionReceived (string aAction, string aId, NameValueCollection aParams)
		{
			// new_journal returns early. The edit and duration actions fall through to the base
			// handler as well.
			if (aAction == "new_journal") {

				NewJournal ();

				return;

			} else if (aAction == "edit_journal") {

				// The journal arrives as Base64-encoded JSON in the "journal" parameter.
				JObject journal = JObject.Parse (CydeRio_Tools.Base64Decode (aParams ["journal"]));

				EditJournal (journal);

			} else if (aAction == "meditate_get_duration") {

				string title = "How many minutes would you like to meditate for?";

				string text = "Choose a Time (maximum 60)";

				AlertDialog.Builder alert = new AlertDialog.Builder (this);

				EditText input = new EditText (this);

				input.Text = 5.ToString () ?? "";

				input.InputType = Android.Text.InputTypes.ClassNumber;

				// Keeps typed values within 1 to 60. "75" becomes "60" and "0" becomes "1", and
				// the replacement fires this handler again but is already in range. Empty text is
				// left alone so the field can be cleared.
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

					// Text that won't parse, such as an empty field, falls back to 5 minutes, and
					// anything over 60 is capped.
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

			base.ButtonActionReceived (aAction, aId, aParams);
		}






		public override void LoadCustom (string aOpt1, string aOpt2, NameValueCollection aParams)
		{
			CydeRio_App.INSTANCE.hud.SetSection ("Journal Entries");

			BuildPage (null);

		}



		protected void PerformDeleteJournal (JObject journal)
		{

			// journal_id goes in as a bare script argument. The guard skips the call if the page
			// hasn't defined deleteJournal.
			CydeRio_Tools.EvaluateJavascript ("if(window.deleteJournal != null){ window.deleteJournal(" + journal ["journal_id"] + "); }", mFeaturedWebView);

			CancelJournal ();
		}


		protected void UpdateJournal(string text){

			// Needs mEditing, which is set by the Edit button in EditJournal. Base64 keeps quotes
			// in the text from breaking the quoted script string.
			CydeRio_Tools.EvaluateJavascript ("if(window.updateJournal != null){ window.updateJournal(" + mEditing ["journal_id"] + ",'" + CydeRio_Tools.Base64Encode (text) + "'); }", mFeaturedWebView);

			CancelJournal ();
		}

		protected void SubmitNewJournal(string text){

			CydeRio_Tools.EvaluateJavascript ("if(window.newJournal != null){ window.newJournal('" + CydeRio_Tools.Base64Encode (text) + "'); }", mFeaturedWebView);

			CancelJournal ();
		}


		/// <summary>
		/// Both send handlers are removed, because this one method closes the popup whether it was
		/// opened for a new entry or for an edit.
		/// </summary>
		protected void CancelJournal(){
			mEditing = null;

			if (mMessageEntryPanel != null) {
				ProjectMainActivity.PINSTANCE.HidePanel (mMessageEntryPanel.FindViewById(Resource.Id.bodyOverlay));

				mMessageEntryPanel.onSendMessage -= SubmitNewJournal;
				mMessageEntryPanel.onSendMessage -= UpdateJournal;
				mMessageEntryPanel.onCancel -= CancelJournal;
			}
			mMessageEntryPanel = null;
		}


		protected void NewJournal ()
		{

			// Only one entry popup is open at a time, so a second request while one is showing is
			// ignored.
			if (mMessageEntryPanel != null) { return; }

			ViewActivityHolder holder = AndroidTools.GetActivityFromString ("MessageEntryPanel", typeof(MessageEntryPanel));

			mMessageEntryPanel = (MessageEntryPanel)holder.Activity;


			mMessageEntryPanel.SetContentView (Resource.Layout.MessageEntryPanel);
			mMessageEntryPanel.onSendMessage += SubmitNewJournal;
			mMessageEntryPanel.onCancel += CancelJournal;
			mMessageEntryPanel.SetOptions ("New Journal Entry", null);

			ProjectMainActivity.PINSTANCE.ShowMessage (holder.View);

		}




		protected void DeleteJournal (JObject journal)
		{

			AlertDialog.Builder deleteAlert = new AlertDialog.Builder (this);
			deleteAlert.SetTitle ("Delete Journal");
			deleteAlert.SetMessage ("Are you sure?");

			deleteAlert.SetNegativeButton ("Cancel", (zsender, args) => {
			});
			deleteAlert.SetPositiveButton ("Yes", (a, b) => {

				PerformDeleteJournal (journal);
			});

			deleteAlert.Create ().Show ();
		}


		/// <summary>
		/// Offers Delete, Cancel or Edit. Edit opens the entry popup filled with the journal's
		/// journal_description.
		/// </summary>
		protected void EditJournal (JObject journal)
		{

			AlertDialog.Builder editAlert = new AlertDialog.Builder (this);
			editAlert.SetTitle ("Edit or Delete Journal?");
			editAlert.SetMessage ("");

			editAlert.SetNeutralButton ("Delete", (zsender, args) => {

				DeleteJournal (journal);

			});
			editAlert.SetNegativeButton ("Cancel", (zsender, args) => {

				CancelJournal ();

			});
			editAlert.SetPositiveButton ("Edit", (a, b) => {

				mEditing = journal;

				ViewActivityHolder holder = AndroidTools.GetActivityFromString ("MessageEntryPanel", typeof(MessageEntryPanel));

				mMessageEntryPanel = (MessageEntryPanel)holder.Activity;


				mMessageEntryPanel.SetContentView (Resource.Layout.MessageEntryPanel);
				mMessageEntryPanel.onSendMessage += UpdateJournal;
				mMessageEntryPanel.onCancel += CancelJournal;
				mMessageEntryPanel.SetOptions ("Edit Journal Entry", (string)journal ["journal_description"]);

				ProjectMainActivity.PINSTANCE.ShowMessage (holder.View);

			});

			editAlert.Create ().Show ();
		}



		/// <summary>
		/// The response is ignored. The page is built from MeditateJournalPanel.js and its
		/// stylesheet, with jquery-dateFormat loaded alongside.
		/// </summary>
		protected override void BuildPage (JToken response)
		{

			string InitScript = "";
			string Html = new Custom_WebHelper (new string[]{ "jquery-dateFormat.min.js", "MeditateJournalPanel.js" }, new string[]{ "MeditateJournalPanel.css" }, InitScript, "", "").GetHTML ();
			SetUpWebview (mFeaturedWebView, Html, "rad");
		}

	}
}
