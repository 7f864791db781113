/*
 * Extends WebChromeClient to host a page's fullscreen video, route file-input requests, forward
 * tagged console output and show JavaScript dialogs natively. OnShowCustomView wraps the video
 * view in a black full-size FrameLayout inside MainActivity.INSTANCE.hoverView and forces
 * landscape. OnHideCustomView undoes those steps and then tells the WebView the view is gone. File
 * choosing goes to the owning activity only when it is a BaseActivity, which keeps the callback.
 * Each constructor stores itself in the static INSTANCE, so the client created last is the one
 * reachable there.
 */
using Android.Webkit;
using Android.Views;
using Android.Widget;
using System;
using Android.OS;
using Android.Net;
using Android.Runtime;
using Android.Content.PM;
using Android.Views.InputMethods;
using CydeRio.Core;
using Android.App;
using Android.Content;
using CydeRio;
using System.Collections.Generic;
using System.IO;

namespace BrateLin.Activities
{
    public class VideoEnabledWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Video views stopped and cleared by DestroyVideoViews.
        /// </summary>
        protected List<VideoView> mVideoViews;
        protected MediaController mController;
        protected OnUserInput_SelectString mOnParseHtml;

        private VideoEnabledWebChromeClient mWebChromeClient;
        private View mCustomView;
        private RelativeLayout mContentView;
        private FrameLayout mCustomViewContainer;
        private WebChromeClient.ICustomViewCallback mCustomViewCallback;
        /// <summary>
        /// One LayoutParams object is shared by the container and the wrapped video view, so both
        /// fill their parent.
        /// </summary>
        FrameLayout.LayoutParams mMatchParentParams = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.MatchParent);

        public static VideoEnabledWebChromeClient INSTANCE;

        private IValueCallback mUploadMessage;
        private Activity mActivity;
        /// <summary>
        /// This overload leaves mActivity null, so OnShowFileChooser declines every request.
        /// </summary>
        public VideoEnabledWebChromeClient()
        {
            mVideoViews = new List<VideoView>();
            INSTANCE = this;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public VideoEnabledWebChromeClient(Activity aActivity)
        {
            mVideoViews = new List<VideoView>();
            INSTANCE = this;

    		mActivity = aActivity;
        }

    	public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
    	{
    		// Returning false hands the request to the WebView's default handling instead of
    		// committing to invoke filePathCallback.
    		if(mActivity==null)
    		{
    			return false;
    		}

    		if (mActivity is BaseActivity)
    		{
    			((BaseActivity)mActivity).FILECHOOSER_CALLBACK = filePathCallback;
    			// Returning true below commits to answering filePathCallback; the reference stored
    			// on the activity lets its result handling for FILECHOOSER_RESULTCODE deliver the
    			// files. Only images are offered, and fileChooserParams is not read.
    			Intent i = new Intent(Intent.ActionGetContent);
    			i.AddCategory(Intent.CategoryOpenable);
    			i.SetType("image/*");
    			mActivity.StartActivityForResult(Intent.CreateChooser(i, "File Chooser"), ((BaseActivity)mActivity).FILECHOOSER_RESULTCODE);
    			return true;
    		}
    		return false;
    	}

    	public virtual void SetParseFunction(OnUserInput_SelectString aOnParseHtml)
    	{
    		mOnParseHtml = aOnParseHtml;
    	}

    	public void DestroyVideoViews()
    	{
    		for(int i = 0; i< mVideoViews.Count; i++)
    		{
    			mVideoViews[i].StopPlayback();
    			// Clearing the path after stopping drops the loaded source as well as halting
    			// playback.
    			mVideoViews[i].SetVideoPath("");
    		}
    	}

        [Obsolete("deprecated")]
        public override void OnShowCustomView(View view, [GeneratedEnum] ScreenOrientation requestedOrientation, ICustomViewCallback callback)
        {
            base.OnShowCustomView(view, requestedOrientation, callback);
        }

        public override void OnShowCustomView(View view, ICustomViewCallback callback)
        {
            base.OnShowCustomView(view, callback);

            // The container uses MainActivity.INSTANCE as its context and is tagged VIDEOPLAYER;
            // the video view goes into it before the container is added to hoverView.
            mCustomViewContainer = new FrameLayout(MainActivity.INSTANCE)
                                            {
                                                LayoutParameters = mMatchParentParams,
                                                Tag = "VIDEOPLAYER",
                                            };
            mCustomViewContainer.SetBackgroundResource(Android.Resource.Color.Black);
            view.LayoutParameters = mMatchParentParams;
            mCustomViewContainer.AddView(view);
            mCustomView = view; 
            // Kept so OnHideCustomView can notify the WebView when fullscreen ends.
            mCustomViewCallback = callback;
            MainActivity.INSTANCE.hoverView.AddView(mCustomViewContainer);
            MainActivity.INSTANCE.hoverView.Visibility = ViewStates.Visible;

    		MainActivity.INSTANCE.RequestedOrientation = ScreenOrientation.Landscape;
        }
        public bool HasCustomView()
        {
            return mCustomView != null;
        }
        public override void OnHideCustomView()
        {
            // Returns when no view is shown, so a hide without a matching show never reaches the
            // container or the callback.
            if (mCustomView == null)
                return;

    		// Orientation is set to portrait, not back to whatever was requested before the video
    		// opened.
    		MainActivity.INSTANCE.RequestedOrientation = ScreenOrientation.Portrait;

    		mCustomView.Visibility = ViewStates.Gone;
            mCustomViewContainer.RemoveView(mCustomView);
            mCustomView = null;
            mCustomViewContainer.Visibility = ViewStates.Gone;
            MainActivity.INSTANCE.hoverView.RemoveView(mCustomViewContainer);
            MainActivity.INSTANCE.hoverView.Visibility = ViewStates.Gone;
            // The WebView is told only after the views are detached; a second hide already returns
            // at the guard because mCustomView is null.
            mCustomViewCallback.OnCustomViewHidden();
            mCustomViewCallback = null;
        }

        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            // Messages starting with CYDERIO are consumed when a parse callback is set.
            // Substring(8) skips the seven-letter prefix plus one separator, so "CYDERIO:abc"
            // yields "abc", and a message of exactly "CYDERIO" throws because index 8 is past its
            // end. Other messages return false and keep their default handling.
            if (consoleMessage.Message().StartsWith("CYDERIO") && mOnParseHtml != null)
            {
                string message = consoleMessage.Message().Substring(8);
                mOnParseHtml(message);
                return true;
            }
            return false;
        }



        public override bool OnJsConfirm(WebView view, string url, string message, JsResult result)
        {
    		// Returning true means the app owns result, so every path must confirm or cancel it:
    		// Ok confirms through CydeRio_Tools.RunOnUIThread, Cancel cancels, and CancelEvent
    		// covers the dialog being dismissed by back or an outside touch.
    		Android.App.AlertDialog.Builder dlg = new Android.App.AlertDialog.Builder(ProjectMainActivity.PINSTANCE);
    		dlg.SetMessage(message);
    		dlg.SetPositiveButton("Ok", (a, b) =>
    		{
    			CydeRio_Tools.RunOnUIThread(() => {
    				result.Confirm();
    			});
    		});
    		dlg.SetNegativeButton("Cancel", (a, b) =>
    		{
    			result.Cancel();
    		});

    		dlg.Show().CancelEvent += (sender, e) =>
    		{
    			result.Cancel();
    		};
    		return true;
    	}

    	public override bool OnJsAlert(WebView view, string url, string message, JsResult result)
    	{
    		Android.App.AlertDialog.Builder dlg = new Android.App.AlertDialog.Builder(ProjectMainActivity.PINSTANCE);
    		dlg.SetMessage(message);
    		dlg.SetPositiveButton("Ok", (a, b) =>
    		{
    			
    		});
    		dlg.Show();
    		// The result is cancelled as soon as the dialog shows, so the page's alert call
    		// returns without waiting for Ok, and the button only closes the dialog.
    		result.Cancel();
    		return true;
    	}

    }
}
