using System;
using System.Linq;
using System.Net;
using Android.Media;
using Android.Graphics;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CydeRio.Core;

namespace BrateLin
{
	/// <summary>
	/// Panel for user-generated shares. The author sees only a delete button and everyone else sees
	/// only a report button. Both buttons go through one confirmation dialog.
	/// </summary>
	public class ContentPanelUserGenFragment:CustomContentPanel, IContentPanelSimple
	{

		private WebView mWebViewResourceContent;
		private ImageView mImageViewReport, mImageViewDelete;

		// onCreateView is where we inflate and return the layout we want to display.
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
		                                  Bundle savedInstanceState)
		{

			return inflater.Inflate(Resource.Layout.content_universal300, container, false);

		}

		
		/// <summary>
		/// Assumes SetupUI has run, because the image views are dereferenced here. The click
		/// handlers are removed before the references are dropped, so the views no longer point
		/// back at this fragment.
		/// </summary>
		public override void OnDetach ()
		{
			base.OnDetach ();
			if(mTimer != null)
			{
				mTimer.Dispose ();
				mTimer = null;
			}
			mImageViewReport.Click -= OnClickedReportOrDelete;
			mImageViewReport = null;

			mImageViewDelete.Click -= OnClickedReportOrDelete;
			mImageViewDelete = null;
			mWebViewResourceContent = null;
			mContent = null;
		}

		#region implemented abstract members of CustomContentPanel

		protected override void SetupUI ()
		{

			// The user's text is HTML-encoded and wrapped in a paragraph before base.SetupUI
			// renders it, so it shows as literal text, not markup. This changes mContent itself,
			// so a second call would encode the already-wrapped text again.
			mContent.Description = "<p>" + WebUtility.HtmlEncode (mContent.Description) + "</p>";
			base.SetupUI ();

			mImageViewReport = View.FindViewById<ImageView>(Resource.Id.imageViewReportContent);
			mImageViewDelete = View.FindViewById<ImageView>(Resource.Id.imageViewDeleteContent);

			mImageViewReport.Click += OnClickedReportOrDelete;
			mImageViewDelete.Click += OnClickedReportOrDelete;
			mImageViewDelete.Visibility = ViewStates.Gone;

			// Comparing the author id with the current user's id decides which one of the two
			// buttons is visible.
			if (mContent.Author.Id == CydeRio_App.INSTANCE.currentUser.Id) {
				mImageViewDelete.Visibility = ViewStates.Visible;
				mImageViewReport.Visibility = ViewStates.Gone;
			} else {
				mImageViewDelete.Visibility = ViewStates.Gone;
				mImageViewReport.Visibility = ViewStates.Visible;
			}

		}

		protected void OnClickedReportOrDelete(object sender, EventArgs e)
		{
			string title = "Are you sure you want to report this share?";
			// Uses the same author-id check as ReportOrDelete, so the dialog title always matches
			// the action that "Yes" will run.
			if (mContent.Author.Id == CydeRio_App.INSTANCE.currentUser.Id) {

				title = "Are you sure you want to delete this share?";
			}

			var builder = new AlertDialog.Builder (Activity);
			builder.SetTitle (title);
			builder.SetCancelable (true);
			builder.SetNegativeButton ("No", (a, b) => {

			});
			builder.SetPositiveButton("Yes", (a, b) => {
				ReportOrDelete();
			});
			builder.Create ().Show ();
		}

		/// <summary>
		/// Called via Click event to either report this content as a violation or delete this content
		/// </summary>
		public virtual void ReportOrDelete() {

			// If the user is not logged in, this method runs again after login. Ownership is then
			// checked against the user who just signed in.
			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {


				if (mContent.Author.Id == CydeRio_App.INSTANCE.currentUser.Id) {

					DeleteContent ();
				} else {

					ReportContent ();
				}

			}else{

				CydeRio_App.INSTANCE.RequireLogin (() => {
					ReportOrDelete ();
				});
			}
		}

		/// <summary>
		/// Called by Async task when content is deleted from CydeRio
		/// </summary>
		/// <param name="aReason">Message from service</param>
		public virtual void OnContentDeleted(string aReason) {

			CydeRio_App.INSTANCE.ChangeLoadingPanel (aReason);
			// The message stays for 5000 ms and the panel then goes home, since the deleted
			// content is no longer shown.
			CydeRio_App.INSTANCE.HideLoadingPanel(5000);
			CydeRio_App.INSTANCE.NavigateTo(CydeRio_Defaults.NOTIFICATION_TYPE.NOTIFCATION_ID_HOME);

		}

		/// <summary>
		/// Called by Async task when content is reported from CydeRio
		/// </summary>
		/// <param name="aReason">Message from service</param>
		public virtual void OnContentReported(string aReason) {

			CydeRio_App.INSTANCE.ChangeLoadingPanel (aReason);
			CydeRio_App.INSTANCE.HideLoadingPanel(2000);

		}

		/// <summary>
		/// Called by Async task when async task returns with error
		/// </summary>
		/// <param name="aReason">Message from service</param>
		public virtual void OnError(string aReason) {

			CydeRio_App.INSTANCE.ChangeLoadingPanel (aReason);
			CydeRio_App.INSTANCE.HideLoadingPanel (2000);

		}

		/// <summary>
		/// Async Task to delete content from CydeRio
		/// </summary>
		public virtual void DeleteContent() {

			CydeRio_App.INSTANCE.ShowLoadingPanel ("Removing");
			CydeRio_Services.INSTANCE.DeleteContent(CydeRio_App.INSTANCE.currentUser.Id, mContent.Id, OnContentDeleted, OnContentReported);

		}

		/// <summary>
		/// Async Task to report content from CydeRio
		/// </summary>
		public virtual void ReportContent() {

			CydeRio_App.INSTANCE.ShowLoadingPanel ("Reporting");
			CydeRio_Services.INSTANCE.ReportContent (CydeRio_App.INSTANCE.currentUser.Id, mContent.Id, OnContentReported,OnContentReported);

		}


		#endregion
	}
}
