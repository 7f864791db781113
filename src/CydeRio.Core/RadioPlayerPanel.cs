using System;
using System.Collections.Generic;
using Android.Media;
using Android.Webkit;
using Android.Widget;
using Android.App;
using System.Text;
using Android.Net;
using Android.Database;
using System.Collections.Specialized;
using System.Web;
using BrateLin;

namespace CydeRio.Core
{
    [Activity(Label = "myZALVALIN")]
    public class RadioPlayerPanel : Android.App.Activity, IBackablePopup
    {
        protected const int WEBVIEW = 10;
        protected const int HIDEBUTTON = 20;
        /// <summary>
        /// Last artwork value passed on, so onAlbumChange fires only when the image actually
        /// changes.
        /// </summary>
        protected string mLastAlbumImage = "";

        protected bool hasShown = false;
        protected bool forcePlay = false;

        /// <summary>
        /// Only "Paused" or "Streaming" are stored, so other states in between do not cause
        /// duplicate tracking events.
        /// </summary>
        protected string lastStatus = "";
        /// <summary>
        /// Counts ticks spent playing; see ProcessTimer for the reset at 25.
        /// </summary>
        protected int mElapsedTime = 0;

        protected System.Timers.Timer mRefreshTimer;

        public OnUserInput_Empty onHide;
        /// <summary>
        /// Receives a full artwork URL whenever the album image changes.
        /// </summary>
        public OnUserInput_SelectString onAlbumChange;

        #region Embed
        /// <summary>
        /// Matches the type=state value that RequestNewValues sends back from the page.
        /// </summary>
        public const string PLAYER_STATERECEIVED = "state";
        #endregion

        /// <summary>
        /// NavigatingToUrl hides the panel only while this is true.
        /// </summary>
        public bool Showing;

        protected WebView webView;
        protected LinearLayout mLinearLayoutClose;
        /// <summary>
        /// Latest values reported by the page, keyed by Lang.PLAYER_STATE and Lang.ALBUM_ARTWORK;
        /// read through GetPlayerValue.
        /// </summary>
        protected Dictionary<string, string> playerValues;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            playerValues = new Dictionary<string, string>();
            SetContentView(Resource.Layout.RadioPlayerPanel);

            webView = FindViewById<WebView>(Resource.Id.radioPlayerWebView);

            WebSettings webSettings = webView.Settings;
            webSettings.PluginsEnabled = true;
            webSettings.JavaScriptEnabled = true;
            webSettings.SetRenderPriority(WebSettings.RenderPriority.High);
            webSettings.SetPluginState(WebSettings.PluginState.On);
            webSettings.JavaScriptCanOpenWindowsAutomatically = true;
            webSettings.LoadWithOverviewMode = true;
            webSettings.UseWideViewPort = false;
            webSettings.SetSupportMultipleWindows(true);
            // MediaPlaybackRequiresUserGesture is set only when the SDK level is above 17.
            if ((int)Android.OS.Build.VERSION.SdkInt > 17)
            {
                webSettings.MediaPlaybackRequiresUserGesture = true;
            }
            webSettings.AllowUniversalAccessFromFileURLs = false;

            RadioWebClient wWebClient = new RadioWebClient();
            // The client needs this back-reference to pass intercepted messages and navigated URLs
            // to the activity.
            wWebClient.TheActivity = this;
            webView.SetWebViewClient(wWebClient);
            webView.SetWebChromeClient(new RadioWebChromeClient());
            webView.LoadUrl(StationUrl());

            mLinearLayoutClose = FindViewById<LinearLayout>(Resource.Id.radioPlayerHideButton);
            mLinearLayoutClose.Click += OnHideClicked;

            StartTimer();
            // Paired with the removal in OnDestroy; while subscribed, app navigation hides the
            // player.
            CydeRio_App.INSTANCE.onNavigateToUrl += NavigatingToUrl;
        }

        #region Embed
        public void EmbeddableMessageReceived(String aUrl, NameValueCollection values)
        {
            System.Console.WriteLine("embed rcvd type " + values["type"]);
            switch (values["type"])
            {
                case PLAYER_STATERECEIVED:
                    {
                        System.Console.WriteLine("PLAYER STATE:" + values["player_state"] + " image " + values["player_image"]);
                        if (values["player_state"] != null)
                        {
                            playerValues[Lang.PLAYER_STATE] = values["player_state"];
                        }
                        // An empty image value leaves the previous artwork in place, whereas any
                        // non-null state overwrites the stored state.
                        if (values["player_image"] != null && values["player_image"].Length > 0)
                        {
                            playerValues[Lang.ALBUM_ARTWORK] = values["player_image"];
                        }
                        break;
                    }
            }
        }
        #endregion

