using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Webkit;
using Android.Net;
using Android.Support.V4.Widget;

using BrateLin.Activities;

using CydeRio.Core;

using Newtonsoft.Json;

namespace BrateLin
{
    [Activity(Label = "", HardwareAccelerated = true)]
    public class BaseFragment : Fragment, ICleanable
    {

        /// <summary>
        /// Tag that AddRefresh searches the fragment's view for to find the SwipeRefreshLayout.
        /// </summary>
        public const int SWIPEREFRESH = 85;
        /// <summary>
        /// Written by the Share overloads that take a Content; nothing in this class reads it back.
        /// </summary>
        private int mContentId;

        /// <summary>
        /// Parallel to mClients and mWebClients. Each SetUpWebview call adds one entry to each list
        /// and removes entries by a shared index, so index i means the same view in all three.
        /// StopWebviews sets all three to null.
        /// </summary>
        protected List<WebView> mWebViews;
        protected List<VideoEnabledWebChromeClient> mClients;
        protected List<CydeRioWebClient> mWebClients;

        /// <summary>
        /// Completed in OnActivityResult after a share activity returns. Set by every Share
        /// overload and cleared by StopWebviews.
        /// </summary>
        protected UserAction mFacebookShareAction;

        /// <summary>
        /// Found by AddRefresh. Its Refresh event is wired to Refresh there and unhooked in
        /// OnDestroyView.
        /// </summary>
        protected SwipeRefreshLayout mRefreshControl;

