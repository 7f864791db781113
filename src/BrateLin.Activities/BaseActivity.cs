using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Webkit;
using Android.Content;
using Android.Views;
using System.Threading.Tasks;
using Android.Graphics;
using RestSharp;
using System.IO;
using Android.Support.V4.Widget;
using System.Collections.Generic;
using Android.Media;
using Android.Net;
using Android.Provider;
using CydeRio.Core;
using Android.Content.PM;
using System.Collections.Specialized;
using System.Web;
using Android.Runtime;
using Android.Util;
using Android.Views.InputMethods;
using Android.Views.Animations;
using Android.Animation;
using Android.Support.V4.App;
using System.Text;
using System.Runtime;
using System.Linq;
using Android.Support.V4.View;
using Android.Text;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Media;
using Android.Database;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrateLin.Activities;

namespace BrateLin.Activities
{
	[Activity(Label = "", HardwareAccelerated = false)]
	public class BaseActivity : FragmentActivity, IPhotoPicker
	{
		/// <summary>
		/// Tag that AddRefresh uses to find the SwipeRefreshLayout in the inflated layout.
		/// </summary>
		public const int SWIPEREFRESH = 85;
		/// <summary>
		/// Request code compared in OnActivityResult to route image picker results to
		/// LoadBitmapFromDisk.
		/// </summary>
		public int IMAGE_PICKER_RESULTCODE = 737;
		/// <summary>
		/// Request code for the WebView file chooser; on a result, FILECHOOSER_CALLBACK is answered
		/// and then cleared.
		/// </summary>
		public int FILECHOOSER_RESULTCODE = 999;
		/// <summary>
		/// Pending chooser callback; OnActivityResult sets it back to null after delivering a
		/// value, including on cancel.
		/// </summary>
		public IValueCallback FILECHOOSER_CALLBACK;
		/// <summary>
		/// Static, so it is shared by every instance; the first SetUpWebview call sets it to Medium
		/// if it is still null.
		/// </summary>
		public static WebSettings.ZoomDensity DEFAULTZOOM;
		/// <summary>
		/// Kept in step with mClients and mWebClients: entries are added and removed at the same
		/// index in all three lists.
		/// </summary>
		protected List<WebView> mWebViews;
		protected List<VideoEnabledWebChromeClient> mClients;
		protected List<CydeRioWebClient> mWebClients;
        /// <summary>
        /// Set by Share; every non-cancelled activity result calls its Complete, whatever the
        /// request code.
        /// </summary>
        protected UserAction mShareAction;
		protected WebView mMainWebView;
		protected SwipeRefreshLayout mRefreshControl;
		/// <summary>
		/// Holds the compressed JPEG only between compression and the upload call, then reset to
		/// null.
		/// </summary>
		protected MemoryStream memStream;

		/// <summary>
		/// Found by tag 888 in SetContentView; shown while a WebView is being set up and hidden in
		/// OnWebviewLoadCompleted.
		/// </summary>
		public ProgressBar spinner;
        /// <summary>
        /// When true, the main WebView fades in after loading instead of appearing at once.
        /// </summary>
        protected bool mFadeInWebviews = true;



		#region Callbacks

		protected override void OnPause ()
		{
			base.OnPause ();
		}


		/// <summary>
		/// Subscribes to MainActivity.INSTANCE events, so that instance must exist before the
		/// layout is set; OnDestroy removes one subscription of each.
		/// </summary>
		public override void SetContentView (int layoutResID)
		{
			base.SetContentView (layoutResID);
			spinner = Utils.CastedViewWithTag<ProgressBar> (this, 888);

			MainActivity.INSTANCE.onAppPaused += onAppPaused;
			MainActivity.INSTANCE.onAppResumed += onAppResumed;

			adjustFontScale (this.Resources.Configuration);
		}

		/// <summary>
		/// Only the main WebView is paused and resumed here; other WebViews in mWebViews are left
		/// running.
		/// </summary>
		protected virtual void onAppPaused(){ if (mMainWebView != null)mMainWebView.OnPause (); }
		protected virtual void onAppResumed(){ if (mMainWebView != null)mMainWebView.OnResume (); }

		public virtual void SetUpWebview(WebView aWebView, string aDescription, string aName, bool aScalePageToFit){
			SetUpWebview (aWebView, aDescription, aName, aScalePageToFit, false);
		}

        /// <summary>
        /// Filled from the upload response before OnPhotoUploadSuccess reads them.
        /// </summary>
        protected string AndroidImageUrl = "";
        protected string AndroidIconUrl = "";

