/*
 * Adds to the header panel a web view that renders the content list. The page HTML is built from
 * the configured script and style files, and content is pushed into it as JSON through
 * window.addContent. Rendering waits on two flags, mIsLoaded (page finished loading) and
 * mContentIsSet (content arrived). Both sides call AsyncWebSetContent, so whichever comes last
 * sends the list. Scrolling near the bottom raises LoadMore once per growth of the page, and
 * AddToContent appends only items with a new Id. Messages from the page drive navigation, which
 * first saves the scroll position and last id in the page state, and sort changes.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V4.App;

using CydeRio.Core;
using BrateLin;
using BrateLin.Activities;
using BrateLin.Adapters;

using System.Collections.Specialized;

using Newtonsoft.Json.Linq;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "myZALVALIN")]
	public class ContentListWebviewPanel : ContentListHeaderPanel
	{
		public const int WEBVIEW = 80;
		public const int NORESULTSTEXT = 40;
		/// <summary>
		/// TOP_BAR_CONTAINER has the same value, 50, as SEARCHHEADERCONTAINER, so both name the
		/// same tagged view.
		/// </summary>
		public const int TOP_BAR_CONTAINER = 50;

		protected List<Content> mContent;

		protected string[] mJavascriptFiles;
		protected string[] mCssFiles;
		protected string mPreGlobalScript;

		/// <summary>
		/// mContentIsSet and mIsLoaded must both be true before AsyncWebSetContent sends the full
		/// list.
		/// </summary>
		protected bool mContentIsSet;
		/// <summary>
		/// Gate for infinite scrolling. It is cleared when a load-more is raised, and set again
		/// when the scroll height changes or content is sent.
		/// </summary>
		protected bool mCanLoadMore;
		protected bool mIsLoaded;
		protected bool mUIsetup;

		protected SwipeableWebView mWebView;

		protected TextView mTextView;

		/// <summary>
		/// Scroll height seen at the previous scroll event, used to detect that new content made
		/// the page taller.
		/// </summary>
		protected int mLastHeight;

		protected virtual void ResizeToWebHeight(float aHeight)
		{

		}

		public override void SetContentView(int layoutResID)
		{
			CydeRio_Tools.RunOnUIThread(() =>
				{
					// The base inflates the layout and finds the header views first, then SetupUI
					// finds the web view, so both sets of views exist after this callback.
					base.SetContentView(layoutResID);
					SetupUI();
				});
		}

		protected override void OnDestroy()
		{
			if (mWebView != null)
			{
				// Removes the scroll handler added in SetupUI before the activity is torn down.
				mWebView.OnScrolled -= OnScrolled;
			}

			base.OnDestroy();
		}

		protected virtual void SetupUI()
		{
			mWebView = Utils.CastedViewWithTag<SwipeableWebView>(this, WEBVIEW);
			mTextView = Utils.CastedViewWithTag<TextView>(this, NORESULTSTEXT);

			//hide no results
			if(mTextView != null)
				mTextView.Visibility = ViewStates.Gone;
			
			//custom pullable list view
			mRefreshControl = Utils.CastedViewWithTag<Android.Support.V4.Widget.SwipeRefreshLayout>(this, SWIPEREFRESH);

			//Allow us to hear click through to the refresh action
			if (mRefreshControl != null)
			{
				mRefreshControl.Refresh += Refresh;
			}
        
			mWebView.Visibility = ViewStates.Invisible;
			mWebView.OnScrolled += OnScrolled;
		}

		protected virtual void OnScrolled()
		{
			// Distance left to the bottom. For example, scroll height 3000, view height 1000 and
			// ScrollY 1850 give 150, which is under the 200 threshold.
			int pixelsLeftToScroll = mWebView.GetScrollHeight - (mWebView.Height + mWebView.ScrollY);
			// A changed scroll height means new content was rendered, so another load-more is
			// allowed.
			if (mLastHeight != mWebView.GetScrollHeight && mCanLoadMore == false)
			{
				mCanLoadMore = true;
			}

			mLastHeight = mWebView.GetScrollHeight;

			// Clearing the flag before LoadMore gives one request per growth of the page, not one
			// for every scroll event near the bottom.
			if (pixelsLeftToScroll < 200 && mCanLoadMore == true)
			{
				mCanLoadMore = false;
				LoadMore();
			}
		}

		protected override void OnWebviewLoadCompleted()
		{
			// Marks the page ready and sends the content if it has already arrived.
			base.OnWebviewLoadCompleted();
			mIsLoaded = true;
			AsyncWebSetContent();
		}

		/// <summary>
		/// Stores everything before base.SetOptions and SetupWebView run, because the HTML builder
		/// reads the script, style and pre-global fields. SetContentView must have finished first,
		/// since the base and SetupWebView use the looked-up views.
		/// </summary>
		public virtual void SetOptions(string[] aJavascriptFiles, string[] aCssFiles,string aPreGlobal, List<string> aBuckets, List<string> aTags, string aCacheString, bool aHideHeader, bool aCanBeCreated, bool aIsSearch)
		{
			mJavascriptFiles = aJavascriptFiles;
			mCssFiles = aCssFiles;
			mPreGlobalScript = aPreGlobal;

			mBuckets = aBuckets;
			mTags = aTags;
			mCacheString = aCacheString;

			base.SetOptions(aHideHeader, aCanBeCreated, aIsSearch);

			SetupWebView();
		}

		public virtual void SetupWebView()
		{
			String html = GetHtmlFromWebHelper();

			// Loads the generated HTML into the web view; its completion leads to
			// OnWebviewLoadCompleted.
			SetUpWebview(mWebView, html, "rad");
		}

		public override void ScrollToRefresh()
		{
		}

		/// <summary>
		/// Pull-to-refresh raises the last sort again, so the owner reloads the list with the same
		/// choice.
		/// </summary>
		public override void Refresh(object sender, EventArgs e)
		{
			OnOptionSelected(mLastSort);
		}

		protected virtual string GetHtmlFromWebHelper()
		{
			return new CydeRio_WebHelper(mJavascriptFiles, mCssFiles, mPreGlobalScript, "", "").GetHTML();
		}

		/// <summary>
		/// Replaces the whole list. AsyncWebSetContent sends it with the clear flag set, so the
		/// page feed is reset.
		/// </summary>
		public override void SetContent(List<Content> aContent)
		{
			mContent = aContent;
            CydeRio_Tools.RunOnUIThread(() =>
			{
				if (mRefreshControl != null)
				{
					mRefreshControl.Refreshing = false;
				}
                
				mContentIsSet = true;
				AsyncWebSetContent();
			});
		}

		/// <summary>
		/// Merges a new batch. The first batch is taken as is, and later batches drop items whose
		/// Id is already present. For example, existing ids 1,2 and incoming 2,3 add only 3. Only
		/// the new items go to the page, appended without clearing.
		/// </summary>
		public override void AddToContent(List<Content> aContent)
		{
			List<Content> newContent;
			if (mContent == null)
			{
				newContent = aContent;
				mContent = newContent;
			}
			else
			{
				newContent = new List<Content>();
				foreach (Content potentialContent in aContent)
				{
					bool exists = mContent.Exists(e => { return e.Id == potentialContent.Id; });
					if (!exists)
					{
						newContent.Add(potentialContent);
					}
				}

				mContent.AddRange(newContent);
			}

			CydeRio_Tools.RunOnUIThread(() =>
				{
					if (mRefreshControl != null)
					{
						mRefreshControl.Refreshing = false;
					}
                
					mContentIsSet = true;
					// A batch with nothing new stops load-more requests until content is sent
					// again.
					if (newContent.Count > 0)
					{
						ConvertContent(newContent, false);
					}
					else
					{
						mCanLoadMore = false;
					}
				});
		}

		protected virtual void SetNoResultsText()
		{
			if (mTextView != null)
			{
				if (mContent.Count == 0)
				{
					mTextView.Visibility = ViewStates.Visible;
				}
				else
				{
					mTextView.Visibility = ViewStates.Gone;
				}
			}
		}

		protected virtual void AsyncWebSetContent()
		{
			if (mContentIsSet && mWebView != null && mIsLoaded)
			{
				ConvertContent(mContent, true);
			}
		}

		/// <summary>
		/// Converts the page's content into an appropriate JSON object and passes it onto the javascript
		/// </summary>
		/// <param name="aContent">Content.</param>
		protected virtual void ConvertContent(List<Content> aContent, bool aClearFeed)
		{
			if (aContent == null)
			{
				return;
			}

			if (aContent.Count > 0)
			{
				// Joins each item's raw JSON with a trailing comma, then drops the last comma. For
				// example, two items give "[{..},{..}]". The Count > 0 check ensures there is a
				// comma to remove.
				String json = "[";
				for (int i = 0; i < aContent.Count; i++)
				{
					json += aContent[i].RawData.ToString(Newtonsoft.Json.Formatting.None);
					json += ",";
				}
				//Removes last comma
				json = json.Remove(json.Length - 1);
				json += "]";
				// Reads mContent, not aContent, so after an append the no-results text reflects
				// the whole list.
				SetNoResultsText();
				CydeRio_Tools.RunOnUIThread(() =>
				{
					SendContentToJavascript(true, json, aClearFeed);
				});
			}
			else
			{
				SetNoResultsText();
				CydeRio_Tools.RunOnUIThread(() =>
					{
						// An empty list is sent as "[]" with load-more turned off.
						SendContentToJavascript(false, "[]", aClearFeed);
					});
			}
		}

		protected virtual void SendContentToJavascript(bool aCanLoadMore, String aJson, bool aClearFeed)
		{
			CydeRio_Tools.RunOnUIThread(() =>
				{
					// aClearFeed is lowercased so it becomes a JavaScript boolean literal. The
					// guard skips the call when the page defines no addContent.
					CydeRio_Tools.EvaluateJavascript("if(window.addContent != null){ window.addContent(" + aClearFeed.ToString().ToLower() + "," + aJson + "); }", mWebView);
					PageState pageState = CydeRio_Services.INSTANCE.GetPageState(mCacheString);
					// After a full reload, a nonzero saved LastId restores the earlier position.
					// The offset is formatted with the invariant culture, so it uses a dot as the
					// decimal mark.
					if (aClearFeed && pageState.LastId != 0)
					{
						CydeRio_Tools.EvaluateJavascript("if(window.scrollToId != null){ window.scrollToId(" + pageState.LastId.ToString() + "," + pageState.LastScroll.ToString(System.Globalization.CultureInfo.InvariantCulture) + "); }", mWebView);
					}
					// The load-more gate follows whether any items were sent.
					mCanLoadMore = aCanLoadMore;
				});
		}

		/// <summary>
		/// Serializes each sort option and sends the list with the saved index, so the page can
		/// mark the current sort. A comma goes only between elements.
		/// </summary>
		protected virtual void SendSortTypesToWebview()
		{
			PageState state = CydeRio_Services.INSTANCE.GetPageState(mCacheString);

			String sortJson = "[";
			for (int i = 0; i < mSortOptions.Count; i++)
			{
				SortType s = mSortOptions[i];
				sortJson += Newtonsoft.Json.JsonConvert.SerializeObject(s);
				if (i != mSortOptions.Count - 1)
				{
					sortJson += ",";
				}
			}
			sortJson += "]";

			String sendContent = "if(window.setSortOptions != null){ window.setSortOptions(" + sortJson + ", " + state.LastSource.ToString() + "); }";
			CydeRio_Tools.RunOnUIThread(() =>
				{
					CydeRio_Tools.EvaluateJavascript(sendContent, mWebView);
				});
		}

		public override void PageReset()
		{
			CydeRio_Tools.EvaluateJavascript("if(window.pageReset != null){ window.pageReset(); }", mWebView);

		}

		protected override void ViewStringUrl(String aString, NameValueCollection aParams)
		{
				base.ViewStringUrl(aString, aParams);
        }

		protected override void EmbeddableMessageReceived(String aMessage, NameValueCollection aParams)
		{
			// load_more messages are ignored here; OnScrolled drives loading more.
			if (aMessage.IndexOf("load_more") > -1)
			{
				return;
			}

			if (aMessage.IndexOf("navigate_to_url") > -1)
			{
						
				// Before navigating, saves the sort index, scroll offset and last id into the page
				// state, so SendContentToJavascript can restore them on return.
				PageState pageState = CydeRio_Services.INSTANCE.GetPageState(mCacheString);
				if(mLastSort != null && mSortOptions != null && mSortOptions.Contains(mLastSort))
				{
					pageState.LastSource = mSortOptions.IndexOf(mLastSort);
				}
				if (aParams["scrollOffset"] != null)
				{
					// Parsed with the invariant culture to match the format used when the offset
					// is sent back.
					pageState.LastScroll = float.Parse(aParams["scrollOffset"], System.Globalization.CultureInfo.InvariantCulture);
				}
				if (aParams["lastId"] != null)
				{
					pageState.LastId = Convert.ToInt32(aParams["lastId"]);
				}
				ViewStringUrl(aParams["url"], aParams);
				return;
			}
					
			if (aMessage.IndexOf("change_sort") > -1)
			{
				// sort_id is an index into mSortOptions; a non-numeric or out-of-range value
				// throws.
				SortType aUpdatedSortType = mSortOptions[Int32.Parse(aParams["sort_id"])];
				if (aUpdatedSortType != null)
				{
					OnOptionSelected(aUpdatedSortType);
				}
			}
			else
			{
				// Only messages that match none of the cases above reach the base; navigate and
				// change_sort are handled here alone.
				base.EmbeddableMessageReceived(aMessage, aParams);
			}
		}
			
	}
}