        /// <summary>
        /// Calling this again for a view already in mWebViews first drops its old entries, so each
        /// view is listed once. It also takes the main activity's pause event off and on again,
        /// which leaves a single subscription however many times it runs.
        /// </summary>
        public virtual void SetUpWebview(WebView aWebView, string aDescription, string aName)
        {
            if (mWebViews != null)
            {
                // The index is looked up before Remove because the client lists are tied to the
                // view only by position. Removing them at that same index keeps the three lists
                // aligned.
                int webviewIndex = mWebViews.IndexOf(aWebView);
                if (webviewIndex > -1)
                {
                    mWebViews.Remove(aWebView);
                    mClients.RemoveAt(webviewIndex);
                    mWebClients.RemoveAt(webviewIndex);
                }

                // On API levels 14 through 18 (Ice Cream Sandwich to Jelly Bean MR2), a view being
                // set up again is first loaded with empty content before the new HTML.
                if (Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBeanMr2
                    || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBeanMr1
                    || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBean
                    || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.IceCreamSandwich
                    || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
                {
                    aWebView.LoadData("", "text/html; charset=utf-8", "utf-8");
                }

            }
            // The lists are created lazily on the first call. Until then they are null, which is
            // why the other methods check them for null.
            if (mWebViews == null) 
                mWebViews = new List<WebView> ();
            if (mClients == null) 
                mClients = new List<VideoEnabledWebChromeClient> ();
            if (mWebClients == null) 
                mWebClients = new List<CydeRioWebClient> ();

            // JavaScript is on, zoom is off, file and file-URL access are off, network loads are
            // allowed and caching is disabled. The plugin state is set twice, and the later
            // OnDemand value is the one that stays.
            WebSettings lSettings = aWebView.Settings;
            lSettings.SetPluginState (WebSettings.PluginState.On);
            lSettings.PluginsEnabled=true;
            lSettings.JavaScriptEnabled=true;
            lSettings.UseWideViewPort=false;
            lSettings.LoadWithOverviewMode=(true);
            lSettings.AllowFileAccess=(false);

            lSettings.AllowFileAccessFromFileURLs = false;
            lSettings.AllowUniversalAccessFromFileURLs = false;

            lSettings.JavaScriptCanOpenWindowsAutomatically = true;
            lSettings.SetSupportZoom(false);
            lSettings.BuiltInZoomControls = false;
            lSettings.DefaultZoom = WebSettings.ZoomDensity.Medium;
            lSettings.SetRenderPriority(WebSettings.RenderPriority.High);
            lSettings.SetPluginState(WebSettings.PluginState.OnDemand);
            lSettings.DefaultTextEncodingName = "utf-8";
            lSettings.BlockNetworkImage = false;
            lSettings.BlockNetworkLoads = false;
            lSettings.CacheMode=CacheModes.NoCache;
            // ResumeTimers acts on the JavaScript timers of every WebView in the process, not only
            // this one.
            aWebView.ResumeTimers();

            // This chrome client is stored in mClients below, so OnBackPressed and OnKeyDown can
            // close any custom view it is showing.
            VideoEnabledWebChromeClient lNewVideoEnabledWebChromeClient = new VideoEnabledWebChromeClient ();
            aWebView.SetWebChromeClient (lNewVideoEnabledWebChromeClient);
            aWebView.RequestFocus(FocusSearchDirection.Down);

            // On API 14–18, Jelly Bean (API 16) loads with an http base URL and the others use the
            // app's asset folder. Newer versions use the asset folder, with the charset in the
            // MIME type and an empty history URL. An asset base lets relative references in the
            // HTML resolve to bundled assets.
            if (Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBeanMr2
                || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBeanMr1
                || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBean
                || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.IceCreamSandwich
                || Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.IceCreamSandwichMr1)
            {
                if (Build.VERSION.SdkInt == Android.OS.BuildVersionCodes.JellyBean)
                {
                    aWebView.LoadDataWithBaseURL("http://www.example.com", aDescription, "text/html", "UTF-8", null);
                }
                else
                {
                    aWebView.LoadDataWithBaseURL("file:///android_asset/", aDescription, "text/html", "UTF-8", null);
                }
            }
            else
            {
                aWebView.LoadDataWithBaseURL("file:///android_asset/", aDescription, "text/html; charset=utf-8", "utf-8", "");
            }

            // The client calls OnShouldStartLoad for each link load and passes aName along for
            // tracking. It raises onLoadFinished into OnWebviewLoadCompleted; StopWebviews removes
            // that handler.
            CydeRioWebClient lClient = new CydeRioWebClient();
            lClient.ShouldStartDelegate = OnShouldStartLoad;
            lClient.ItemName = aName;
            lClient.onLoadFinished +=OnWebviewLoadCompleted;
            
            aWebView.SetWebViewClient(lClient);

            mWebViews.Add(aWebView);
            mClients.Add(lNewVideoEnabledWebChromeClient);
            mWebClients.Add(lClient);
            ProjectMainActivity.PINSTANCE.onAppPaused -= OnMainAppPaused;
            ProjectMainActivity.PINSTANCE.onAppPaused += OnMainAppPaused;
        }

        /// <summary>
        /// add_to_history defaults to true when absent. If it is present, TryParse decides, and a
        /// value it cannot parse (for example "yes") sets the out variable to false.
        /// </summary>
        protected virtual void ViewStringUrl(string aUrl, NameValueCollection aParams)
        {
            bool shouldAddToHistory = true;
            if (aParams["add_to_history"] != null)
            {
                Boolean.TryParse(aParams["add_to_history"],out shouldAddToHistory);
            }
            CydeRio_App.INSTANCE.NavigateToUrl(aUrl, shouldAddToHistory);
        }

        protected virtual void ViewIframe(string aUrl)
        {
            CydeRio_App.INSTANCE.ShowIFrame(aUrl);
        }

        public void CleanForDestruction()
        {

        }

        /// <summary>
        /// After a page finishes loading, hides a progress bar tagged 888 in the fragment's view.
        /// Does nothing if the view no longer exists or has no such bar.
        /// </summary>
        protected virtual void OnWebviewLoadCompleted()
        {
            if (this.View != null)
            {
                //Hide the progress bar if it exists
                if (this.View.FindViewWithTag(888.ToString()) != null)
                {
                    ProgressBar progressBar = Utils.CastedViewWithTag<ProgressBar>(this.View, 888);
                    if (progressBar != null)
                    {
                        progressBar.Visibility = ViewStates.Invisible;
                    }
                }

            }
           
        }

        protected virtual bool OnShouldStartLoad(WebView webview, string url, string ItemName)
        {
            if (url.IndexOf("cyderio_response://") > -1)
            {
                NameValueCollection lParamCollection = new NameValueCollection();
                lParamCollection.Add(HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?') + 1), Encoding.UTF8));
                EmbeddableMessageReceived(url, lParamCollection);
                return true;
            }

            if (!url.StartsWith("internal://"))
            {
                CydeRio_Tracker.TrackEvent("Outbound", ItemName, url);
                NavigateToExternalUrl(url);
                return true;
            }

            string internalurl = url.Substring(11);

            CydeRio_Tracker.TrackEvent("Inbound", url, url);
            NavigateToInternalUrl(internalurl);
            return true;
        }

        /// <summary>
        /// On Back, tells every chrome client that is showing a custom view to hide it. Other keys
        /// are ignored.
        /// </summary>
        public virtual void OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (mClients != null)
            {
                if (keyCode == Keycode.Back)
                {
                    for (int i = 0; i < mClients.Count; ++i)
                    {
                        if (mClients[i] != null)
                        {
                            if (mClients[i].HasCustomView())
                            {
                                mClients[i].OnHideCustomView();
                            }
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Same as the Back case of OnKeyDown, without checking a key.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (mClients != null)
            {
                for (int i = 0; i < mClients.Count; ++i)
                {
                    if (mClients[i] != null)
                    {
                        if (mClients[i].HasCustomView())
                        {
                            mClients[i].OnHideCustomView();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters. Handlers are removed first, then each page gets its shouldClearPagestate
        /// script before Destroy, and then the lists are nulled. A later SetUpWebview call
        /// recreates the lists.
        /// </summary>
        public void StopWebviews()
        {
            if (mWebClients != null)
            {
                for (int i = 0; i < mWebClients.Count; ++i)
                {
                    mWebClients[i].onLoadFinished -= OnWebviewLoadCompleted;
                }
            }

            if (mWebViews != null)
            {
                for (int i = 0; i < mWebViews.Count; ++i)
                {
                    CydeRio_Tools.EvaluateJavascript("window.shouldClearPagestate();", mWebViews[i]);
                    mWebViews[i].Destroy();
                }
            }

            mClients = null;
            mWebClients = null;
            mFacebookShareAction = null;
            mWebViews = null;


        }

        /// <summary>
        /// Unhooks the refresh and pause events before destroying the web views, so neither can
        /// reach views that are already destroyed.
        /// </summary>
        public override void OnDestroyView()
        {
            if (mRefreshControl != null)
            {
                mRefreshControl.Refresh -= Refresh;
            }
            ProjectMainActivity.PINSTANCE.onAppPaused -= OnMainAppPaused;
            StopWebviews();

            base.OnDestroyView();
        }

        /// <summary>
        /// Runs window.pauseYoutubes in each page that defines it. Pages without it are skipped by
        /// the script's own null check.
        /// </summary>
        public virtual void OnMainAppPaused()
        {
            if (mWebViews != null)
            {
                for (int i = 0; i < mWebViews.Count; ++i)
                {
                    CydeRio_Tools.EvaluateJavascript("if(window.pauseYoutubes != null){ window.pauseYoutubes(); }", mWebViews[i]);
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses. AddRefresh wires it to the pull-to-refresh gesture.
        /// </summary>
        public virtual void Refresh(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each command is a separate substring test with no else, so a message matching several
        /// commands runs all of them. Only complete_action can return early.
        /// </summary>
        protected virtual void EmbeddableMessageReceived(string aMessage, NameValueCollection aCollection)
        {

            
            if (aMessage.IndexOf("://login") > -1)
            {
                // After login, pushes the current user as compact JSON into the first web view
                // only, then calls reembed there.
                CydeRio_App.INSTANCE.RequireLogin(()=> {
                    if (mWebViews != null && mWebViews[0] != null)
                    {
                        CydeRio_Tools.EvaluateJavascript("setAppUser(" + CydeRio_App.INSTANCE.currentUser.ToJson().ToString(Formatting.None) + ")", mWebViews[0]);
                        CydeRio_Tools.EvaluateJavascript("reembed()", mWebViews[0]);
                    }
                });
            }

            if (aMessage.IndexOf("://navigate_to_iframe") > -1)
            {
                ViewIframe(aCollection["url"]);
            }

            if (aMessage.IndexOf("://load_notification_count") > -1)
            {
                CydeRio_App.INSTANCE.LoadNotificationCount();
            }
            
            if (aMessage.IndexOf("://show_help_again") > -1)
            {
                CydeRio_App.INSTANCE.ShowHelp();
            }

            if (aMessage.IndexOf("://set_title") > -1)
            {
                CydeRio_App.INSTANCE.hud.SetSection(aCollection["title"]);
            }

            if(aMessage.IndexOf("://report_content") > -1)
            {
                // Convert.ToInt32 returns 0 for a missing (null) contentId and throws
                // FormatException for non-numeric text. The same holds for the delete and edit
                // commands below.
                int cid = System.Convert.ToInt32(aCollection["contentId"]);
                onReportContentPressed(cid);
            } 
            
            if(aMessage.IndexOf("://delete_content") > -1)
            {
                int cid = Convert.ToInt32(aCollection["contentId"]);
                onDeleteContentPressed(cid);
            }

            

            if (aMessage.IndexOf("://edit_content") > -1)
            {
                int cid = Convert.ToInt32(aCollection["contentId"]);
                onEditContentPressed(cid);
            }


            if(aMessage.IndexOf("://track_event") > -1)
            {
                string aCategory = aCollection["category"];
                string aName = aCollection["name"];
                string aLabel = aCollection["label"];
                CydeRio_Tracker.TrackEvent(aCategory, aName, aLabel);
            }

            // Lets the page stop the pull-to-refresh spinner when it has finished refreshing.
            if (aMessage.IndexOf("://end_refreshing") > -1)
            {
                if (mRefreshControl != null)
                {
                    mRefreshControl.Refreshing = false;
                }
            }


            if (aMessage.IndexOf("://navigate_to_url") > -1)
            {
                ViewStringUrl(aCollection["url"],aCollection);
            }

            // Opens the url parameter with a VIEW intent started from the activity's base context.
            // NewTask is added because that context is not an activity.
            if (aMessage.IndexOf("://navigate_to_external") > -1)
            {
                var uri = Android.Net.Uri.Parse(aCollection["url"]);
                var intent = new Intent(Intent.ActionView, uri);
                intent.AddFlags(ActivityFlags.NewTask);
                Activity.BaseContext.StartActivity(intent);
            }

            // A logged-out user is asked to log in, and the same message is replayed afterwards.
            // The return means nothing completes now. When complete is "true", Convert.ToBoolean
            // selects CompleteAction. When complete is missing (null) it gives false, so
            // UnCompleteAction is called; when it is any other text it throws.
            if (aMessage.IndexOf("://complete_action") > -1)
            {
                if (!CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
                {
                    CydeRio_App.INSTANCE.RequireLogin(()=> {

                        EmbeddableMessageReceived(aMessage, aCollection);

                    });
                    return;
                }
                
                int aActionId = System.Convert.ToInt32(aCollection["action"]);
                int contentId = System.Convert.ToInt32(aCollection["content"]);
                
                if (System.Convert.ToBoolean(aCollection["complete"]))
                {
                    CydeRio_Services.INSTANCE.CompleteAction(aActionId, contentId, null, null);
                }
                else
                {
                    CydeRio_Services.INSTANCE.UnCompleteAction(aActionId, contentId, null, null);
                }

                
            }

        }


        public override void OnDetach()
        {
            base.OnDetach();
            
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// View must already exist. The layout is found by the SWIPEREFRESH tag (85), and nothing
        /// happens if it is absent.
        /// </summary>
        public virtual void AddRefresh()
        {

            mRefreshControl = Utils.CastedViewWithTag<SwipeRefreshLayout>(View, SWIPEREFRESH);
            if (mRefreshControl != null)
            {
                mRefreshControl.Refresh += Refresh;
            }
        }

        /// <summary>
        /// Opens the URL in another app through a VIEW intent. OnShouldStartLoad ignores the false
        /// return value.
        /// </summary>
        protected virtual bool NavigateToExternalUrl(string aUrl)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(aUrl));
            StartActivity(intent);
            return false;
        }


        protected virtual void NavigateToInternalUrl(string aUrl)
        {
            CydeRio_App.INSTANCE.NavigateToUrl("/" + aUrl);
        }

        /// <summary>
        /// Choosing item 0 ("Yes") reports the post. "Cancel" (item 1) matches no case and only
        /// closes the list.
        /// </summary>
        protected virtual void onReportContentPressed(int aContentId)
        {
            // 1. Instantiate an <see cref="AlertDialog.Builder"/> with its constructor
            String[] choices = new String[]{"Yes","Cancel"};
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Are you sure you want to flag this post as inappropriate?");
            
            builder.SetItems(choices,delegate(object innersender, DialogClickEventArgs innerargs)
            { 
                int aWhich = innerargs.Which;
                switch(aWhich)
                {
                    case 0:
                        ReportPost_Confirm(aContentId);
                    break;
                }
            });
            builder.Create().Show();
        }

        /// <summary>
        /// Shows a loading panel, then sends the report. ReportPost_Success replaces the panel text
        /// with a fixed message and ReportPost_Error with the server's reason, each with its own
        /// delay value before hiding.
        /// </summary>
        protected virtual void ReportPost_Confirm(int aContentId)
        {
            CydeRio_App.INSTANCE.ShowLoadingPanel("Updating");
            CydeRio_Services.INSTANCE.ReportContent(CydeRio_App.INSTANCE.currentUser.Id, aContentId, ReportPost_Success, ReportPost_Error);
        }

        protected virtual void ReportPost_Success(string aReason)
        {

            CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel("Sent To Moderator", 1500);
        }

        protected virtual void ReportPost_Error(string aReason)
        {
            CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aReason, 3000);
        }

        /// <summary>
        /// The shared text is the description, a space, then the share location, the CARD page
        /// number and the id. For id 42 it ends with "/42". Starts without a chooser, using request
        /// code 0.
        /// </summary>
        protected virtual void Share(Content c, UserAction aAction)
        {
            mContentId = c.Id;
            mFacebookShareAction = aAction;
            Intent sendIntent = new Intent(Android.Content.Intent.ActionSend);
            sendIntent.SetType("text/plain");
            sendIntent.PutExtra(Android.Content.Intent.ExtraSubject, c.Name);
            sendIntent.PutExtra(Android.Content.Intent.ExtraText, c.SocialDescription + " " + Config.APP_SHARE_LOCATION + (int)PageTypes.CARD + "/" + c.Id.ToString());
            sendIntent.AddFlags(ActivityFlags.ExcludeFromRecents);
            StartActivityForResult(sendIntent, 0);
            
        }

        /// <summary>
        /// Shares aUrl as the text under aSubject through a chooser titled aTitle.
        /// </summary>
        protected virtual void Share(Content c, string aUrl, string aSubject,string aTitle, UserAction aAction)
        {
            mContentId = c.Id;
            mFacebookShareAction = aAction;
            Intent sendIntent = new Intent(Android.Content.Intent.ActionSend);
            sendIntent.SetType("text/plain");
            sendIntent.PutExtra(Android.Content.Intent.ExtraSubject, aSubject);
            sendIntent.PutExtra(Android.Content.Intent.ExtraText, aUrl);
            sendIntent.AddFlags(ActivityFlags.ExcludeFromRecents);
            StartActivityForResult(Intent.CreateChooser(sendIntent, aTitle), 0);
        }


        /// <summary>
        /// "Yes" deletes the content. "No" only closes the dialog.
        /// </summary>
        protected virtual void onDeleteContentPressed(int aContentId)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle("Delete This Content?");
            builder.SetPositiveButton("Yes", (a, b) =>
            {
                DeleteContent(aContentId);
            });
            builder.SetNegativeButton("No", (a, b) =>
            {
                
            });
            builder.Show();
        }

        protected virtual void onEditContentPressed(int aContentId)
        {
        }

        /// <summary>
        /// Sends the delete for the current user and routes the result to DeletePost_Success or
        /// DeletePost_Error.
        /// </summary>
        protected virtual void DeleteContent(int aContentId)
        {
            CydeRio_Services.INSTANCE.DeleteContent(CydeRio_App.INSTANCE.currentUser.Id, aContentId, (aStatus) =>
            {
                DeletePost_Success(aStatus);
            }, (aError) =>
            {
                DeletePost_Error(aError);
            });
        }

        /// <summary>
        /// Shows the returned status, then navigates to the app's configured opening URL.
        /// </summary>
        protected virtual void DeletePost_Success(string aStatus)
        {

            CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aStatus, 1500);
            CydeRio_App.INSTANCE.NavigateToUrl(Config.APP_OPENURL);
        }

        protected virtual void DeletePost_Error(string aError)
        {
            CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aError, 3000);
        }




        /// <summary>
        /// Subject and text extras are added only when non-null, so either may be missing from the
        /// intent.
        /// </summary>
        protected virtual void Share(string aTextToShare, string aName, UserAction aAction)
        {
            mFacebookShareAction = aAction;

            Intent sendIntent = new Intent(Android.Content.Intent.ActionSend);
            sendIntent.SetType("text/plain");
            if (aName != null)
            {
                sendIntent.PutExtra(Android.Content.Intent.ExtraSubject, aName);
            }
            if (aTextToShare != null)
            {
                sendIntent.PutExtra(Android.Content.Intent.ExtraText, aTextToShare);
            }

            sendIntent.AddFlags(ActivityFlags.ExcludeFromRecents);
            StartActivityForResult(sendIntent, 0);
        }


        /// <summary>
        /// Runs for any request or result code, so a share that was cancelled still completes the
        /// stored action with its own ContentId.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (mFacebookShareAction != null)
            {
               mFacebookShareAction.Complete(mFacebookShareAction.ContentId);
            }
        }



    }
}