        /// <summary>
        /// Configures aWebView, loads aDescription as a URL when aIsUrl is true and as HTML
        /// otherwise, then registers it in the three lists. It hides the view, which stays
        /// invisible until OnWebviewLoadCompleted reveals the main one.
        /// </summary>
        public virtual void SetUpWebview(WebView aWebView, string aDescription, string aName, bool aScalePageToFit, bool aIsUrl)
		{
			if (spinner != null)
				spinner.Visibility = ViewStates.Visible;

			adjustFontScale (this.Resources.Configuration);

			if (DEFAULTZOOM == null)
				DEFAULTZOOM = Android.Webkit.WebSettings.ZoomDensity.Medium;

			// A WebView set up again drops its old entries from all three lists at the same index,
			// so the lists stay aligned; new entries are appended at the end.
			if (mWebViews != null) {
				int indexOf = mWebViews.IndexOf (aWebView);
				if (indexOf > -1) {
					mWebViews.Remove (aWebView);
					mClients.RemoveAt (indexOf);
					mWebClients.RemoveAt (indexOf);
				}

                // On API levels 14 through 18, the view is blanked with empty data before reuse.
                if (BuildVersionCodes.JellyBean == Android.OS.Build.VERSION.SdkInt || BuildVersionCodes.JellyBeanMr1 == Android.OS.Build.VERSION.SdkInt || 
					BuildVersionCodes.JellyBeanMr2 == Android.OS.Build.VERSION.SdkInt || BuildVersionCodes.IceCreamSandwich == Android.OS.Build.VERSION.SdkInt ||
					BuildVersionCodes.IceCreamSandwichMr1 == Android.OS.Build.VERSION.SdkInt)

				{
					aWebView.LoadData ("", "text/html; charset=utf-8", "utf-8");
				} 
			}

			if (mWebViews == null) {
				mWebViews = new List<WebView>();}

			if (mClients == null)
				mClients = new List<VideoEnabledWebChromeClient> ();

			if (mWebClients == null)
				mWebClients = new List<CydeRioWebClient> ();

			// Only the first WebView becomes the main one; later calls keep it until StopWebviews
			// clears it.
			if (mMainWebView == null) {
				mMainWebView = aWebView;
				mMainWebView.SetBackgroundColor(Color.Transparent);
			}

			WebSettings aSettings = aWebView.Settings;
			// Plugin state is set twice; the later call wins, leaving it OnDemand.
			aSettings.SetPluginState (WebSettings.PluginState.On);
			aSettings.PluginsEnabled = true;
			aSettings.JavaScriptEnabled = true;
			aSettings.UseWideViewPort = true;
			aSettings.LoadWithOverviewMode = true;
			aSettings.AllowFileAccess = false;
			aSettings.AllowFileAccessFromFileURLs = false;
			aSettings.AllowUniversalAccessFromFileURLs = false;
			aSettings.JavaScriptCanOpenWindowsAutomatically = true;
			aSettings.SetSupportZoom (false);
			aSettings.DefaultZoom = DEFAULTZOOM;
			aSettings.SetRenderPriority (WebSettings.RenderPriority.High);
			aSettings.SetPluginState (Android.Webkit.WebSettings.PluginState.OnDemand);
			aSettings.DefaultTextEncodingName = "utf-8";
			aSettings.BlockNetworkImage = false;
			aSettings.BlockNetworkLoads = false;
			aSettings.CacheMode = CacheModes.Normal;
			aSettings.DomStorageEnabled = true;

			// Outside API 14 to 18, media may autoplay without a user gesture.
			if (BuildVersionCodes.JellyBean == Android.OS.Build.VERSION.SdkInt || BuildVersionCodes.JellyBeanMr1 == Android.OS.Build.VERSION.SdkInt ||
				BuildVersionCodes.JellyBeanMr2 == Android.OS.Build.VERSION.SdkInt || BuildVersionCodes.IceCreamSandwich == Android.OS.Build.VERSION.SdkInt ||
				BuildVersionCodes.IceCreamSandwichMr1 == Android.OS.Build.VERSION.SdkInt) { } else {
				aSettings.MediaPlaybackRequiresUserGesture = false;
			}

			// WebView timers are process-wide, so this resumes them for every WebView, not just
			// this one.
			aWebView.ResumeTimers ();

			VideoEnabledWebChromeClient aWebChromeClient = new VideoEnabledWebChromeClient ();
			aWebView.SetWebChromeClient (aWebChromeClient);

			aWebView.RequestFocus (FocusSearchDirection.Down);
			// Times only the synchronous load call; the page itself keeps loading afterwards.
			var t0 = Android.OS.SystemClock.ElapsedRealtime ();
			if (aIsUrl) {
				aWebView.LoadUrl(aDescription);
			} else{
				// The base URL depends on the API level: 16 uses an http base, 14, 15, 17 and 18
				// use the asset folder with a plain MIME type, and newer versions put the charset
				// in the MIME type.
				if(BuildVersionCodes.JellyBean == Android.OS.Build.VERSION.SdkInt || BuildVersionCodes.JellyBeanMr1 == Android.OS.Build.VERSION.SdkInt || 
					BuildVersionCodes.JellyBeanMr2 == Android.OS.Build.VERSION.SdkInt || BuildVersionCodes.IceCreamSandwich == Android.OS.Build.VERSION.SdkInt ||
					BuildVersionCodes.IceCreamSandwichMr1 == Android.OS.Build.VERSION.SdkInt){
					if (BuildVersionCodes.JellyBean == Android.OS.Build.VERSION.SdkInt) {
						aWebView.LoadDataWithBaseURL ("http://www.example.com", aDescription, "text/html", "UTF-8", null);
						
					} else{
						aWebView.LoadDataWithBaseURL("file:///android_asset/", aDescription, "text/html", "UTF-8", null);
					}
				}
				else {
					aWebView.LoadDataWithBaseURL("file:///android_asset/", aDescription, "text/html; charset=utf-8", "utf-8", "");
				}
			}

			Console.WriteLine ("Total Load Data Time: " + ((Android.OS.SystemClock.ElapsedRealtime () - t0) / 1000.0f).ToString () + " Seconds");

			// Each WebView gets its own client; ItemName is handed back to OnShouldStartLoad for
			// outbound tracking.
			CydeRioWebClient client = new CydeRioWebClient ();
			client.ShouldStartDelegate = OnShouldStartLoad;
			client.ItemName = aName;
            client.onLoadFinished += OnWebviewLoadCompleted;
			aWebView.SetWebViewClient (client);

			aWebView.Visibility = ViewStates.Invisible;
            aWebView.Alpha = 0;

			// Appended last, so the same index refers to this WebView in all three lists.
			mWebViews.Add (aWebView);
			mClients.Add (aWebChromeClient);
			mWebClients.Add (client);
		}

