/*
 * Lists users for a chosen tag in a web view. A spinner of tag names picks the tag, users are
 * fetched page by page from Custom_Services, and the collected list is pushed to the page as JSON
 * together with the current tag. SetOptions must run before SetContentView, because
 * PrepareControls builds the spinner from mTags and reads the script and style files for the HTML.
 * Rendering waits for both mWebViewLoaded and mDataLoaded, and each loaded page resends the whole
 * mUsers list with the clear flag set. The page asks for more through load_more and opens a user
 * through view_user, by index into mUsers.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Media;
using Android.Support.V4.App;
using Android.Hardware;
using Android.Graphics;

using CydeRio.Core;
using BrateLin;
using BrateLin.Activities;
using BrateLin.Adapters;
using Android.Graphics.Drawables;
using System.Collections.Specialized;

using Newtonsoft.Json.Linq;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "myZALVALIN")]			
	public class ViewUserListPanel : BaseActivity, ICustomPanel
	{
		/// <summary>
		/// Tags that find views in the layout. Some values differ from the content list panels,
		/// such as SEARCHSPINNER, which is 60 here.
		/// </summary>
		public const int WEBVIEW = 10;
		public const int SEARCHOPTIONTEXTVIEW = 70;
		public const int DROPDOWNARROWICON = 30;
		public const int SEARCHHEADERCONTAINER = 50;
		public const int SEARCHSPINNER = 60;

		/// <summary>
		/// Zero-based page number passed to the user query. It is reset to 0 on a tag change and
		/// increased on each load_more.
		/// </summary>
		protected int mPageId;

		protected String mInitialTag;
		protected List<Tag> mTags;
		protected Tag mCurrentTag;
		/// <summary>
		/// All users loaded for the current tag across pages; view_user indexes into this list.
		/// </summary>
		protected List<User> mUsers;

		protected bool mWebViewLoaded;
		protected bool mDataLoaded;

		protected String[] mJavascriptFiles;
		protected String[] mCssFiles;
		protected String mPreGlobalScript;

		protected bool mCanLoadMore;

		protected WebView mWebView;
		protected Spinner mSearchSpinner;
		protected ImageView mClickableImage;
		protected LinearLayout mHeaderContainer;

		protected virtual void PrepareControls()
		{
			mSearchSpinner = Utils.CastedViewWithTag<Spinner>(this, SEARCHSPINNER);
			mClickableImage = Utils.CastedViewWithTag<ImageView>(this, DROPDOWNARROWICON);
			mHeaderContainer = Utils.CastedViewWithTag<LinearLayout>(this,SEARCHHEADERCONTAINER);
			mWebView = Utils.CastedViewWithTag<WebView>(this, WEBVIEW);

			//hide the view while we load the data
			mWebView.Visibility = ViewStates.Invisible;

			//set up spinner information
			List<string> stringSortOptions = CreateStringSortList();
			// Preselects the tag passed in through the app's last parameters, or index 0.
			int initialSortTag = GetPassedInSortOption();
			mSearchSpinner.Adapter = new StringAdapter(this, stringSortOptions);
        
			// Posted so the selection is applied after the adapter is set. The listener is
			// attached only after SetSelection.
			mSearchSpinner.Post(() =>
				{
					mSearchSpinner.SetSelection(initialSortTag);
                
					mSearchSpinner.ItemSelected += (sender, e) =>
					{
						// Treats the selected item id as an index into mTags, the order
						// CreateStringSortList used to build the adapter list.
						OnOptionSelected((int)mSearchSpinner.SelectedItemId);
					};
				});

			// Reset before loading, so AsyncWebSetContent waits for OnWebviewLoadCompleted.
			mWebViewLoaded = false;
			string html = GetHtmlFromWebHelper();
			SetUpWebview(mWebView, html, "rad");
		}

		protected virtual void SetupUI()
		{
        
		}

		protected override void OnWebviewLoadCompleted()
		{
			base.OnWebviewLoadCompleted();
			mWebViewLoaded = true;
			// Sends the users if they have already arrived, then shows the web view hidden in
			// PrepareControls.
			AsyncWebSetContent();
            
			//show the web view since the load is completed
			mWebView.Visibility = ViewStates.Visible;
		}
        
		public override void SetContentView(Int32 layoutResID)
		{
			CydeRio_Tools.RunOnUIThread(() =>
                {
            		base.SetContentView(layoutResID);
            		PrepareControls();
                });
		}

		/// <summary>
		/// Needs at least one tag, because mTags[0] becomes the current tag and an empty list
		/// throws. The user list starts empty.
		/// </summary>
		public void SetOptions(String[] aJavascriptFiles, String[] aCssFiles, String aPreGlobal, List<Tag> aTags)
		{
			mTags = aTags;
			mCurrentTag = mTags[0];
            
			mJavascriptFiles = aJavascriptFiles;
			mCssFiles = aCssFiles;
			mPreGlobalScript = aPreGlobal;
            
			mUsers = new List<User>();
		}
        
		protected virtual void OnOptionSelected(int aOption)
		{
			// Switching tag restarts paging at page 0 with an empty list before loading.
			mCurrentTag = mTags[aOption];
			mPageId = 0;
			mUsers = new List<User>();
			LoadUsers();
		}
        
		protected virtual String GetHtmlFromWebHelper()
		{
			return new Custom_WebHelper(mJavascriptFiles, mCssFiles, mPreGlobalScript, "", "").GetHTML();
		}
        
		/// <summary>
		/// Used to set up the passed in options
		/// </summary>
		/// <returns>The string sort list.</returns>
		protected virtual List<string> CreateStringSortList()
		{
			List<string> newSearchList = new List<string>();
            
			for (int i = 0; i < mTags.Count; i++)
			{
				newSearchList.Add(mTags[i].Name);
			}
            
			return newSearchList;
		}
        
		/// <summary>
		/// Used to see what we're passing into the activity, eg which tag we would like to view
		/// </summary>
		/// <returns>The passed in sort option.</returns>
		protected virtual int GetPassedInSortOption()
		{
			int interestIndex = 0;
			NameValueCollection aCombinedParams = Custom_App.CINSTANCE.lastParams;
			if (aCombinedParams != null && aCombinedParams["tag_id"] != null)
			{
				for (int i = 0; i < mTags.Count; i++)
				{
					// Tag ids are compared as strings with the tag_id parameter. For example,
					// tag_id "7" matching the third tag returns 2. With no match the result is 0.
					if (mTags[i].Id.ToString() == aCombinedParams["tag_id"])
					{
						interestIndex = i;
						return interestIndex;
					}
				}
			}

			return interestIndex;
		}

		//CUSTOM
		public void LoadCustom(String aOpt1, String aOpt2, NameValueCollection aParams)
		{
            // SetupUI runs on the UI thread, while mPageId is reset on the calling thread.
            CydeRio_Tools.RunOnUIThread(() =>
				    {
                        SetupUI();
				    });
			mPageId = 0;
		}
        
		protected virtual void LoadUsers()
		{
			mCanLoadMore = false;
			CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
			// Requests page mPageId of the current tag with a page size of 50. The load-more gate
			// stays closed until content is sent.
			Custom_Services.DINSTANCE.LoadUsersByPreferredTags(mCurrentTag.Id, 0, mPageId, 50, LoadUsers_OnComplete, LoadUsers_OnError);
		}
        
		protected virtual void LoadUsers_OnComplete(List<User> aList)
		{
			CydeRio_App.INSTANCE.HideLoadingPanel();
			mDataLoaded = true;
            
            // Appends this page to the list. AsyncWebSetContent then sends all of mUsers with the
            // clear flag, so the page is redrawn with every page loaded so far.
            mUsers.AddRange(aList);
            
			AsyncWebSetContent();
		}
        
		protected virtual void LoadUsers_OnError(String aError)
		{
			// Passes the error text and 3000 to the loading panel. mDataLoaded is not set, so
			// nothing is rendered.
			CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aError, 3000);
		}

		protected virtual void AsyncWebSetContent()
		{
			if (mWebViewLoaded && mDataLoaded)
			{
				ConvertContent(mUsers, true);
			}
		}
        
		protected virtual void ConvertContent(List<User> aUsers, bool aClearFeed)
		{
			if (aUsers.Count > 0)
			{
				mCanLoadMore = true;
                
				// Same JSON building as the content panel: each user's raw JSON plus a comma, then
				// the last comma removed. Count > 0 ensures there is one to remove.
				String json = "[";
				for (int i = 0; i < aUsers.Count; i++)
				{
					json += aUsers[i].RawData.ToString(Newtonsoft.Json.Formatting.None);
					json += ",";
				}
				//Removes last comma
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

		protected virtual void SendContentToJavascript(bool aCanLoadMore, String aJson, bool aClearFeed)
		{
			CydeRio_Tools.RunOnUIThread(() =>
				{
					// The page gets the current tag's raw JSON first, then the lowercased clear
					// flag, then the user array. The load-more gate is set to true whatever
					// aCanLoadMore is.
					CydeRio_Tools.EvaluateJavascript("if(window.addContent != null){ window.addContent(" + mCurrentTag.RawData.ToString(Newtonsoft.Json.Formatting.None) + "," + aClearFeed.ToString().ToLower() + "," + aJson + "); }", mWebView);
					mCanLoadMore = true;
				});
		}
     
        public void OnReturnToApp()
        {
                   
        }

        protected virtual void ResizeToWebHeight(float aHeight)
        {

        }
              
		protected override void EmbeddableMessageReceived(String aMessage, NameValueCollection aParams)
		{
			// Advances to the next page and fetches it; the result is appended to mUsers when it
			// arrives.
			if (aMessage.IndexOf("load_more") > -1)
			{
				mPageId++;
				LoadUsers();
			}

			// The user parameter is an index into mUsers; a non-numeric or out-of-range value
			// throws.
			if (aMessage.IndexOf("view_user") > -1)
			{
				User user = mUsers[int.Parse(aParams["user"])];
				CydeRio_App.INSTANCE.ViewUser(user, CydeRio_Defaults.NOTIFICATION_TYPE.NOTIFCATION_ID_USERLIST, 0);
			}

			// Every message, including those handled above, is then passed on to the base.
			base.EmbeddableMessageReceived(aMessage, aParams);
		}
	}
}