        protected virtual void NavigatingToUrl(String aUrl)
        {
            System.Console.WriteLine("=====NavigatingToUrl");
            if (Showing)
            {
                System.Console.WriteLine("=====Showing");
                OnHideClicked(null, null);
            }
        }

        public void WillShow()
        {
            hasShown = true;
        }

        public bool OnBackPressedInPopup()
        {
            OnHideClicked(null, null);
            return true;
        }

        protected void OnHideClicked(System.Object sender, System.EventArgs args)
        {
            System.Console.WriteLine("=====UpdateUserPlayerState");
            UpdateUserPlayerState();
            System.Console.WriteLine("=====ProjectMainActivity.PINSTANCE.HideRadioPlayer");
            ProjectMainActivity.PINSTANCE.HideRadioPlayer();
        }

        protected void StartTimer()
        {
            mRefreshTimer = new System.Timers.Timer(2500);
            mRefreshTimer.Elapsed += t_Elapsed;
            mRefreshTimer.Start();
        }

        /// <summary>
        /// The timer fires off the UI thread; WebView calls must run on it, hence RunOnUIThread.
        /// </summary>
        protected void t_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                ProcessTimer();
                RequestNewValues();
            });
        }

        protected void RequestNewValues()
        {
            // Lang.PLAYER_STATE and Lang.ALBUM_ARTWORK are inserted outside the quotes, so the
            // page evaluates them as JavaScript expressions and sends back their current values.
            // sendCyderioMessage is installed in OnPageFinished.
            webView.LoadUrl("javascript:window.sendCyderioMessage('player_update?&type=state&player_state='+" + Lang.PLAYER_STATE + "+'&player_image='+" + Lang.ALBUM_ARTWORK + ")");
        }

        /// <summary>
        /// No call to the base method, so nothing is saved into the bundle.
        /// </summary>
        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Setting the field to null makes any later ProcessTimer return before restarting the
            // timer.
            mRefreshTimer.Stop();
            mRefreshTimer = null;
            CydeRio_App.INSTANCE.onNavigateToUrl -= NavigatingToUrl;
        }

        public override void OnBackPressed()
        {
            // Back presses are handled by the main activity; OnBackPressedInPopup is the path that
            // hides the player.
            ProjectMainActivity.PINSTANCE.OnBackPressed();
        }

        public void ForceStationPlay(bool aPlay)
        {
            if (aPlay)
            {
                CydeRio_Tools.EvaluateJavascript("player.play();", webView);
            }
            else
            {
                CydeRio_Tools.EvaluateJavascript("player.pause();", webView);
            }
        }

        public void ForceChangeStation(string aUrl)
        {
            hasShown = true;
            forcePlay = true;
            // Loads the new station directly; the flags are set before the page starts loading.
            webView.LoadUrl(aUrl);
        }

        public class RadioWebClient : WebViewClient
        {
            public RadioPlayerPanel TheActivity;
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Matches the scheme anywhere in the URL. Such navigations are consumed (returning
                // true) and never loaded.
                if (url.IndexOf("cyderio_response://") > -1)
                {

                    NameValueCollection wCollection = new NameValueCollection();
                    wCollection.Add(System.Web.HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?') + 1), Encoding.UTF8));
                    if (TheActivity != null)
                    {
                        TheActivity.EmbeddableMessageReceived(url, wCollection);
                    }
                    return true;
                }
                else
                {
                    // Ordinary navigations are allowed to load (returning false), and a URL under
                    // the station base becomes the saved station.
                    TheActivity.ConsiderSavingUrl(url);
                    return false;
                }
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Re-injected after every page load, because a new page discards previously
                // defined window functions. The bridge works by navigating to the intercepted
                // scheme.
                view.LoadUrl("javascript:window.sendCyderioMessage = function(aMessage){" +
                    "window.location.href = 'cyderio_response://'+aMessage" +
                    "; }");
            }
        }

        protected void ProcessTimer()
        {
            if (GetPlayerValue(Lang.PLAYER_STATE) == Lang.PLAYSTATE_PLAYING)
            {
                // At one tick per 2.5 seconds, 25 playing ticks (about 62.5 s) push the count to
                // 25. For a logged-in user it then resets to 0.
                mElapsedTime++;
                if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn() && mElapsedTime > 24)
                {
                    mElapsedTime = 0;
                }
            }

            if (mRefreshTimer == null)
            {
                return;
            }
            mRefreshTimer.Start();

            String wImageString = GetPlayerValue(Lang.ALBUM_ARTWORK);
            if (wImageString != null && wImageString.Length > 0 && wImageString != mLastAlbumImage)
            {
                mLastAlbumImage = wImageString;
                if (onAlbumChange != null)
                {
                    // Absolute artwork URLs pass through unchanged. For example, "cover.jpg" is
                    // sent as Lang.ALBUM_BASEURL followed by "cover.jpg".
                    if (mLastAlbumImage.Contains("http:") || mLastAlbumImage.Contains("https:"))
                    {
                        onAlbumChange(mLastAlbumImage);
                    }
                    else
                    {
                        onAlbumChange(Lang.ALBUM_BASEURL + mLastAlbumImage);
                    }
                }

            }
        }

        protected string StationUrl()
        {
            User wUser = CydeRio_App.INSTANCE.currentUser;

            string wStationString = wUser.AppData["radio_station"] != null ? wUser.AppData["radio_station"].ToString() : "";
            string wBaseUrl = Lang.DEFAULT_STATION;
            // Only a saved value starting with Lang.DEFAULT_STATION_BASE is used. A missing, empty
            // or foreign value is replaced by the default and written back to the user.
            if (wStationString != null && wStationString.Length > 0 && wStationString.StartsWith(Lang.DEFAULT_STATION_BASE))
            {
                wBaseUrl = wStationString;
            }
            else
            {
                wUser.AppData["radio_station"] = wBaseUrl;
                CydeRio_App.INSTANCE.SaveUser();
            }
            return wBaseUrl;
        }

        protected void ConsiderSavingUrl(string aUrl)
        {
            System.Console.WriteLine("Considering save, " + aUrl);
            // Any navigation under the station base is kept as the user's station, so the next
            // OnCreate reopens it.
            if (aUrl.StartsWith(Lang.DEFAULT_STATION_BASE))
            {
                CydeRio_App.INSTANCE.currentUser.AppData["radio_station"] = aUrl;
                CydeRio_App.INSTANCE.SaveUser();
            }
        }

        public void UpdateUserPlayerState()
        {

        }

        public class RadioWebChromeClient : WebChromeClient
        {
            public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                System.Console.WriteLine("OnGeolocationPermissionsShowPrompt");
                // Geolocation is allowed only for an origin matching the station base; false means
                // the decision is not retained.
                callback.Invoke(origin, IsStationOrigin(origin), false);
                base.OnGeolocationPermissionsShowPrompt(origin, callback);
            }

            private static bool IsStationOrigin(string aOrigin)
            {
                // Compares scheme and host without regard to case, and port exactly. A trailing
                // slash on the origin is trimmed first, and null or empty origins are refused.
                if (string.IsNullOrEmpty(aOrigin))
                {
                    return false;
                }
                Android.Net.Uri wBase = Android.Net.Uri.Parse(Lang.DEFAULT_STATION_BASE);
                Android.Net.Uri wOrigin = Android.Net.Uri.Parse(aOrigin.TrimEnd('/'));
                return wBase.Scheme != null && wBase.Host != null
                    && string.Equals(wBase.Scheme, wOrigin.Scheme, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(wBase.Host, wOrigin.Host, StringComparison.OrdinalIgnoreCase)
                    && wBase.Port == wOrigin.Port;
            }

            public override bool OnCreateWindow(WebView view, bool isDialog, bool isUserGesture, Android.OS.Message resultMsg)
            {
                // The popup is given a new WebView created on the main activity, handed back
                // through the transport object, and the message is sent so the page's window
                // request completes.
                WebView wNew = new WebView(ProjectMainActivity.PINSTANCE);
                ((WebView.WebViewTransport)resultMsg.Obj).WebView = wNew;
                resultMsg.SendToTarget();
                return true;

            }
        }

        public string GetPlayerValue(string aConst)
        {
            // Reading the player state also fires a tracking event when the state changes to
            // Streaming or Paused. Example: lastStatus "Paused", new "Buffering": no event and
            // lastStatus stays "Paused", so a later "Paused" is not tracked again.
            if (playerValues.ContainsKey(aConst))
            {
                if(aConst.Equals(Lang.PLAYER_STATE))
                {
                    
                    string wNewStatus = playerValues[Lang.PLAYER_STATE] != null ? playerValues[Lang.PLAYER_STATE] : ""; 
                    if (!wNewStatus.Equals(lastStatus))
                        {
                            if (wNewStatus.Equals("Streaming"))
                            {
                                CydeRio_Tracker.TrackEvent("Radio", "ChangeStatus", "Streaming");       
                               
                            }
                            else if (wNewStatus.Equals("Paused"))
                            {
                                CydeRio_Tracker.TrackEvent("Radio", "ChangeStatus", "Paused");       
                                
                            }
                        }
                        if ((wNewStatus.Equals("Paused") ) || 
                            (wNewStatus.Equals("Streaming")) )
                        {
                            lastStatus = wNewStatus;
                        }
                }
                return playerValues[aConst];
            }
            // Unknown keys give an empty string, which ProcessTimer treats as "no artwork" and
            // "not playing".
            return "";
        }
    }
}