		/// <summary>
		/// Must run after the layout is set, because the control is found by tag in the view tree.
		/// </summary>
		public virtual void AddRefresh(){
			mRefreshControl = Utils.CastedViewWithTag<SwipeRefreshLayout> (this, SWIPEREFRESH);

			if (mRefreshControl != null) {
				mRefreshControl.Refresh += Refresh;
			}
		}

		public virtual void ScrollToTop(){
			Console.WriteLine ("Scroll To Top!");
			// Scrolls to y = 1 rather than 0.
			if (mMainWebView != null)
				mMainWebView.ScrollTo (0, 1);
		}

		public virtual void SetUpWebview (WebView aWebView, string aDescription, string aName)
		{
			SetUpWebview (aWebView, aDescription, aName, false);
		}

		/// <summary>
		/// Subscribed on every web client, so any WebView finishing a load reveals the main one.
		/// Only the first client is unsubscribed here.
		/// </summary>
		protected virtual void OnWebviewLoadCompleted(){
			if (mWebClients != null) {
				if (mMainWebView != null) {
                    // The fade starts from alpha 0, waits 250 ms and then animates for 250 ms, so
                    // the view is fully opaque about 500 ms after the load finishes.
                    if (mFadeInWebviews){
                        mMainWebView.Alpha = 0f;

                        RunOnUiThread(() =>
                        {
                            ObjectAnimator animation = ObjectAnimator.OfFloat(mMainWebView, "alpha", 0f, 1f);
                            animation.SetDuration(250);
                            animation.StartDelay = 250;
                            animation.Start();
                            mMainWebView.Visibility = ViewStates.Visible;
                        });
                    } else{
                        mMainWebView.Visibility = ViewStates.Visible;
                        mMainWebView.Alpha = 1;
                    }
				}
				mWebClients [0].onLoadFinished -= OnWebviewLoadCompleted;
			}
            if (spinner != null)
                spinner.Visibility = ViewStates.Invisible;
		}

		/// <summary>
		/// add_to_history defaults to true; if present but unparsable, TryParse sets it false, so
		/// "yes" gives false while "True" gives true.
		/// </summary>
		protected virtual void ViewStringUrl(string aUrl, NameValueCollection aParams){
			bool aAddToHistory = true;

			if (aParams ["add_to_history"] != null)
				bool.TryParse (aParams ["add_to_history"], out aAddToHistory);

			CydeRio_App.INSTANCE.NavigateToUrl (aUrl, aAddToHistory);
		}

