/*
 * Adds content-level actions on top of the threaded comments web view panel. After either
 * SetContent overload, the base stores the content and starts loading threads, and SetupUI is then
 * posted to the UI thread. Web messages for button actions and the author link are handled here,
 * and every message is then passed to the base handler. CreateIterator requires a signed-in user,
 * asks the service for an iterator and navigates to it on success. MoveIteratorForward advances
 * mContentIterator only when the content's ChildId equals the iterator position; it subscribes to
 * the status event for that single move, and OnIteratorChanged removes the subscription.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;
using Android.Hardware;
using Android.Animation;
using Android.Media;
using CydeRio.Core;
using BrateLin;
using Android.Support.V4.Widget;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Net;
using System.Collections.Specialized;




namespace CydeRio.UI.CoreV5
{
	public class ContentPanelHtmlComments : ThreadableListContentWebviewPanel, IContentPanel
	{
		/// <summary>
		/// Id parsed from the last content_share request in ShareContent, then used for the
		/// server-side share action.
		/// </summary>
		protected int mSharingContentId;


		/// <summary>
		/// Found by the inherited WEBVIEW tag, so it stays null until SetContentView has run.
		/// </summary>
		protected WebView mContentPanelWebview;

		public override void SetContentView(int layoutResID)
		{
			base.SetContentView(layoutResID);
			// Must come after the base call, because the tagged view exists only once the layout
			// is inflated.
			mContentPanelWebview = BrateLin.Utils.CastedViewWithTag<WebView>(this, WEBVIEW);

		}


		public override void SetContent(Content aContent, ContentIterator aIterator)
		{
			base.SetContent(aContent, aIterator);
			// The base has already stored mContent and started LoadThreads, so SetupUI can read
			// the content.
			CydeRio_Tools.RunOnUIThread(() =>
			{
				SetupUI();
			});
		}

		public override void SetContent(Content aContent)
		{
			base.SetContent(aContent);
			CydeRio_Tools.RunOnUIThread(() =>
			{
				SetupUI();
			});
		}

		public override void OnReturnToApp()
		{

		}

		protected virtual void SetupUI()
		{


		}



		protected override void EmbeddableMessageReceived(string aMessage, NameValueCollection aCollection)
		{
			if (aMessage.Contains("button_action"))
			{
				string aAction = aCollection["action"];
				string aId = aCollection["id"];
				ButtonActionReceived(aAction, aId, aCollection);

			}
			else if (aMessage.IndexOf("view_author") > -1)
			{
				// Opens the profile of the content's author, passing the content id with the
				// content notification type.
				CydeRio_App.INSTANCE.ViewUser(mContent.Author, CydeRio_Defaults.NOTIFICATION_TYPE.NOTIFCATION_ID_CONTENT, mContent.Id);
			}
			// Runs for every message, including the two handled above, so any base branch matching
			// the same text also fires.
			base.EmbeddableMessageReceived(aMessage, aCollection);
		}



		public virtual void ButtonActionReceived(string aAction, string aId, NameValueCollection aParams)
		{
			// Unknown actions are ignored, and aId is not read by either case; content_share takes
			// its id from aParams instead.
			switch (aAction)
			{
				case "navigate_to_url":

					{
						ViewStringUrl(aParams["url"], aParams);
					}
					break;
				case "content_share":
					{
						ShareContent(aParams["url"], aParams["id"], aParams["title"], aParams["desc"]);
					}
					break;

			}
		}






		protected virtual void ShareContent(string aUrl, string aId, string aTitle, string aDesc)
		{
			// Convert.ToInt32 returns 0 for a null id and throws FormatException for non-numeric
			// text, and in that case no share sheet opens.
			mSharingContentId = Convert.ToInt32(aId);

			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
			{
				// The share is recorded only for a signed-in user, and both callbacks are empty,
				// so the result is ignored and the intent below opens regardless.
				CydeRio_Services.INSTANCE.CompleteAction(Custom_App.ACTION_SHARE, mSharingContentId, (string aStatus) =>
				{

				}, (string aError) =>
				{

				});
			}

			var intent = new Intent(Intent.ActionSend);
			intent.SetType("text/plain");
			intent.PutExtra(Intent.ExtraSubject, aTitle);
			// The description and URL are joined by one space, for example desc "Nice" and url "U"
			// give the text "Nice U".
			intent.PutExtra(Intent.ExtraText, aDesc + " " + aUrl);
			intent.AddFlags(ActivityFlags.ClearWhenTaskReset);
			StartActivityForResult(intent, 0);

		}





		protected virtual void CreateIterator()
		{
			// Page states are reset before the login check, so a retry through RequireLogin resets
			// them again.
			CydeRio_Services.INSTANCE.ResetPageStates();
			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
			{
				CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
				CydeRio_Services.INSTANCE.CreateIterator(CydeRio_App.INSTANCE.currentUser.Id, mContent.Id, 1, 1, OnCreateIterator_Success, OnCreateIterator_Error);
			}
			else
			{
				CydeRio_App.INSTANCE.RequireLogin(() =>
				{
					// After login this method runs again from the start and takes the signed-in
					// branch.
					CreateIterator();
				});
			}

		}

		protected virtual void OnCreateIterator_Success(ContentIterator aIterator)
		{
			CydeRio_App.INSTANCE.ChangeLoadingPanel("Success!");
			CydeRio_App.INSTANCE.HideLoadingPanel(1000);
			// The route is the numeric interface id and the iterator id: for example, if the enum
			// value is n and the iterator id is 42, the route is "/n/42".
			CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)CydeRio_UI.Interface_ID.CONTENT_ITERATOR + "/" + aIterator.Id.ToString());

		}

		protected virtual void OnCreateIterator_Error(string aError)
		{
			CydeRio_App.INSTANCE.ChangeLoadingPanel(aError);
			CydeRio_App.INSTANCE.HideLoadingPanel(1000);
		}

		protected virtual void MoveIteratorForward()
		{
			CydeRio_Services.INSTANCE.ResetPageStates();
			// Moves only when this content is the iterator's current step; any other position goes
			// to OnIteratorNoNeedToMove.
			if (mContent.ChildId == mContentIterator.Position)
			{
				// The handler is attached before Increment so that a status change raised by it is
				// caught; OnIteratorChanged detaches it, giving one handler per move.
				mContentIterator.onStatusChange += OnIteratorChanged;
				mContentIterator.Increment();
				// Checked after Increment: with Total 5, reaching position 4 cancels alarms and
				// then calls OnIteratorFinished.
				if (mContentIterator.Position == mContentIterator.Total - 1)
				{//Turn off alarms!!!
					CancelAlarms();
					OnIteratorFinished();
				}
			}
			else
			{
				OnIteratorNoNeedToMove();
			}
		}

		protected virtual void CancelAlarms()
		{

		}

		protected virtual void OnIteratorChanged(ContentIterator aIterator)
		{
			// mContentIterator is set only by the SetContent overload that takes an iterator, so
			// it can be null.
			if (mContentIterator != null)
			{
				mContentIterator.onStatusChange -= OnIteratorChanged;
			}
			OnIteratorMovedForward();
		}

		protected virtual void OnIteratorNoNeedToMove()
		{
			// The default only writes a console line; a subclass must override it to act.
			Console.WriteLine("OnIteratorNoNeedToMove should probably be overwritten in your project.  Ususally you need to complete the content still!");
		}

		protected virtual void OnIteratorMovedForward()
		{
			Console.WriteLine("OnIteratorMovedForward should probably be overwritten in your project.  Ususally you need to complete the content still!");
		}

		protected virtual void OnIteratorFinished()
		{
			Console.WriteLine("OnIteratorFinished should probably be overwritten in your project.  Ususally you need to complete the content still!");
		}




	}
}
