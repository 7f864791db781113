/*
 * Lists user lists in a web view, with a search header above it. SetContentView inflates the
 * layout and wires the controls, SetOptions builds the page HTML and loads it, and LoadCustom
 * starts the first load. LoadUserLists here only clears the flags, records the search and shows
 * the loading panel. LoadUserLists_OnComplete appends a batch of lists. mWebViewLoaded and
 * mDataLoaded gate AsyncWebSetContent, which sends the whole accumulated list to
 * window.addUserLists and replaces what the page shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V4.App;
using Android.Graphics;

using Android.Graphics.Drawables;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using CydeRio.Core;
using BrateLin;

using BrateLin.Activities;

using Android.Views.Animations;

using Android.Content.Res;

using Android.Provider;



namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "galnoNix")]
	public class ViewUserListsListPanelGeneric : BaseActivity, ICustomPanel
	{
		/// <summary>
		/// View tags passed to BrateLin.Utils.CastedViewWithTag in PrepareControls; GOBUTTONTAG is
		/// not looked up there.
		/// </summary>
		public const int WEBVIEW = 10;
		public const int SEARCHOPTIONTEXTVIEW = 70;
		public const int SEARCHHEADERCONTAINER = 50;
		public const int CLICKABLEIMAGEVIEW = 30;
		public const int GOBUTTONTAG = 20;

	
		/// <summary>
		/// Reset to 0 by a new search or LoadCustom, and incremented by load_more messages.
		/// </summary>
		protected int mPageId;
		protected string mInitialTag;
		protected string mSearchString;
		/// <summary>
		/// All batches loaded so far; a view_list message indexes into it by position.
		/// </summary>
		protected List<UserList> mUserLists;
		

		protected bool mWebViewLoaded;
		protected bool mDataLoaded;
		protected bool mCanLoadMore;

		protected string[] mJavascriptFiles;
		protected string[] mCssFiles;
		protected string mPreGlobalScript;

		protected WebView mWebView;
		protected EditText mSearchText;
		protected ImageView mClickableImage;
		protected LinearLayout mHeaderContainer;

		protected virtual void PrepareControls()
		{
			mWebView = BrateLin.Utils.CastedViewWithTag<WebView>(this, WEBVIEW);
			mSearchText = BrateLin.Utils.CastedViewWithTag<EditText>(this, SEARCHOPTIONTEXTVIEW);
			mHeaderContainer = BrateLin.Utils.CastedViewWithTag<LinearLayout>(this, SEARCHHEADERCONTAINER);
			// Searches with the current text when the keyboard action key is pressed.
			mSearchText.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
			{
				OnSearchForUsers(mSearchText.Text);
			};

			mClickableImage = BrateLin.Utils.CastedViewWithTag<ImageView>(this, CLICKABLEIMAGEVIEW);
			mClickableImage.SetImageResource(Resource.Drawable.hovers_nav_back);
			// The back image clears the search: it reloads with no search string, hides itself and
			// empties the text box.
			mClickableImage.Click += (sender, e) =>
			{
				OnSearchForUsers(null);
				mClickableImage.Visibility = ViewStates.Gone;
				mSearchText.Text = "";
			};
			mClickableImage.Visibility = ViewStates.Gone;
			// The web view stays invisible until OnWebviewLoadCompleted sets its alpha to 1.
			mWebView.Alpha = 0f;
		}

		protected override void OnWebviewLoadCompleted()
		{
			base.OnWebviewLoadCompleted();
			mWebViewLoaded = true;

			AsyncWebSetContent();
			mWebView.Alpha = 1f;
		}

		public override void SetContentView(int layoutResID)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				base.SetContentView(layoutResID);
				// Runs in the same UI-thread callback after inflation, because the tag lookups
				// need the inflated views.
				PrepareControls();
			});
		}


		#region ICustomPanel

		public void SetOptions(string[] aJavascriptFiles, string[] aCssFiles, string aPreGlobal)
		{
			mJavascriptFiles = aJavascriptFiles;
			mCssFiles = aCssFiles;
			mPreGlobalScript = aPreGlobal;
			// mUserLists is first created here, so SetOptions must run after SetContentView, which
			// provides mWebView, and before any batch is appended.
			mUserLists = new List<UserList>();
			SetUpWebview(mWebView, GetHtmlFromWebHelper(), "ListUsers");

		}

		protected virtual void OnSearchForUsers(string aSearchString)
		{
			// Shows the back image so the user can clear the search.
			mClickableImage.Visibility = ViewStates.Visible;
			mPageId = 0;
			mUserLists = new List<UserList>();
			LoadUserLists(aSearchString);
		}

		protected virtual void OnTextValueChanged(object sender, EventArgs e)
		{
		}

		protected virtual string GetHtmlFromWebHelper()
		{
			Custom_WebHelper helper = new Custom_WebHelper(mJavascriptFiles, mCssFiles, mPreGlobalScript, "", "");
			return helper.GetHTML();
		}



		public void LoadCustom(string aOpt1, string aOpt2, NameValueCollection aParams)
		{
			mPageId = 0;
			mCanLoadMore = true;
			LoadLists();
		}

		protected virtual void LoadLists()
		{
			LoadUserLists(null);
		}



		protected virtual void LoadUserLists(string aSearch)
		{
			// Load-more is disabled while a load is in progress, and a non-empty batch enables it
			// again.
			mCanLoadMore = false;
			mDataLoaded = false;
			mSearchString = aSearch;
			CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
		}

		protected virtual void LoadUserLists_OnComplete(List<UserList> aList)
		{
			CydeRio_App.INSTANCE.HideLoadingPanel();
			mDataLoaded = true;
			// An empty batch leaves the list unchanged and load-more off, but the list is still
			// sent again.
			if (aList.Count > 0)
			{
				mCanLoadMore = true;
				mUserLists.AddRange(aList);
			}
			AsyncWebSetContent();
		}

		protected virtual void LoadUserLists_OnError(string aError)
		{

		}


		protected virtual void AsyncWebSetContent()
		{
			if (mWebViewLoaded && mDataLoaded)
			{
				// Always sends the full list with clear set to true, so after a first page of 20
				// and a load_more adding 20, the page receives all 40.
				ConvertContent(mUserLists, true);
			}
		}

		protected virtual void ConvertContent(List<UserList> aUserLists, bool aClearFeed)
		{
			//at this point we have enough data loaded to set the content
			string json;
			// An empty list sends "[]" with aCanLoadMore false.
			if (aUserLists.Count > 0)
			{
				json = "[";
				for (int i = 0; i < aUserLists.Count; i++)
				{
					json += aUserLists[i].RawData.ToString(Formatting.None);
					json += ",";
				}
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

		protected virtual void SendContentToJavascript( bool aCanLoadMore, string aJson, bool aClearFeed)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				CydeRio_Tools.EvaluateJavascript("if(window.addUserLists != null){ window.addUserLists(" + aClearFeed.ToString().ToLower() + "," + aJson + "); }", mWebView);
			});
		}




		#endregion

		#region ICustomPanel implementation

		public void OnReturnToApp()
		{

		}
		#endregion

		#region var methods


		public virtual void HideHeader()
		{
			mHeaderContainer.Visibility = ViewStates.Gone;
		}


		protected virtual void ResizeToWebHeight(float aHeight)
		{

		}

		protected virtual void ViewList(UserList aUserList)
		{
			
		}

		#endregion

		override protected void EmbeddableMessageReceived(string aMessage, NameValueCollection aParams)
		{
			// The two checks are independent ifs, and the base handler runs afterwards for every
			// message.
			if (aMessage.IndexOf("load_more") > -1)
			{
				mPageId++;
				LoadUserLists(mSearchString);
			}
			if (aMessage.IndexOf("view_list") > -1)
			{
				// list_id is used as a position, not an id: "2" selects the third list.
				// Non-numeric text throws FormatException, and a position outside the list throws
				// ArgumentOutOfRangeException.
				UserList userList = mUserLists[Int32.Parse(aParams["list_id"])];
				ViewList(userList);
			}
			base.EmbeddableMessageReceived(aMessage, aParams);

		}

		protected void OnGoButtonClicked(object sender, EventArgs args)
		{

		}

	}
}