		protected virtual void ViewIframe(string aUrl){
			CydeRio_App.INSTANCE.ShowIFrame (aUrl);
		}

		public delegate void OnPhotoError(string aError);
		public delegate void OnRawReturn(JToken aReturn);

		#endregion
		#region Overrides

        /// <summary>
        /// A cancelled result still answers a pending file chooser with null and returns before the
        /// share action is completed.
        /// </summary>
        protected override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
			if (resultCode == Result.Canceled) {
				if (requestCode == FILECHOOSER_RESULTCODE && FILECHOOSER_CALLBACK != null) {
					FILECHOOSER_CALLBACK.OnReceiveValue (null);
					FILECHOOSER_CALLBACK = null;
				}
				return;
			}
			if (mShareAction != null) {
				mShareAction.Complete (mShareAction.ContentId);
			}
			if (requestCode == FILECHOOSER_RESULTCODE) {
				
				if (FILECHOOSER_CALLBACK == null) {
					return;
				}
				if (resultCode == Result.Ok) {
					try {
						// A missing Intent yields a null Uri, which is still delivered to the
						// callback.
						Android.Net.Uri result = ((data == null || resultCode != Result.Ok) ? null : data.Data);
						Android.Net.Uri[] results = new Android.Net.Uri[]
						{
							result
						};
						// The callback receives the single Uri first, then the one-element array,
						// and is then cleared.
						FILECHOOSER_CALLBACK.OnReceiveValue (result);
						FILECHOOSER_CALLBACK.OnReceiveValue (results);
						FILECHOOSER_CALLBACK = null;
					} catch (Exception ex) {
						Console.WriteLine (ex.Message);
					}
				}
			}
            else if (requestCode == IMAGE_PICKER_RESULTCODE)
            {
                Console.WriteLine("IMAGE_PICKER_RESULTCODE");
                // The media file is resolved asynchronously, and the continuation runs on the
                // captured UI context before loading the bitmap.
                await data.GetMediaFileExtraAsync(this).ContinueWith(t =>
                {
                    Console.WriteLine("GetMediaFileExtraAsync");
                    LoadBitmapFromDisk(t.Result.Path);
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
		}

		/// <summary>
		/// Always returns true, so the WebView never loads a URL by itself; every navigation is
		/// handled by one of three routes here.
		/// </summary>
		private bool OnShouldStartLoad(WebView webview, string url, string ItemName){
			
			if (url.IndexOf ("cyderio_response://") > -1) {
				NameValueCollection aCollection = new NameValueCollection ();
				aCollection.Add(HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?') + 1), Encoding.UTF8));

				EmbeddableMessageReceived (url, aCollection);
				return true;
			} else if (!url.StartsWith ("internal://")) {
				CydeRio_Tracker.TrackEvent ("Outbound", ItemName, url);

				NavigateToExternalUrl (url);
				return true;
			}

			string iUrl = url.Substring (11);
			CydeRio_Tracker.TrackEvent ("Inbound", url, url);


			NavigateToInternalUrl (iUrl);
			return true;
		}

		/// <summary>
		/// Back presses are forwarded to the parent activity.
		/// </summary>
		public override void OnBackPressed(){
			if (mClients != null) {
				for (int i = 0; i < mClients.Count; i++) {
				}
			}
			Parent.OnBackPressed ();
		}
		/// <summary>
		/// Releasing Back first closes the fullscreen custom view of the first client that has one,
		/// and consumes the key.
		/// </summary>
		public override bool OnKeyUp(Keycode keyCode, KeyEvent e){
			if (mClients != null && keyCode == Keycode.Back) {
				for (int i = 0; i < mClients.Count; i++) {
					if (mClients [i].HasCustomView ()) {
						mClients [i].OnHideCustomView ();
						return true;
					}
				}
			}
			return base.OnKeyUp (keyCode, e);
		}

		/// <summary>
		/// Detaches the load handlers and asks each page to clear its state before destroying it.
		/// It then nulls the lists, so the next SetUpWebview starts fresh and makes its WebView the
		/// main one.
		/// </summary>
		public void StopWebviews(){

			if (mWebClients != null) {
				for(int i=0; i<mWebClients.Count; i++){
					mWebClients[i].onLoadFinished -= OnWebviewLoadCompleted;
				}
			}

			if (mWebViews != null) {
				for (int j = 0; j < mWebViews.Count; j++) {
					// On KitKat, each WebView is removed from its parent before Destroy.
					if (Android.OS.Build.VERSION.SdkInt == BuildVersionCodes.Kitkat) {
                        ((ViewGroup)mWebViews[j].Parent).RemoveView(mWebViews[j]);
					}
					CydeRio_Tools.EvaluateJavascript ("window.shouldClearPagestate();", mWebViews [j] );

					mWebViews [j].Destroy ();
				}
			}
			mMainWebView = null;
			mWebViews = null;
			mClients = null;
			mWebClients = null;
			mShareAction = null;
		}

		/// <summary>
		/// Unsubscribes the refresh handler, tears down the WebViews, then removes the app event
		/// handlers before calling the base class.
		/// </summary>
		protected override void OnDestroy(){
			Console.WriteLine ("DESTROYIN");
			if (mRefreshControl != null) {
				mRefreshControl.Refresh -= Refresh;
			}
            StopWebviews();
			MainActivity.INSTANCE.onAppPaused -= onAppPaused;
			MainActivity.INSTANCE.onAppResumed -= onAppResumed;
			base.OnDestroy ();
		}

		#endregion

		/// <summary>
		/// Forces a font scale of 1 so the system font-size setting does not resize text; for
		/// density 3.0, ScaledDensity becomes 3.0 whatever the user scale.
		/// </summary>
		public void adjustFontScale(Android.Content.Res.Configuration configuration) {

			configuration.FontScale = 1f;
			Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
			this.WindowManager.DefaultDisplay.GetMetrics(metrics);
			metrics.ScaledDensity = configuration.FontScale * metrics.Density;
			this.Resources.UpdateConfiguration(configuration, metrics);
		}

        #region Helpers

        /// <summary>
        /// Each command is a substring check on the whole message, and the checks run one after
        /// another. One message can fire several branches; for example, ://logout_reload also
        /// contains ://logout, so Logout runs twice.
        /// </summary>
        protected virtual void EmbeddableMessageReceived(string aMessage, NameValueCollection aCollection){

			string data = aMessage;

			// A login request carrying force_live_login does not take this path.
			if (data.IndexOf("://login")>-1 && data.IndexOf("force_live_login")==-1) {
                // By the time login completes, the WebViews may already be torn down, so the
                // callback checks mWebViews before injecting the user JSON into the first WebView.
                CydeRio_App.INSTANCE.RequireLogin (delegate{
					if (mWebViews == null)
						return;
					CydeRio_Tools.EvaluateJavascript("setAppUser(" + CydeRio_App.INSTANCE.currentUser.RawData.ToString(Formatting.None) + ")", mWebViews[0]);
					CydeRio_Tools.EvaluateJavascript("reembed()", mWebViews[0]);
				});
			}

			if (data.IndexOf("://logout_reload")>-1) {
				CydeRio_App.INSTANCE.currentUser.Logout ();
				CydeRio_App.INSTANCE.NavigateToFirstUrl ();
			}

			if (data.IndexOf("://logout")>-1) {
				CydeRio_App.INSTANCE.currentUser.Logout ();
			}

			if (data.IndexOf("://navigate_to_url")>-1) {
				ViewStringUrl (aCollection ["url"], aCollection);
			}

			if (data.IndexOf("://set_title")>-1) {
				CydeRio_App.INSTANCE.hud.SetSection(aCollection ["title"]);
			}

			if (data.IndexOf ("://show_help_again") > -1) {
				CydeRio_App.INSTANCE.ShowHelp ();
			}

			if (data.IndexOf("://navigate_to_iframe")>-1) {
				ViewIframe (aCollection ["url"]);
			}

			if (data.IndexOf ("://report_content") > -1) {
				// Convert.ToInt32 turns a missing contentId into 0.
				int contentId = Convert.ToInt32 (aCollection ["contentId"]);
				onReportContentPressed (contentId);
			}

			if (data.IndexOf ("://view_other_user") > -1) {
				// Opens the user only while the hover view has fewer children than
				// Config.HOVERVIEWCOUNT; viewing_id must be present because int.Parse throws on
				// null.
				if (((ViewGroup)ProjectMainActivity.PINSTANCE.hoverView).ChildCount < Config.HOVERVIEWCOUNT) {
					User tempUser = new User ();
					tempUser.Id = int.Parse (aCollection ["viewing_id"]);
					CydeRio_App.INSTANCE.ViewUser (tempUser);
				}
			}

			if (data.IndexOf ("://load_notification_count") > -1) {
				CydeRio_App.INSTANCE.LoadNotificationCount ();
			}

			if (data.IndexOf ("://delete_content")>-1) {
				int contentId = Convert.ToInt32 (aCollection ["contentId"]);
				onDeleteContentPressed (contentId);
			}

			if (data.IndexOf("://show_loading")>-1) {
				CydeRio_App.INSTANCE.ShowLoadingPanel(aCollection ["message"]);
			}

			// At most one of these three loading-panel commands runs, checked in this order; delay
			// is parsed with int.Parse.
			if (data.IndexOf ("://change_and_hide_loading") > -1) {
				CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel (aCollection["message"], int.Parse (aCollection ["delay"]));
			} else if (data.IndexOf ("://show_and_hide_loading") > -1) {
				CydeRio_App.INSTANCE.ShowAndHideLoadingPanel (aCollection["message"], int.Parse (aCollection ["delay"]));
			} else if (data.IndexOf ("://hide_loading") > -1) {
				CydeRio_App.INSTANCE.HideLoadingPanel ();
			}

			if (data.IndexOf("://track_event")>-1) {
				string category = aCollection ["category"];
				string name = aCollection ["name"];
				string label = aCollection ["label"];
				CydeRio_Tracker.TrackEvent (category, name, label);
			}

			if (data.IndexOf("://edit_content")>-1) {
				int contentId = Convert.ToInt32 (aCollection ["contentId"]);

				onEditContentPressed (contentId, aCollection);
			}

			if (data.IndexOf("://navigate_to_external")>-1) {
				// Unlike NavigateToExternalUrl, this starts the activity from the base context
				// with NewTask.
				Android.Content.Intent intent = new Android.Content.Intent (Intent.ActionView, Android.Net.Uri.Parse (aCollection ["url"]));
				intent.AddFlags(ActivityFlags.NewTask);
				this.BaseContext.StartActivity (intent);
			}

			if (data.Contains ("://end_refreshing") && mRefreshControl != null) {
				mRefreshControl.Refreshing = false;
			}

			// When the user is logged out, the whole message is replayed after login, so it is
			// checked again from the top. The return skips the photo chooser check below.
			if (data.IndexOf ("://complete_action") > -1) {
				if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn () == false) {
					CydeRio_App.INSTANCE.RequireLogin (delegate {
						EmbeddableMessageReceived (aMessage, aCollection);
					});
				}else{
					int action_id = Convert.ToInt32 (aCollection ["action"]);
					int content_id = Convert.ToInt32(aCollection ["content"]);
					// complete must parse as a boolean; a missing value converts to false and
					// uncompletes the action.
					if(Convert.ToBoolean(aCollection["complete"])){
						CydeRio_Services.INSTANCE.CompleteAction (action_id, content_id, null, null);
					}else{
						CydeRio_Services.INSTANCE.UnCompleteAction (action_id, content_id, null, null);
					}
				}
				return;
			}

			if (data.Contains ("://android_choose_image")) {
				
				// Without a camera, no dialog appears at all, even though the dialog also offers
				// the library.
				if (CrossMedia.Current.IsCameraAvailable == false)
					return;

				string[] options = { "Take Photo", "Choose from Library", "Cancel" };

				using (var alert = new AlertDialog.Builder (this)) {
					alert.SetTitle ("Add Photo");
					// Which follows the order of options: 0 takes a photo, 1 picks one, and 2
					// hides the page spinner.
					alert.SetItems (options, (sender, args) => {

						int inneritem = args.Which;

						switch (inneritem) {
						case 0:
							TakePhoto ();
							break;
						case 1:
							ChoosePhoto ();
							break;
						case 2:
							OnPhotoCancel ();
							break;
						}
					});
					alert.Show ();
				}
			}
		}

		private void TakePhoto(){
			MainActivity.INSTANCE.TryTakePhoto (this);
		}

		private void ChoosePhoto(){
			MainActivity.INSTANCE.TryChoosePhoto (this);
		}

		/// <summary>
		/// The permission request goes through MainActivity.INSTANCE, so the result is delivered to
		/// that activity.
		/// </summary>
		public void ShowExplanation (string title, string message, string[] permissions, int permissionRequestCode)
		{
			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
			alert.SetTitle (title);
			alert.SetMessage (message);
			alert.SetPositiveButton ("Ok", (senderAlert, args) => {
				ActivityCompat.RequestPermissions (MainActivity.INSTANCE, permissions, permissionRequestCode);
			});
			alert.Create ().Show();
		}

        public async void PerformTakePhoto()
        {
            var media = CrossMedia.Current;

            var file = await media.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions { Directory = "CH", Name = "PictureCapture.jpg" });
            if (file != null)
            {
                LoadBitmapFromDisk(file.Path);
            }
        }

        public async Task PerformChoosePhoto()
        {
            var file = await CrossMedia.Current.PickPhotoAsync();
            if (file != null)
            {
                LoadBitmapFromDisk(file.Path);
            }

        }

		/// <summary>
		/// Reads the image bounds, scales to a width of 1000 keeping the aspect ratio, compresses
		/// to JPEG at quality 80 and uploads. For example, 3000×4000 gives a ratio of 1.333 and a
		/// maximum height of 1333.
		/// </summary>
		public async void LoadBitmapFromDisk(string aPath){
            Console.WriteLine("LoadBitmapFromDisk:" + aPath);

            var options = await AndroidTools.GetBitmapOptionsOfImageAsync(aPath);
            float height = options.OutHeight;
            float width = options.OutWidth;
            float heightToWidth = height / width;

            int maxWidth = 1000;
            int maxHeight = (int)(maxWidth * heightToWidth);

            Bitmap bitmap = await AndroidTools.LoadScaledDownBitmapForDisplayAsync(aPath, options, maxWidth, maxHeight);
            Console.WriteLine("LoadScaledDownBitmapForDisplayAsync done");
            if (bitmap != null)
            {

                memStream = new MemoryStream();
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, memStream);

                // The compressed bytes are already in memStream, so the bitmap is released before
                // the upload.
                bitmap.Recycle();

                if (memStream.Length > 1)
                {
                    Console.WriteLine("memStream.Length > 1");
                    // Shows the page spinner, which the upload success or error handler later
                    // stops.
                    CydeRio_Tools.EvaluateJavascript("if (mPage != null && mPage.showSpinner != null) { mPage.showSpinner(); }", mMainWebView);
                    UploadPhoto(memStream.ToArray(), 128, 1000, OnPhotoUploadSuccess, OnPhotoUploadError);
                    memStream = null;
                }
            }
        }

