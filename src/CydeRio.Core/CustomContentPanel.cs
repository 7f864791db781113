/*
 * Shows a content item in a WebView and connects the content's user actions (favorite, complete,
 * pray, poll, praise report, focus5) to native behaviour. SetupUI looks up the actions, subscribes
 * to their status changes, may start a 5 second auto-complete timer, and loads generated HTML that
 * embeds the content's raw JSON. Once the page finishes loading, commitments are parsed into two
 * cached lists and pushed to page JavaScript. Clicks coming back from the page arrive in
 * ButtonActionReceived, which asks for login first and then starts service calls; their callbacks
 * update the cached lists and call page functions. PrepareControls must have found the WebView,
 * and SetThreadableParent must have supplied the thread manager, before comment-box actions are
 * used. OnDetach undoes the subscriptions and clears all state.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Collections.Specialized;
using Android.Webkit;
using System.Web;
using BrateLin;
using System.Timers;
using Plugin.Vibrate;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CydeRio.UI.CoreV5;

namespace CydeRio.Core
{
	public class CustomContentPanel : ContentPanel, IContentPanelSimple, IThreadableChild
	{
		/// <summary>
		/// Auto-complete timer, created in SetupUI only when a complete action exists and no focus5
		/// action does.
		/// </summary>
		protected Timer mTimer;
		/// <summary>
		/// Cached commitments, filled by ParseAndAttachCommitments and searched by
		/// GetCommitmentFromId (content list first, then linked).
		/// </summary>
		protected List<Commitment> mContentCommitments;
		protected List<Commitment> mLinkedCommitments;

		protected UserAction mFavoriteAction, mCompleteAction, mPrayAction, mPraiseReportAction,
		mPollingAction, mFocus5Action;

		protected WebView mWebView;

		/// <summary>
		/// Set through SetThreadableParent; it supplies the add-comment box used by praise reports
		/// and new commitments.
		/// </summary>
		protected ThreadableListPanel mThreadManager;

		protected override void OnWebviewLoadCompleted()
		{
			if (mContent == null)
			{
				return;
			}
        
			// Commitments are pushed only after the page has loaded, because they are delivered by
			// calling page functions.
			if (mContent.RawData["commitments"] != null)
			{
				ParseAndAttachCommitments();
			}
			base.OnWebviewLoadCompleted();
		}

		public void SetThreadableParent(ThreadableListPanel aParent)
		{
			mThreadManager = aParent;
		}

		protected virtual void ResetAddCommentBox()
		{
			mThreadManager.HideAddCommentBox();
		}

		/// <summary>
		/// Removes the onStatusChange handlers so the actions no longer call back into this panel,
		/// and disposes the timer so no tick runs CompleteContent. Nulling mContent also makes any
		/// tick already in flight return early at CompleteContent's guard.
		/// </summary>
		public override void OnDetach()
		{
			base.OnDetach();
			if (mTimer != null)
			{
				mTimer.Dispose();
				mTimer = null;
			}

			if (mFavoriteAction != null)
			{
				mFavoriteAction.onStatusChange -= UpdateFavorited;
			}
			if (mPrayAction != null)
			{
				mPrayAction.onStatusChange -= UpdatePrayedFor;
			}

			mFavoriteAction = null;
			mCompleteAction = null;
			mFocus5Action = null;
			mPrayAction = null;
			mPollingAction = null;
			mContent = null;
			mContentIterator = null;
			mContentCommitments = null;
			mLinkedCommitments = null;
			mThreadManager = null;
		}

		public override void OnStart()
		{
			base.OnStart();
			PrepareControls();
		}

		protected virtual void PrepareControls()
		{
			// Called from OnStart; SetupUI and every EvaluateJavascript call depend on this field.
			mWebView = View.FindViewById<WebView>(Resource.Id.contentPanelWebView);
		}

		protected override void SetupUI()
		{
			UpdateHUDSectionTitle();

			mFavoriteAction = mContent.GetActionById(Custom_App.ACTION_FAVORITE);
			mCompleteAction = mContent.GetActionById(Custom_App.ACTION_COMPLETE);
			mPollingAction = mContent.GetActionById(Custom_App.ACTION_POLL);
			mPraiseReportAction = mContent.GetActionById(Custom_App.ACTION_PRAISEREPORT);
			mPrayAction = mContent.GetActionById(Custom_App.ACTION_PRAY);
			mFocus5Action = mContent.GetActionById(Custom_App.ACTION_FOCUS5);

			// With a focus5 action, completion is left to the user's focus5 button (which calls
			// CompleteContent directly) instead of the 5000 ms timer.
			if (mCompleteAction != null && mFocus5Action == null)
			{
				mTimer = new Timer(5000);
				mTimer.Elapsed += CompleteContent;
				mTimer.Start();
			}
			if (mFavoriteAction != null)
			{
				mFavoriteAction.onStatusChange += UpdateFavorited;
				// Called once directly so the page reflects the current favorite state without
				// waiting for a status change.
				UpdateFavorited(mFavoriteAction);
			}
			if (mPrayAction != null)
			{
				mPrayAction.onStatusChange += UpdatePrayedFor;
			}

			// Name and description are HTML-decoded in the raw JSON before it is inlined below, so
			// the page receives plain text rather than entities.
			mContent.RawData["content_name"] = HttpUtility.HtmlDecode(mContent.RawData["content_name"].ToString());
			mContent.RawData["content_description"] = HttpUtility.HtmlDecode(mContent.RawData["content_description"].ToString());

			// The raw JSON's string form is spliced in as a JavaScript object literal, passed to
			// Content.initialize in the page script.
			String wContentString = "var mContent = new Content(); mContent.initialize(" + mContent.RawData + ")";
			Custom_WebHelper wHelper = new Custom_WebHelper(new String[] { "ContentPage.js", "CydeRio_Commitments.js"},
				new String[] { "Project.css", "CydeRio_Commitments.css", "ContentPage.css" },
				wContentString, "", "");
			String wHTML = wHelper.GetHTML();
			SetUpWebview(mWebView, wHTML, "rad");
		}

		protected void UpdateHUDSectionTitle()
		{
			// Only these two exact names change the HUD section title; every other content leaves
			// it as it is.
			if (mContent.Name.Equals("About ZALVALIN") || mContent.Name.Equals("Help"))
			{
				CydeRio_App.INSTANCE.hud.SetSection(mContent.Name);
			}
		}

		public void CompleteContentAction()
		{
			// Page states are reset even when there is no complete action. The completion call
			// itself runs only for a logged-in user who has not already completed the action, so
			// repeat calls are harmless.
			CydeRio_Services.INSTANCE.ResetPageStates();

			if (mCompleteAction == null)
			{
				return;
			}

			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn() && !mCompleteAction.UserCompleted)
			{
				mCompleteAction.Complete(mContent.Id, false);
			}
		}

		/// <summary>
		/// Timer Elapsed fires off the UI thread, so the work is posted through RunOnUIThread.
		/// Stopping the timer first makes auto-completion happen once.
		/// </summary>
		protected virtual void CompleteContent(Object sender, System.Timers.ElapsedEventArgs e)
		{
			if (mContent == null)
			{
				return;
			}

			if (mTimer != null)
			{
				mTimer.Stop();
			}

			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
			{
				CydeRio_Tools.RunOnUIThread(() =>
		            {
		                // Plain content completes its own action; inside an iterator, completion
		                // means advancing to the next step.
		                if (mContentIterator == null)
		                {
		                    CompleteContentAction();
		                }
		                else
		                {
		                    MoveIteratorForward();
		                }
		            });
			}
		}

		public virtual void UpdatePrayedFor(UserAction aAction)
		{
			String wPNG = Config.S3_IMAGEBUCKET_LOCATION + "Icon_Add@2x.png";
			if (aAction.UserCompleted)
			{
				wPNG = Config.S3_IMAGEBUCKET_LOCATION + "Icon_Action_Complete@2x.png";
			}
			CydeRio_Tools.EvaluateJavascript("updatePrayerButtons('" + wPNG + "', " + aAction.TotalCompleted + ")", mWebView);
		}

		/// <summary>
		/// No-op hook for subclasses; SetupUI calls it once and again on each favorite status
		/// change.
		/// </summary>
		public virtual void UpdateFavorited(UserAction aAction)
		{
		}

		protected virtual void Vibrate()
		{
			TimeSpan wSpan = TimeSpan.FromSeconds(0.5);
			CrossVibrate.Current.Vibration(wSpan);
		}

		protected void SubmitPraiseReport(CHThread aThread)
		{
      // Saves the praise text as a journal entry of type 2 on this content. Errors are handled by
      // an empty callback.
      Custom_Services.DINSTANCE.AddJournal(mContent.Id, 2, aThread.Description, 
			(JToken aReturn) =>
			{
				mPraiseReportAction.Complete(mContent.Id, false);
				
				// JsonConvert.ToString with a single-quote delimiter produces an escaped,
				// single-quoted JavaScript string literal. The call runs only when the page
				// defines window.praiseReport.
				CydeRio_Tools.EvaluateJavascript("if(window.praiseReport != null){ window.praiseReport(" + JsonConvert.ToString(aThread.Description, '\'') + "); }", mWebView);
			},
			(String aError) =>
			{
			});

		}

		protected void AddPraiseReport()
		{
			mThreadManager.AddCustomThread("", "Add", SubmitPraiseReport);
		}

		public override void ButtonActionReceived(string aAction, String aId, NameValueCollection aCollection)
		{
			//do not allow people to mark as focus5 if they are not logged in.
			if (aAction == "focus5" && !CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
			{
				Vibrate();
				return;
			}


			// When logged out, the closure stores the same arguments and RequireLogin receives it.
			// When that closure runs, the method starts again and, with the user logged in,
			// reaches the switch.
			if (!CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
			{
				Action aMethod = () =>
				{
					ButtonActionReceived(aAction, aId, aCollection);
				};
				CydeRio_App.INSTANCE.RequireLogin(aMethod);
			}
			else
			{
				switch (aAction)
				{
					case "PraiseReport":
						AddPraiseReport();
						break;
					case "focus5":
						// Passing nulls is safe here because CompleteContent ignores sender and
						// event args; it stops the timer and completes or advances as on a timer
						// tick.
						CompleteContent(null, null);
						Vibrate();
						if (mFocus5Action != null && !mFocus5Action.UserCompleted)
						{
							mFocus5Action.Complete(mContent.Id, false);
						}
						break;
					case "ContinueIterator":
						// iterator_id is read as a string and round-tripped through int, so for
						// example "007" becomes "/…/7" using VIEW_ITERATOR's text.
						CydeRio_App.INSTANCE.NavigateToUrl("/" + CydeRio_Tools.VIEW_ITERATOR.ToString() + "/" + int.Parse((String)mContent.RawData["iterator_id"]).ToString());
						break;
					case "StartIterator":
						CreateIterator();
						break;
					case "iPrayed":
						if (mPrayAction != null && !mPrayAction.UserCompleted)
						{
							mPrayAction.Complete(mContent.Id, true);
						}
						break;
					case "create_commitment":
						CHThread wThread = new CHThread();
						// A fresh, empty CHThread opens the comment box; the text the user enters
						// comes back in the callback as r.
						mThreadManager.ShowAddCommentBox(wThread, "add", (CHThread r) =>
						{
							OnAddCommitment(r);
						});
						break;
					case "edit_commitment":
						EditCommitment(aCollection);
						break;
				}
			}
		}

		protected virtual void ParseAndAttachCommitments()
		{
        if (mContent == null)
        {
            return;
        }
        if (mContent.RawData["commitments"] == null)
        {
            return;
        }
			// Both lists are rebuilt on every call, replacing anything cached from an earlier
			// load.
			mContentCommitments = Commitment.GetCommitmentList(mContent.RawData["commitments"]);
			mLinkedCommitments = Commitment.GetCommitmentList(mContent.RawData["linked_commitments"]);
			String wCommitments = mContent.RawData["commitments"].ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[] { });

			// Commitments are sent as compact JSON together with the current user's id, token and
			// the add-icon URL, all spliced into the call text.
			CydeRio_Tools.EvaluateJavascript("setContentCommitments(" + wCommitments + "," + CydeRio_App.INSTANCE.currentUser.Id +
			",'" + CydeRio_App.INSTANCE.currentUser.Token + "', '" + Config.S3_IMAGEBUCKET_LOCATION +
			"Icon_Add@2x.png');", mWebView);

			string wLinked = "";
			// An empty linked list is sent as the literal "[]", so setLinkedCommitments always
			// receives an array.
			if (mLinkedCommitments.Count > 0)
			{
				wLinked = mContent.RawData["linked_commitments"].ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[] { });
			}
			else
			{
				wLinked = "[]";
			}
			CydeRio_Tools.EvaluateJavascript("setLinkedCommitments(" + wLinked + "," + CydeRio_App.INSTANCE.currentUser.Id + ",'" +
			CydeRio_App.INSTANCE.currentUser.Token + "', '" + Config.S3_IMAGEBUCKET_LOCATION +
			"Icon_Add@2x.png');", mWebView);
		}

		/// <summary>
		/// Empty hook for subclasses; ButtonActionReceived routes edit_commitment here with the
		/// page's query values.
		/// </summary>
		protected virtual void EditCommitment(NameValueCollection aCollection)
		{

		}

		/// <summary>
		/// Shows a loading panel that both callbacks hide. On success the returned commitment is
		/// cached and then appended in the page via addCommitment.
		/// </summary>
		protected virtual void OnAddCommitment(CHThread aThread)
		{
			CydeRio_App.INSTANCE.ShowLoadingPanel("Adding Commitment");
			Custom_Services.DINSTANCE.AddCommitment(mContent.Id, aThread.Description,
			(JToken response) =>
			{
				CydeRio_App.INSTANCE.HideLoadingPanel();
				ResetAddCommentBox();

				Commitment wCommitment = null;
				if (response["commitment"] != null)
				{
					wCommitment = new Commitment(response["commitment"]);
				}
				mContentCommitments.Add(wCommitment);
				String wJSON = response["commitment"].ToString(Newtonsoft.Json.Formatting.None, new JsonConverter[] { });
				CydeRio_Tools.EvaluateJavascript("addCommitment(" + wJSON + ");", mWebView);
			},
			(String aString) =>
			{
				CydeRio_App.INSTANCE.HideLoadingPanel();
			});
		}

		protected virtual void OnUpdateCommitment(int aId, CHThread aThread)
		{
			CydeRio_App.INSTANCE.ShowLoadingPanel("Updating Commitment");
			Custom_Services.DINSTANCE.UpdateCommitment(aId, aThread.Description,
			(JToken response) =>
			{
				CydeRio_App.INSTANCE.HideLoadingPanel();
				ResetAddCommentBox();

				Commitment wCommitment = null;
				if (response["commitment"] != null)
				{
					wCommitment = new Commitment(response["commitment"]);
				}

				// Changes the cached commitment in place, whichever list holds it, so later
				// lookups see the new description.
				GetCommitmentFromId(wCommitment.Id).Description = wCommitment.Description;

				String wJSON = JsonConvert.SerializeObject(response["commitment"]);
				CydeRio_Tools.EvaluateJavascript("updateCommitment(" + wJSON + ", " + aId + ");", mWebView);
			},
			(String aString) =>
			{
				CydeRio_App.INSTANCE.HideLoadingPanel();
			});
		}

		protected virtual void DeleteCommitment(int aId)
		{
        CydeRio_App.INSTANCE.ShowLoadingPanel("One Moment");
        // Status 3 is the code passed for deletion. Success shows "Deleted!" for 250 ms, then
        // removes the item in the page.
        Custom_Services.DINSTANCE.ChangeCommitmentStatus(aId, 3,
        (Commitment aCommitment) =>
        {
            CydeRio_App.INSTANCE.ChangeLoadingPanel("Deleted!");
            CydeRio_App.INSTANCE.HideLoadingPanel(250);
					CydeRio_Tools.EvaluateJavascript("deleteCommitment(" + aId + ");", mWebView);
        },
        delegate (String aReason)
        {
            CydeRio_App.INSTANCE.ChangeLoadingPanel("Try Again Later");
            CydeRio_App.INSTANCE.HideLoadingPanel(500);
        });

		}

		protected virtual void CompleteCommitment(int aId)
		{
			//set it to 2.. complete.
			CydeRio_App.INSTANCE.ShowLoadingPanel("One Moment");
			// Status 2 marks the commitment complete, per the comment above. Failure shows "Try
			// Again Later" for 500 ms.
			Custom_Services.DINSTANCE.ChangeCommitmentStatus(aId, 2,
			(Commitment aCommitment) =>
			{
				CydeRio_App.INSTANCE.ChangeLoadingPanel("Completed!");
				CydeRio_App.INSTANCE.HideLoadingPanel(250);
				CydeRio_Tools.EvaluateJavascript("completeCommitment(" + aId + ");", mWebView);
			},
			delegate (String aReason)
			{
				CydeRio_App.INSTANCE.ChangeLoadingPanel("Try Again Later");
				CydeRio_App.INSTANCE.HideLoadingPanel(500);
			});
		}

		/// <summary>
		/// Returns the first match, searching content commitments before linked ones, or null when
		/// neither list holds the id.
		/// </summary>
		public virtual Commitment GetCommitmentFromId(int aId)
		{
			foreach (Commitment wComment in mContentCommitments)
			{
				if (wComment.Id == aId)
				{
					return wComment;
				}
			}

			foreach (Commitment wComment in mLinkedCommitments)
			{
				if (wComment.Id == aId)
				{
					return wComment;
				}
			}
			return null;
		}

		protected override void EmbeddableMessageReceived(String aMessage, NameValueCollection aCollection)
		{
			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
			{
				if (aCollection["type"] != null)
				{
					// int.Parse expects a numeric type value. Types 1, 2 and 3 all complete the
					// poll action once per user; the base handler runs for every message
					// regardless.
					switch (int.Parse(aCollection["type"]))
					{
						case 1:
						case 2:
						case 3:
							if (mPollingAction != null && !mPollingAction.UserCompleted)
							{
								mPollingAction.Complete(mContent.Id, false);
							}
							break;
					}
				}
			}
			base.EmbeddableMessageReceived(aMessage, aCollection);
		}

		protected override void OnCreateIterator_Success(ContentIterator aIterator)
		{
			// Clears the flag that CustomContentIteratorPanel.SetContentIterator checks, before
			// the base success handler runs.
			CustomContentIteratorPanel.SHOW_SETTINGS = false;
			base.OnCreateIterator_Success(aIterator);
		}

		protected override void CancelAlarms()
		{
			// Cancels the alarm registered under id 1 on the main activity's alarm receiver.
			ProjectMainActivity.PINSTANCE.alarmReceiver.CancelAlarm(1);
		}

		protected override void OnIteratorFinished()
		{
			CydeRio_Services.INSTANCE.ResetPageStates();
			// Page states are reset first; the linked content's complete-iterator action is
			// completed only if that content has one.
			if (mContentIterator.LinkedContent.GetActionById(Custom_App.ACTION_COMPLETEITERATOR) != null)
			{
				mContentIterator.LinkedContent.GetActionById(Custom_App.ACTION_COMPLETEITERATOR).Complete(mContentIterator.LinkedContent.Id, false);
			}
		}
	}
}
