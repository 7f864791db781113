/*
 * Shows a searchable, paged list of users inside a web view, with the list itself drawn by
 * JavaScript on the page. SetContentView inflates the layout, and PrepareControls finds the web
 * view, the search box and the clear icon. SetOptions then loads the page built from the given
 * script and style files. Loading users and loading the page happen independently, and content is
 * pushed to the page only when both mWebViewLoaded and mDataLoaded are true, so whichever finishes
 * second triggers the send. Messages from the page either request the next page or open a user by
 * list index.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CydeRio.Core;
using BrateLin.Activities;
using Square.Picasso;
using System.Collections.Specialized;
using BrateLin;
using Android.Support.V4.Content;
using Android.Support.V4.App;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class ViewUserListPanelGeneric : BaseActivity, ICustomPanel
    {
        public const int WEBVIEW = 10;
        public const int SEARCHOPTIONTEXTVIEW = 70;
        public const int SEARCHHEADERCONTAINER = 50;
        public const int CLICKABLEIMAGEVIEW = 30;
        public const int GOBUTTONTAG = 20;

        /// <summary>
        /// Zero-based page counter, reset to 0 by a new search or by LoadCustom and advanced by
        /// each load_more message.
        /// </summary>
        protected int mPageId = 0;

        protected string mInitialTag;
        protected string mSearchString;

        protected List<User> mUsers;

        /// <summary>
        /// These flags gate AsyncWebSetContent: LoadUsers clears mDataLoaded and
        /// LoadUsers_OnComplete sets it again.
        /// </summary>
        protected bool mWebViewLoaded = false;
        protected bool mDataLoaded = false;
        protected bool mCanLoadMore = false;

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
            mSearchText.EditorAction += OnSearchEnter;
            mClickableImage = BrateLin.Utils.CastedViewWithTag<ImageView>(this, CLICKABLEIMAGEVIEW);

            mClickableImage.SetImageResource(Resource.Drawable.IconGreyCross);
            mClickableImage.Click += OnClearPressed;
            mClickableImage.Visibility = ViewStates.Gone;

            // The web view stays invisible until OnWebviewLoadCompleted sets its alpha back to 1.
            mWebView.Alpha = 0f;
        }

        private void OnSearchEnter(object sender, TextView.EditorActionEventArgs e)
        {
            // A search runs on any key-down event, or when the name of the editor action id is
            // Search, Next or Done.
            if ((e.Event != null && e.Event.Action == Android.Views.KeyEventActions.Down) || e.ActionId.ToString() == "Search" || e.ActionId.ToString() == "Next" || e.ActionId.ToString() == "Done")
            {
                OnSearchForUsers(mSearchText.Text);
            }
        }

        private void OnClearPressed(object sender, EventArgs e)
        {
            // A null search string reloads the list without a filter.
            OnSearchForUsers(null);
            mClickableImage.Visibility = ViewStates.Gone;
            mSearchText.Text = "";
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
                PrepareControls();
            });

        }

        public void SetOptions(string[] aJavascriptFiles, string[] aCssFiles, string aPreGlobal)
        {
            mJavascriptFiles = aJavascriptFiles;
            mCssFiles = aCssFiles;
            mPreGlobalScript = aPreGlobal;
            // The user list is created here, so SetOptions must run before LoadUsers_OnComplete,
            // which appends to it.
            mUsers = new List<User>();
            SetUpWebview(mWebView, GetHtmlFromWebHelper(), "ListUsers");
        }

        protected virtual void OnSearchForUsers(string aSearchString)
        {
            mClickableImage.Visibility = ViewStates.Visible;
            mPageId = 0;
            mUsers = new List<User>();

            // While a load is in progress, mDataLoaded is false, so a search entered then only
            // resets the page and list and does not start a new load.
            if (mDataLoaded)
            {
                Console.WriteLine("searching for " + aSearchString);
                mDataLoaded = false;
                LoadUsers(aSearchString);
            }
        }

        protected virtual void OnTextValueChanged(object sender, EventArgs e)
        {

        }

        protected virtual string GetHtmlFromWebHelper()
        {
            return new Custom_WebHelper(mJavascriptFiles, mCssFiles, mPreGlobalScript, "", "").GetHTML();
        }

        public void LoadCustom(string aOpt1, string aOpt2, NameValueCollection aParams)
        {
            mPageId = 0;
            LoadUsers();
        }

        protected virtual void LoadUsers()
        {
            LoadUsers(null);
        }

        protected virtual void LoadUsers(string aSearch)
        {
            mCanLoadMore = false;
            mDataLoaded = false;
            mSearchString = aSearch;

            // Shows the loading panel, which stays up until LoadUsers_OnComplete hides it.
            CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
        }

        protected virtual void LoadUsers_OnComplete(List<User> aList)
        {
            CydeRio_App.INSTANCE.HideLoadingPanel();

            mDataLoaded = true;
            // Results are appended, so after load_more the list holds every page loaded since the
            // last reset.
            mUsers.AddRange(aList);

            AsyncWebSetContent();
        }

        protected virtual void LoadUsers_OnError(string aError)
        {

        }

        protected virtual void AsyncWebSetContent()
        {
            if (mWebViewLoaded && mDataLoaded)
            {
                // The whole accumulated list is sent with the clear flag set, so the page redraws
                // every user each time rather than adding only the new page.
                ConvertContent(mUsers, true, false);
            }
        }

        protected virtual void ConvertContent(List<User> aUsers, bool aClearFeed, bool aLoading)
        {
            if (aUsers.Count > 0)
            {
                mCanLoadMore = true;
            }

            // Each user's raw JSON is joined with commas into an array: two users give [u0,u1] and
            // none gives [], and the trailing comma is trimmed only when at least one user was
            // added.
            string json = "[";
            for (int i = 0; i < aUsers.Count; i++)
            {
                json += aUsers[i].RawData.ToString(Newtonsoft.Json.Formatting.None);
                json += ",";
            }

            if (aUsers.Count > 0)
            {
                json = json.Remove(json.Length - 1);
            }

            json += "]";

            Console.WriteLine("sending to js" + aClearFeed.ToString());
            CydeRio_Tools.RunOnUIThread(() =>
            {
                SendContentToJavascript(true, json, aClearFeed, aLoading);
            });
        }

        protected virtual void SendContentToJavascript(bool aCanLoadMore, string aJson, bool aClearFeed, bool aLoading)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                // The call is guarded so that nothing runs if the page has not defined
                // window.addUsers, and the booleans are lowercased so they are valid JavaScript
                // literals.
                CydeRio_Tools.EvaluateJavascript("if(window.addUsers != null){ window.addUsers(" + aClearFeed.ToString().ToLower() +
                    "," + aJson + "," + aLoading.ToString().ToLower() + "); }", mWebView);

             
                mCanLoadMore = true;
            });
        }

        public void OnReturnToApp()
        {

        }

        protected virtual void ResizeToWebHeight(float aHeight)
        {
        }

        protected virtual void Viewuser(User aUser)
        {
            CydeRio_App.INSTANCE.ViewUser(aUser, CydeRio_Defaults.NOTIFICATION_TYPE.NOTIFCATION_ID_USERLIST, 0);
        }

        protected override void EmbeddableMessageReceived(string aMessage, NameValueCollection aParams)
        {
            // Both checks are independent substring matches, so a single message containing both
            // words would trigger both actions.
            if (aMessage.IndexOf("load_more") > -1)
            {
                mPageId += 1;
                LoadUsers(mSearchString);
            }

            if (aMessage.IndexOf("view_user") > -1)
            {
                // The user parameter is a position in mUsers, which follows the same order in
                // which the users were sent to the page.
                User theUser = mUsers[int.Parse(aParams["user"])];
                Viewuser(theUser);
            }

            base.EmbeddableMessageReceived(aMessage, aParams);
        }

        protected void OnGoButtonClicked(object sender, EventArgs args)
        {

        }



    }
}