		/// <summary>
		/// Multipart POST with the image as photo.jpg. The response callback converts the JSON and
		/// hands the result to the UI thread through RunOnUiThread. An empty body is reported as an
		/// error using the transport's ErrorMessage.
		/// </summary>
		public virtual void UploadPhoto(byte[] aUserImage, int aSmallSize, int aLargeSize, OnRawReturn aOnComplete, OnPhotoError aOnError){
			RestClient restClient = new RestClient (Config.APP_API_LOCATION);
			RestRequest r = new RestRequest(CydeRio_Api.API_PHOTO_UPLOAD, Method.POST);
			Console.WriteLine("UploadPhoto");
			r.AddParameter ("small_size", aSmallSize);
			r.AddParameter ("large_size", aLargeSize);
			r.AddParameter ("story_img", true);
			r.AddParameter ("salt", Config.APP_KEY);
			r.AddParameter ("app", Config.APP_ID);
			r.AddFile ("photo", aUserImage, "photo.jpg", "image/jpeg");


			restClient.ExecuteAsync (r, response => {
				aUserImage = null;
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();

				if (response.Content != null && response.Content != "") {
					Console.WriteLine("UPLOAD COMPLETE:::" + response.Content);
					JObject aJsonObject = JObject.Parse (response.Content);
					// Success requires the success field to read as the string "true"; any other
					// value sends the server message to aOnError.
					if ((string)aJsonObject ["success"] == "true") {
						RunOnUiThread (delegate {
							// The image URLs are stored before aOnComplete runs, because
							// OnPhotoUploadSuccess reads AndroidImageUrl.
							AndroidImageUrl = (string)aJsonObject["large_image"];
							AndroidIconUrl = (string)aJsonObject["small_image"];
							aOnComplete(aJsonObject);
						});
					} else {
						RunOnUiThread (delegate {
							aOnError((string)aJsonObject ["message"]);
						});
					}
				} else {
					RunOnUiThread (delegate {
						aOnError(response.ErrorMessage);
					});
				}
			});
		}

