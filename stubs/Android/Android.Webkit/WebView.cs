// Stand-in for Android.Webkit.WebView (Mono.Android): keeps the page it was given (HTML or URL)
// and every script evaluated in it; it runs no JavaScript (it is a renderer). A page load is
// reported to its WebViewClient (OnPageStarted, OnPageFinished) on the main looper; a URL the
// person opens in it (OpenUrl) goes to the client's ShouldOverrideUrlLoading first.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object value); }

    public class WebView : ViewGroup
    {
        readonly List<string> mScripts = new List<string>();

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected WebView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The page's URL (the base URL of loaded HTML; null before any load).</summary>
        public string Url { get; private set; }
        /// <summary>The HTML given by LoadData/LoadDataWithBaseURL (null for a page loaded by URL).</summary>
        public string Html { get; private set; }
        /// <summary>The page's &lt;title&gt; (or its URL).</summary>
        public string Title
        {
            get
            {
                if (Html != null) { var m = Regex.Match(Html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline); if (m.Success) return System.Net.WebUtility.HtmlDecode(m.Groups[1].Value.Trim()); }
                return Url;
            }
        }
        /// <summary>Every script evaluated in the page (EvaluateJavascript or a javascript: URL), oldest first; cleared by a new page.</summary>
        public IList<string> Scripts { get { lock (mScripts) return mScripts.ToArray(); } }

        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }
        public bool IsDestroyed { get; private set; }
        public bool IsPaused { get; private set; }
        public int ContentHeight { get; set; }
        public float Scale { get; private set; } = 1f;

        public void SetWebViewClient(WebViewClient client) { WebViewClient = client; }
        public void SetWebChromeClient(WebChromeClient client) { WebChromeClient = client; }

        public virtual void LoadUrl(string url)
        {
            if (url != null && url.StartsWith("javascript:")) { AddScript(url.Substring("javascript:".Length)); return; }
            Show(url, null);
        }

        /// <summary>
        /// The extra headers are dropped here, whereas Android sends them with the request.
        /// </summary>
        public virtual void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders) { LoadUrl(url); }

        /// <summary>
        /// The MIME type and encoding are ignored and the data is kept exactly as given, so base64
        /// data stays encoded, while Android decodes data whose encoding is "base64".
        /// </summary>
        public virtual void LoadData(string data, string mimeType, string encoding) { Show("about:blank", data ?? ""); }

        public virtual void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Show(baseUrl ?? "about:blank", data ?? "");
        }

        public virtual void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            AddScript(script);
            // The callback always receives the string "null", because this stub never runs the
            // script, while Android passes the script's result as JSON.
            if (resultCallback != null) Post(() => resultCallback.OnReceiveValue(new Java.Lang.BoxedValue("null")));
        }

        void AddScript(string script) { lock (mScripts) mScripts.Add(script); }

        void Show(string url, string html)
        {
            Url = url; Html = html;
            lock (mScripts) mScripts.Clear();
            var client = WebViewClient;
            Post(() =>
            {
                if (IsDestroyed) return;
                (WebViewClient ?? client)?.OnPageStarted(this, url, null);
                (WebViewClient ?? client)?.OnPageFinished(this, url);
            });
        }

        /// <summary>The person opens a URL in this web view (taps a link): the client may take it, else it loads.</summary>
        public bool OpenUrl(string url)
        {
            if (WebViewClient != null && WebViewClient.ShouldOverrideUrlLoading(this, url)) return true;
            LoadUrl(url);
            return false;
        }

        public virtual void Destroy() { IsDestroyed = true; }
        public virtual void OnPause() { IsPaused = true; }
        public virtual void OnResume() { IsPaused = false; }
        /// <summary>
        /// PauseTimers and ResumeTimers do nothing here, while on Android they pause and resume
        /// JavaScript timers for every web view in the process.
        /// </summary>
        public void PauseTimers() { }
        public void ResumeTimers() { }
        /// <summary>
        /// Zooming has no limit here and always reports success, whereas Android returns false when
        /// the zoom does not change.
        /// </summary>
        public bool ZoomIn() { Scale *= 1.25f; return true; }
        public bool ZoomOut() { Scale /= 1.25f; return true; }

        public class WebViewTransport : Java.Lang.Object
        {
            public WebView WebView { get; set; }
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState { On = 0, OnDemand = 1, Off = 2 }
        public enum RenderPriority { Normal = 0, High = 1, Low = 2 }
        public enum ZoomDensity { Far = 150, Medium = 100, Close = 75 }

        public bool JavaScriptEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowFileAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool PluginsEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public ZoomDensity DefaultZoom { get; set; } = ZoomDensity.Medium;
        public string DefaultTextEncodingName { get; set; } = "UTF-8";
        public bool BlockNetworkImage { get; set; }
        public bool BlockNetworkLoads { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;

        public PluginState PluginStateValue { get; private set; }
        public void SetPluginState(PluginState state) { PluginStateValue = state; }
        public void SetRenderPriority(RenderPriority priority) { }
        public bool SupportZoom { get; private set; } = true;
        public void SetSupportZoom(bool support) { SupportZoom = support; }
        public bool SupportMultipleWindows { get; private set; }
        public void SetSupportMultipleWindows(bool support) { SupportMultipleWindows = support; }
    }

    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }

    public interface IWebResourceRequest
    {
        string Method { get; }
        bool IsForMainFrame { get; }
        bool HasGesture { get; }
        IDictionary<string, string> RequestHeaders { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, System.IO.Stream data) { MimeType = mimeType; Encoding = encoding; Data = data; }
        public string MimeType { get; set; }
        public string Encoding { get; set; }
        public System.IO.Stream Data { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) { return false; }
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request) { return null; }
        public virtual WebResourceResponse ShouldInterceptRequest(WebView view, string url) { return null; }
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }


    public class JsResult : Java.Lang.Object
    {
        public bool? Confirmed { get; private set; }
        public void Confirm() { Confirmed = true; }
        public void Cancel() { Confirmed = false; }
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string mMessage;
        /// <summary>
        /// Only the message is kept and the source id and line number are dropped, while Android's
        /// ConsoleMessage also exposes both.
        /// </summary>
        public ConsoleMessage(string message, string sourceId, int lineNumber) { mMessage = message; }
        public string Message() { return mMessage; }
    }

    public static class GeolocationPermissions
    {
        public interface ICallback { void Invoke(string origin, bool allow, bool retain); }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public interface ICustomViewCallback { void OnCustomViewHidden(); }

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract string[] GetAcceptTypes();
        }

        public virtual void OnShowCustomView(View view, ICustomViewCallback callback) { }
        public virtual void OnShowCustomView(View view, Android.Content.PM.ScreenOrientation requestedOrientation, ICustomViewCallback callback) { }
        public virtual void OnHideCustomView() { }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) { return false; }
        public virtual bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg) { return false; }
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) { return false; }
        public virtual bool OnJsConfirm(WebView view, string url, string message, JsResult result) { return false; }
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) { return false; }
    }
}
