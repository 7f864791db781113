/*
 * Shows a content item's comment threads in a web view by sending JSON to JavaScript functions on
 * the page. Two flags gate the first send: mContentIsSet is set when threads arrive through
 * OnThreadsLoaded_ReplaceData, and mIsLoaded is set when the page finishes loading. Whichever of
 * the two happens last triggers AsyncWebSetContent. Added, updated and deleted comments are
 * forwarded to matching page functions before the base is called. Each script call first checks
 * that its window function exists, so a page without one ignores it. Messages from the page are
 * dispatched by substring; actions that need a signed-in user go through RequireLogin and run the
 * same message again after login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CydeRio.Core;
using BrateLin;
using Android.Hardware;
using Android.Graphics;
using Newtonsoft.Json;
using System.Collections.Specialized;
using Android.Graphics.Drawables;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "galnoNix")]
	public class ThreadableListContentWebviewPanel : ThreadableListBasePanel, IContentPanel
	{
		/// <summary>
		/// View tag that the subclass uses to look up its web view.
		/// </summary>
		public const int WEBVIEW = 999;

		/// <summary>
		/// The latest batch of threads, held here until the page has loaded.
		/// </summary>
		protected List<CHThread> mNewThreads;

		/// <summary>
		/// Set by SetContent; its Id is copied into mLink before threads are loaded.
		/// </summary>
		protected Content mContent;
		/// <summary>
		/// Stays null when the single-argument SetContent is used.
		/// </summary>
		protected ContentIterator mContentIterator;


		protected bool mContentIsSet;
		protected bool mIsLoaded;

		protected WebView mCommentWebview;



		public event OnUserInput_SelectInt onChangeSize;
		public event OnUserInput_SelectString onViewUrl;

		public override void SetContentView(int layoutResID)
		{
			// Layout inflation is posted to the UI thread.
			CydeRio_Tools.RunOnUIThread(() =>
			{
				base.SetContentView(layoutResID);
			});
		}

		protected override void OnWebviewLoadCompleted()
		{
			base.OnWebviewLoadCompleted();

			if (mMainWebView != null)
			{
				mIsLoaded = true;
				// Builds a JavaScript array literal of the sort types; for example, Lang "New"
				// with value 1 and Lang "Top" with value 2 give
				// [{name:'New',value:1},{name:'Top',value:2}].
				string typeJson = "[";
				if (mTypes != null)
				{
					foreach (var typ in mTypes)
					{
						typeJson += "{name:'" + typ.Lang + "',value:" + ((int)typ.SourceComment).ToString() + "},";
					}
					// Removes the comma after the last entry; an empty mTypes still ends up as
					// "[]".
					typeJson = typeJson.TrimEnd(',');
					typeJson += "]";
				}
				else
				{
					typeJson += "]";
				}
				CydeRio_Tools.EvaluateJavascript("if(window.setSort != null){ window.setSort(" + typeJson + "); }", mMainWebView);
				// Pushes any threads that arrived before the page finished loading.
				AsyncWebSetContent();
			}
		}

		protected virtual void PrepareControls()
		{

		}




		#region IContentPanel

		protected override void OnViewMoreRepliesLoaded(List<CHThread> aThreads)
		{
			// Reverses the caller's list in place, then appends it without clearing the feed.
			aThreads.Reverse();
			ConvertContent(aThreads, false);

		}

		protected override string EncodeComment(string aComment)
		{
			return aComment;
		}

		public virtual void SetContent(Content aContent)
		{
			mContent = aContent;
			mLink = mContent.Id;
			// Starts at page 0; results come back through OnThreadsLoaded_ReplaceData.
			LoadThreads(0, false);

		}
		public virtual void SetContent(Content aContent, ContentIterator aIterator)
		{
			mContent = aContent;
			mContentIterator = aIterator;
			mLink = mContent.Id;
			LoadThreads(0, false);
		}

		#endregion
		#region logic

		protected virtual void AsyncWebSetContent()
		{
			if (mContentIsSet && mIsLoaded)
			{
				// Only page 0 clears the page's feed; later pages are appended.
				ConvertContent(mNewThreads, mPageNum == 0);
			}
		}

		protected virtual void ConvertContent(List<CHThread> aContent, bool aClearFeed)
		{
			// A null list sends nothing, while an empty list sends "[]" with aCanLoadMore false.
			if (aContent == null)
			{
				return;
			}
			if (aContent.Count > 0)
			{
				//then we assume we have threads we have not seen
				string json = "[";
				for (int i = 0; i < aContent.Count; i++)
				{
					json += aContent[i].RawData.ToString(Formatting.None);
					json += ",";
				}
				// Removes the trailing comma, so two threads become "[t1,t2]".
				json = json.Remove(json.Length - 1);
				json += "]";

				CydeRio_Tools.RunOnUIThread(() =>
				{
					SendContentToJavascript(true, json, aClearFeed);
				});
			}
			else
			{
				CydeRio_Tools.RunOnUIThread(() =>
				{
					SendContentToJavascript(false, "[]", aClearFeed);
				});
			}
		}

		protected virtual void SendContentToJavascript(bool aCanLoadMore, string aJson, bool aClearFeed)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				// The bool is lowercased into a JavaScript literal, so true gives
				// "window.addThreads(true,[...])".
				CydeRio_Tools.EvaluateJavascript("if(window.addThreads != null){ window.addThreads(" + aClearFeed.ToString().ToLower() + "," + aJson + "); }", mMainWebView);

			});
		}

		protected override void OnThreadsLoaded_ReplaceData(List<CHThread> aNewThreads)
		{
			// The flag is set before the check, so if the page is already loaded the threads are
			// sent now.
			mContentIsSet = true;
			mNewThreads = aNewThreads;
			AsyncWebSetContent();
		}


		protected override void OnCommentAdded(CHThread aThread)
		{
			// Updates the local response count along with the page.
			mContent.NumResponses++;
			var json = aThread.RawData.ToString(Formatting.None);
			CydeRio_Tools.EvaluateJavascript("if(window.addNewThread != null){ window.addNewThread(" + json + "); }", mMainWebView);
			base.OnCommentAdded(aThread);
		}

		protected override void OnCommentUpdated(CHThread aThread)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				var json = aThread.RawData.ToString(Formatting.None);
				CydeRio_Tools.EvaluateJavascript("if(window.updateThread != null){ window.updateThread(" + json + "); }", mMainWebView);
			});
			base.OnCommentUpdated(aThread);
		}

		protected override void DeleteComment_OnDeleted(CHThread aThread)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				var json = aThread.RawData.ToString(Formatting.None);
				CydeRio_Tools.EvaluateJavascript("if(window.deleteThread != null){ window.deleteThread(" + json + "); }", mMainWebView);
			});
			base.DeleteComment_OnDeleted(aThread);
		}

		protected override void OnCommentCleanup_Finished(CHThread aThread)
		{
			base.OnCommentCleanup_Finished(aThread);

		}

		#endregion
		#region web message handlers
		protected CHThread ThreadForId(int aThreadId)
		{
			// Searches only top-level threads and their direct children; it returns null when the
			// id is not found.
			foreach (var thread in mParentThreads)
			{
				if (thread.Id == aThreadId)
				{
					return thread;
				}
				foreach (var child in thread.Children)
				{
					if (child.Id == aThreadId)
					{
						return child;
					}
				}
			}
			return null;
		}

		protected override void EmbeddableMessageReceived(string aMessage, NameValueCollection aParams)
		{
			if (aMessage.IndexOf("add_thread") > -1)
			{
				if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
				{
					var parentId = Convert.ToInt32(aParams["parentId"]);
					CHThread aParent = null;
					// A parentId of -1 or less means a new top-level comment, and an id that is
					// not found also falls back to AddNewCommentPressed; a missing parentId
					// converts to 0.
					if (parentId > -1)
					{
						aParent = ThreadForId(parentId);
					}

					CydeRio_Tools.RunOnUIThread(() =>
					{
						if (aParent != null)
						{
							ReplyToCommentPressed(aParent);
						}
						else
						{
							AddNewCommentPressed();
						}
					});
				}
				else
				{
					CydeRio_App.INSTANCE.RequireLogin(() =>
					{
						// After login the whole message is handled again and takes the signed-in
						// branch.
						EmbeddableMessageReceived(aMessage, aParams);
					});
				}
			}
			else if (aMessage.IndexOf("://view_user") > -1)
			{
				//we are checking < because we want to leave some hoverviews open.  Not too many.
				if (ProjectMainActivity.PINSTANCE.hoverView.ChildCount < Config.HOVERVIEWCOUNT)
				{
					int threadId = Convert.ToInt32(aParams["threadId"]);
					var thread = ThreadForId(threadId);
					CydeRio_App.INSTANCE.ViewUser(thread.Author, CydeRio_Defaults.NOTIFICATION_TYPE.NOTIFCATION_ID_CONTENT, mContent.Id);
				}


			}
			else if (aMessage.IndexOf("://thread_like") > -1)
			{

				int threadId = Convert.ToInt32(aParams["threadId"]);
				var thread = ThreadForId(threadId);

				// Convert.ToBoolean reads "true" or "false" without regard to case; a missing
				// value gives false, which dislikes.
				if (Convert.ToBoolean(aParams["like"]) == true)
				{
					thread.Like();
				}
				else
				{
					thread.Dislike();
				}

			}
			else if (aMessage.IndexOf("://load_more_replies") > -1)
			{
				int threadId = Convert.ToInt32(aParams["threadId"]);
				var thread = ThreadForId(threadId);
				OnViewMoreRepliesPressed(thread);
			}
			else if (aMessage.IndexOf("://edit_thread") > -1)
			{
				int threadId = Convert.ToInt32(aParams["threadId"]);
				CHThread thread = ThreadForId(threadId);
				EditCommentPressed(thread);

			}
			else if (aMessage.IndexOf("://delete_thread") > -1)
			{
				int threadId = Convert.ToInt32(aParams["threadId"]);
				CHThread thread = ThreadForId(threadId);
				DeleteCommentPressed(thread);
			}
			else if (aMessage.IndexOf("://sort_changed") > -1)
			{
				if (!CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
				{
					CydeRio_App.INSTANCE.RequireLogin(() =>
					{
						EmbeddableMessageReceived(aMessage, aParams);
					});
				}
				else
				{
					int sortValue = Convert.ToInt32(aParams["sortValue"]);
					// Picks the sort type whose SourceComment value matches; if none matches,
					// nothing changes.
					foreach (SortType t in mTypes)
					{
						if ((int)t.SourceComment == sortValue)
						{
							OnChangeSortType(t);
							break;
						}
					}
				}
			}
			else if (aMessage.IndexOf("://load_more") > -1)
			{
				// Reached only for a plain load_more, because "://load_more_replies" also contains
				// "://load_more" and is tested earlier; swapping the two branches would send reply
				// requests here.
				LoadMoreThreads();
			}
			else if (aMessage.IndexOf("://share") > -1)
			{
				//respond with a share request
				UserAction shareAction = mContent.GetActionById(Custom_App.ACTION_SHARE);
				// For content id 15 this gives APP_SHARE_LOCATION followed by "2/15".
				string url = Config.APP_SHARE_LOCATION + "2/" + mContent.Id.ToString();
				string title = mContent.SocialDescription;
				// Nothing is shared if the content lacks the share action; the action is completed
				// only the first time.
				if (shareAction != null)
				{
					Share(title + " " + url, title, shareAction);
					if (!shareAction.UserCompleted)
					{
						shareAction.Complete(mContent.Id);
					}
				}
			}
			else if (aMessage.IndexOf("://favorite") > -1)
			{
				if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
				{
					UserAction favoriteAction = mContent.GetActionById(Custom_App.ACTION_FAVORITE);
					CydeRio_Tools.RunOnUIThread(() =>
						{
							// Toggles the favorite and sets the page button to the new state; if
							// the action is absent, nothing happens.
							if (favoriteAction != null && favoriteAction.UserCompleted)
							{
								favoriteAction.UnComplete(mContent.Id);
								CydeRio_Tools.EvaluateJavascript("if (window.setFavoriteButtonOn != null) { window.setFavoriteButtonOn(false); }", mMainWebView);
							}
							else if (favoriteAction != null)
							{
								favoriteAction.Complete(mContent.Id);
								CydeRio_Tools.EvaluateJavascript("if (window.setFavoriteButtonOn != null) { window.setFavoriteButtonOn(true); }", mMainWebView);
							}
						});
				}
				else
				{
					CydeRio_App.INSTANCE.RequireLogin(() =>
					{
						EmbeddableMessageReceived(aMessage, aParams);
					});
				}
			}
			else
			{
				// Messages that match no branch above are passed to the base handler.
				base.EmbeddableMessageReceived(aMessage, aParams);
			}

		}
		#endregion

	}
}