		protected virtual void OnPhotoUploadSuccess(JToken successToken){
			Console.WriteLine ("Android Photo Upload WIN: " + AndroidImageUrl + " " + AndroidIconUrl);
			// Injects the large image URL into the page as a quoted JavaScript string.
			CydeRio_Tools.EvaluateJavascript("if (mPage != null) { mPage.stopSpinnerShowIcon('" + AndroidImageUrl + "'); }", mMainWebView);
		}

		private void OnPhotoUploadError(string errorString){
			Console.WriteLine ("Android Photo Upload FAILED: " + errorString);
			CydeRio_Tools.EvaluateJavascript("if (mPage != null) { mPage.hideSpinner(); }", mMainWebView);
			// Shows the error panel and hides it again after 1000.
			CydeRio_App.INSTANCE.ShowLoadingPanel("Image Upload Error");
			CydeRio_App.INSTANCE.HideLoadingPanel(1000);
		}

		private void OnPhotoCancel(){
			CydeRio_Tools.EvaluateJavascript("if (mPage != null) { mPage.hideSpinner(); }", mMainWebView);
		}

		/// <summary>
		/// Option 0 confirms the report; Cancel just closes the dialog.
		/// </summary>
		protected virtual void onReportContentPressed(int aContentId){

			string[] options = { "Yes", "Cancel" };

			var alert = new AlertDialog.Builder (this);
			alert.SetTitle ("Are you sure you want to flag this post as inappropriate?");
			alert.SetItems (options, (innersender, innerargs) => {
				int inneritem = innerargs.Which;

				switch (inneritem) {
				case 0:
					ReportPost_Confirm (aContentId);
					break;
				case 1:
					return;
				}
			});

			alert.Create ().Show ();


		}

