/*
 * Renders content in a WebView using script and stylesheet lists supplied by the caller, on top of
 * the comment panel behaviour from ContentPanelHtmlComments. SetOptions stores the lists and
 * passes its other arguments on to the base overload. SetupUI then builds page HTML whose startup
 * script creates a Content object from the content's raw data.
 */
using Android.Views;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using Android.App;
using System.Drawing;
using Android.Content.PM;
using Android.Hardware;
using Android.Runtime;
using Android.Webkit;
using Android.Views.InputMethods;
using Android.Support.V4.App;
using System.Timers;
using Android.Util;
using BrateLin;
using Newtonsoft.Json.Linq;
using Android.Media;
using Java.Lang;
using CydeRio;
using BrateLin.Adapters;

namespace CydeRio.Core
{
    [Activity(Label = "myZALVALIN")]
    public partial class ConversationWebviewPanel : UI.CoreV5.ContentPanelHtmlComments
    {

        protected string[] mJs;
        protected string[] mCss;

        protected UI.CoreV5.ThreadableListPanel mThreadManager;


        protected override void OnDestroy()
        {
            base.OnDestroy();
        }



        protected override void PrepareControls()
        {
            base.PrepareControls();

            // WEBVIEW is the tag constant used to find the web view in the inflated layout.
            mContentPanelWebview = Utils.CastedViewWithTag<WebView>(this, WEBVIEW);


        }


        public virtual void SetOptions(string[] aJs, string[] aCss, int aLink, int aParentThreadId, int aFilter, bool aShowComments)
        {

            mJs = aJs;
            mCss = aCss;

            // The lists are stored before the base overload runs, so they are in place whenever
            // SetupUI builds the HTML.
            SetOptions(aLink, aParentThreadId, aFilter, aShowComments);

        }


        protected override void OnWebviewLoadCompleted()
        {
            base.OnWebviewLoadCompleted();

        }

        protected override void SetupUI()
        {
            base.SetupUI();


            // RawData is placed straight into the script as the argument to initialize, so it has
            // to be a valid JavaScript expression such as a JSON object.
            string InitScript = "var mContent = new Content(); mContent.initialize(" + mContent.RawData + "); ";

            Custom_WebHelper helper = new Custom_WebHelper(mJs, mCss, InitScript, "", "");
            helper.bodyClasses = "";
            string Html = helper.GetHTML();

            mContentPanelWebview = Utils.CastedViewWithTag<WebView>(this, WEBVIEW);
            SetUpWebview(mContentPanelWebview, Html, "rad");
            // A transparent background lets the layout behind show through the page.
            mContentPanelWebview.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }
    }
}
