/*
 * An activity that hosts a WebView popup: it opens a given URL, copies each finished page's title
 * into a header label, and reports page events through callbacks supplied by the caller.
 * SetContentView must run first, since it looks up the header, web view and close button by tag
 * and wires the close click. SetUrl then stores the URL and callbacks, logs a tracking event and,
 * on the UI thread, configures the WebView and loads the page. Closing, by the button or by a back
 * press, is reported only through the onClose event.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BrateLin;
using CydeRio.Core;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Util;
using Android.Net;
using Android.Webkit;
using BrateLin.Activities;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class IFramePanel : Activity, IIframePanel, IBackablePopup
    {
        // MARK: Constants
        public const int CLOSEBUTTON 	= 10;
        public const int PAGETITLELABEL = 20;
        public const int SPINNER 		= 30;
        public const int WEBVIEW 		= 40;

        // MARK: Fields
        protected string mUrl;
        /// <summary>
        /// Given to the chrome client as its parse function in SetupUI.
        /// </summary>
        protected OnUserInput_SelectString mOnChange;
        /// <summary>
        /// Handed to NotifyingWebView, which calls it with the URL of each finished page.
        /// </summary>
        protected OnUserInput_SelectString mOnChangeUrl;

        protected TextView mTextViewHeader;
		protected WebView mWebView;

        protected VideoEnabledWebChromeClient mChromeClient;

        protected ImageView mCloseButton;

        // MARK: Events
        public event OnUserInput_Empty onClose;

        // MARK: Public Methods
        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);
                mTextViewHeader = Utils.CastedViewWithTag<TextView>(this, PAGETITLELABEL);
                mWebView = Utils.CastedViewWithTag<WebView>(this, WEBVIEW);
                
                // The close handler is attached here, so closing works as soon as the layout is
                // set, even before SetUrl.
                mCloseButton = Utils.CastedViewWithTag<ImageView>(this, CLOSEBUTTON);
                mCloseButton.Click += OnClosePressed;
            });
        }

        /// <summary>
        /// Returns true only when onClose has a subscriber, telling the caller the back press was
        /// handled; false leaves normal back handling in place.
        /// </summary>
        public bool OnBackPressedInPopup()
        {
            if (onClose != null)
            {
                onClose();
                return true;
            }

            return false;
        }

        //MARK:// Protected and Virtual Methods
        protected virtual void PrepareControls()
        {
            // JavaScript must stay enabled because NotifyingWebView injects a javascript: URL
            // after every page load.
            var webSettings = mWebView.Settings;
            webSettings.SetPluginState(WebSettings.PluginState.On);
            webSettings.JavaScriptEnabled = true;
            webSettings.UseWideViewPort = false;
            webSettings.LoadWithOverviewMode = true;
            webSettings.AllowFileAccess = true;
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            webSettings.DomStorageEnabled = true;
            webSettings.SetSupportZoom(false);

            // The client copies mOnChangeUrl at creation time, so SetUrl assigns the callbacks
            // before SetupUI calls this method.
            NotifyingWebView client = new NotifyingWebView(mTextViewHeader);
            client.onChangeUrl = mOnChangeUrl;
            mWebView.SetWebViewClient(client);
        }

        //MARK: // Private Methods
        private void OnClosePressed(object sender, EventArgs e)
        {
            if(onClose != null)
            {
                onClose();
            }
        }

        protected virtual void SetupUI()
        {
            // The WebViewClient and chrome client are both installed before LoadUrl, so the first
            // page's load is already reported.
            PrepareControls();

			mChromeClient = new VideoEnabledWebChromeClient();
            mChromeClient.SetParseFunction(mOnChange);
           
            mWebView.SetWebChromeClient(mChromeClient);

			RunOnUiThread(() => 
			{
				mWebView.LoadUrl(mUrl);
			});
        }

        public virtual void SetUrl(string aUrl, OnUserInput_SelectString aOnChangePage, OnUserInput_SelectString aOnLoadUrl)
        {
            // All three fields are assigned before the UI-thread action is queued, so SetupUI sees
            // the new values.
            mUrl = aUrl;
            mOnChange = aOnChangePage;
            mOnChangeUrl = aOnLoadUrl;

            CydeRio_Tracker.TrackEvent("IFrame", "Open", mUrl);

            CydeRio_Tools.RunOnUIThread(() =>
            {
                SetupUI();
            });
        }

        #region WebClient
        private class NotifyingWebView : WebViewClient
		{
            protected TextView mTextView;
            protected OnUserInput_SelectString mCallback;
            public OnUserInput_SelectString onChangeUrl;

            public NotifyingWebView(TextView aTextView)
			{
                mTextView = aTextView;
			}

            public override void OnPageFinished(WebView view, string url)
            {
                // Injects script that writes the html element's inner markup to the console,
                // prefixed with CYDERIO.
                view.LoadUrl("javascript:console.log('CYDERIO'+document.getElementsByTagName('html')[0].innerHTML);");
				// The header follows every finished page, so navigating inside the WebView updates
				// the title each time.
				mTextView.Text = view.Title;
                if(onChangeUrl != null)
                {
                    onChangeUrl(url);
                }
				base.OnPageFinished(view, url);
			}
		}
        #endregion
    }
}