		/// <summary>
		/// Empty hook called on swipe-to-refresh once AddRefresh has subscribed it; subclasses fill
		/// it in and end it with ://end_refreshing.
		/// </summary>
		public virtual void Refresh(object sender, EventArgs e){

		}

		/// <summary>
		/// The loading panel is replaced by the success or error text, then hidden after 1500 or
		/// 3000.
		/// </summary>
		protected virtual void ReportPost_Confirm(int aContentId){
			CydeRio_App.INSTANCE.ShowLoadingPanel ("Updating");

			CydeRio_Services.INSTANCE.ReportContent (CydeRio_App.INSTANCE.currentUser.Id, aContentId, ReportPost_Success, ReportPost_Error);
		}

		protected virtual void ReportPost_Success(string aReason){

			CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel ("Sent To Moderator", 1500);
		}

		protected virtual void ReportPost_Error(string aReason){
			CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel (aReason, 3000);
		}

		protected virtual void onEditContentPressed(int contentId, NameValueCollection aCollection){

		}

		protected virtual void onDeleteContentPressed(int aContentId){
			AlertDialog.Builder builder = new AlertDialog.Builder (this);
			builder.SetTitle ("Delete This Content?");
			builder.SetPositiveButton ("Yes", (senderAlert, args) => {
				DeleteContent(aContentId);
			});

			builder.SetNegativeButton ("No", (senderAlert, args) => {});
			builder.Show ();
		}

		/// <summary>
		/// On success, the status is shown and the app navigates to Config.APP_OPENURL.
		/// </summary>
		protected virtual void DeleteContent(int aContentId){
			CydeRio_Services.INSTANCE.DeleteContent (CydeRio_App.INSTANCE.currentUser.Id, aContentId, (string aStatus) => 
				{
					DeletePost_Success(aStatus);
				}, (string aError) =>
				{
					DeletePost_Error(aError);
				}
			);
		}

		protected virtual void DeletePost_Success(string aStatus){
			CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel (aStatus, 1500);
			CydeRio_App.INSTANCE.NavigateToUrl (Config.APP_OPENURL);
		}

		protected virtual void DeletePost_Error(string aError){
			CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel (aError, 3000);
		}

		protected virtual void NavigateToExternalUrl(string aUrl){
			Intent browserIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(aUrl));
			this.StartActivity(browserIntent);
		}

		/// <summary>
		/// Internal paths are made root-relative by prefixing "/".
		/// </summary>
		protected virtual void NavigateToInternalUrl(string aUrl){
			CydeRio_App.INSTANCE.NavigateToUrl ("/" + aUrl);
		}

		/// <summary>
		/// Stores aAction so that OnActivityResult completes it when the share sheet returns with
		/// any non-cancel result; null subject or text is simply left out.
		/// </summary>
		protected virtual void Share(string aTextToShare, string aName, UserAction aAction){

			mShareAction = aAction;
			Intent shareIntent = new Intent();
			shareIntent.SetAction(Intent.ActionSend);
			shareIntent.SetType("text/plain");
			if (aName != null)
				shareIntent.PutExtra(Intent.ExtraSubject, aName);
			if (aTextToShare != null)
				shareIntent.PutExtra(Intent.ExtraText, aTextToShare);
			shareIntent.AddFlags(ActivityFlags.ClearWhenTaskReset);
			StartActivityForResult (shareIntent, 0);
		}


		#endregion

	}
}
