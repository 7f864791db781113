/*
 * Hosts a hub screen that embeds child activities as views: a horizontal scroll view slides
 * between a side menu and the main page area, page views are swapped in with translate animations,
 * and overlay panels are stacked in a hover layer with scale animations. A CydeRio_App object is
 * created in SetApp and given delegates that create, show and hide each panel, so the app object
 * drives the UI while this class owns the views. Animation end handlers, plus 100 ms timers,
 * finish each transition by hiding, removing or destroying the outgoing view. Push messages from
 * Pushwoosh and deep-link intents end up in Config.APP_CUSTOMURL or in confirmation dialogs that
 * navigate the app. Camera and photo picking go through a runtime permission request whose result
 * is routed back to the waiting picker.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Provider;
using Android.Media;
using Newtonsoft.Json;
using Android.Views.Animations;
using CydeRio.UI.CoreV5;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Pushwoosh.Notification;
using Pushwoosh;
using Pushwoosh.Function;
using BrateLin.Activities;

using CydeRio.Core;

namespace BrateLin
{
    /// <summary>
    /// An ActivityGroup, so its LocalActivityManager can run other activities and hand back their
    /// window decor views for embedding. Most show/hide methods are virtual hooks; several return
    /// null or throw until a subclass overrides them.
    /// </summary>
    [Activity (Label = "BrateLin") ]
    public class MainActivity : ActivityGroup , IHud, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Set at the very start of OnCreate; the permission requests and the push extension use it
        /// to reach the live activity.
        /// </summary>
        public static MainActivity INSTANCE;
        public static Typeface FONT_REGULAR, FONT_SEMIBOLD, FONT_BOLD;

        public PushNotificationsManager mPushManager;
        /// <summary>
        /// Holds the Intent extras as last read by SetAppCustomUrl, so it changes on every resume.
        /// </summary>
        public Bundle LaunchParams;
        
        /// <summary>
        /// Request codes passed to RequestPermissions; OnRequestPermissionsResult switches on them
        /// to choose between taking and choosing a photo.
        /// </summary>
        private const int RequestCameraId = 0;
        private const int RequestChoosePhotoId = 1;
        /// <summary>
        /// The camera request also asks for storage write access, but only the camera permission is
        /// checked beforehand and only the first grant result is read afterwards.
        /// </summary>
        private readonly string[] PermissionsCamera =
        {
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.WriteExternalStorage
        };
        private readonly string[] PermissionsWrite =
        {
            Android.Manifest.Permission.WriteExternalStorage
        };
        /// <summary>
        /// The picker waiting for a permission result; it is set only when a request goes out and
        /// cleared after any result arrives.
        /// </summary>
        private IPhotoPicker PermissionRequester;

        protected LinearLayout _linearLayoutNotifications;
        protected LinearLayout _linearLayoutMenu;
        protected LinearLayout _linearLayoutMain;
        /// <summary>
        /// Sized to menu width plus screen width so the scroll view can slide between showing the
        /// menu and showing the main area.
        /// </summary>
        protected LinearLayout _linearLayoutParent;
        protected LinearLayout _topNav;
        /// <summary>
        /// Overlay layer for popup panels; later children draw on top, and the layer is made
        /// visible when a panel is shown and set to Gone once it is empty.
        /// </summary>
        protected RelativeLayout _relativeLayoutHover;
        protected RelativeLayout _relativeLayoutThreads;
        /// <summary>
        /// Container for the current full-screen page; ChangePage keeps at most the outgoing and
        /// the incoming page in it.
        /// </summary>
        protected RelativeLayout _relativeLayoutForSubviews;
        protected RelativeLayout _linearLayoutRewards;
        /// <summary>
        /// Its horizontal scroll position is the menu state: hideHUD and the initial layout scroll
        /// to the menu width, showHUD scrolls to 0.
        /// </summary>
        protected MainActivityScrollView _scrollViewMain;
        protected ImageView _imageViewBack;
        /// <summary>
        /// False when the incoming page has the same key as the outgoing one, because that key's
        /// activity is now the new page and must not be destroyed.
        /// </summary>
        protected bool _shouldDelete;

        protected Animation _notificationBounceIn;
        protected Animation _notificationBounceOut;
        protected Animation _loadingIn;
        protected Animation _loadingOut;
        protected Timer timerToAnimate, timerToDelete; // held: a timer nothing holds may be collected before it fires
        protected Animation _rewardsAnim;
        protected Animation _rewardsOutAnim;
        protected Animation _animationScaleIn;
        protected Animation _animationTranslateInY;
        protected Animation _animationTranslateOutY;
        protected Animation _animationScaleOut;
        protected Animation _animationTranslateIn;
        protected Animation _animationTranslateOut;
        protected Animation _animationShowHud;

        protected View _currentRewardsView;
        /// <summary>
        /// The page shown now and its LocalActivityManager key; ChangePage moves them into
        /// _pageToDelete and _pageToDeleteId.
        /// </summary>
        protected View _currentPage;
        /// <summary>
        /// The outgoing page, kept until its translate-out animation ends and the delete timer
        /// runs.
        /// </summary>
        protected View _pageToDelete;
        protected string _currentPageId;
        protected string _pageToDeleteId;

        protected User mUser;
        protected CydeRio.Core.CydeRio_App mCydeRioApp;
        protected HudActivity mHud;
        private PushwooshServiceExtension mMessageReceiver;
        private PushwooshRegistrationListener mRegisterReceiver;
        /// <summary>
        /// Non-null while a badge panel is open, which stops a second one from being created until
        /// its onClose fires.
        /// </summary>
        protected BadgePanel mBadgePanelActivity;
        protected bool mBroadcastPush = true;

        /// <summary>
        /// Maps each embedded decor view to the activity behind it, so OnBackPressed can find a
        /// popup's activity even when the view's Context is not that Activity.
        /// </summary>
        public Dictionary<View, Activity> RunningActivities;

        /// <summary>
        /// Raised without arguments; most raise sites check for null, but the menu and back button
        /// handlers and the touch snap raise onShowMenu and onBack directly.
        /// </summary>
        public event OnUserInput_Empty onResize;
        public event OnUserInput_Empty onShowMenu;
        public event OnUserInput_Empty onBack;
        public event OnUserInput_Empty onNotifications;
        public event OnUserInput_Empty onHome;
        public event OnUserInput_Empty onAppPaused;
        public event OnUserInput_Empty onAppResumed;

        public Animation slideUp
        {
            get { return _loadingIn; }
        }

        /// <summary>
        /// Same instance as _loadingOut, which OnCreate wires to the hover sweep handler, so
        /// starting it on a hover panel also triggers that panel's removal.
        /// </summary>
        public Animation slideDown
        {
            get { return _loadingOut; }
        }

        public MainActivityScrollView mainScrollView
        {
            get { return _scrollViewMain; }
        }

        /// <summary>
        /// MeasuredHeight and MeasuredWidth are 0 until the container has gone through a measure
        /// pass.
        /// </summary>
        public int contentHeight
        {
            get { return FindViewById<RelativeLayout>(Resource.Id.relativeLayoutForSubviews).MeasuredHeight; }
        }

        public int contentWidth
        {
            get { return FindViewById<RelativeLayout>(Resource.Id.relativeLayoutForSubviews).MeasuredWidth; }
        }

        /// <summary>
        /// Forwards the result to the permissions plugin first, then, for the two known request
        /// codes, lets the stored picker perform the action if the first permission was granted.
        /// Unknown codes only clear the stored picker.
        /// </summary>
        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Keeps the plugin's own pending permission requests working alongside the requests
            // made here.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions,
                grantResults);
            switch (requestCode)
            {
                case RequestCameraId:
                {
                    // Only index 0 is checked; for the camera request that is the camera
                    // permission, so a denied storage permission does not stop the photo.
                    if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                    {
                        //Camera permission is granted
                        PermissionRequester.PerformTakePhoto();
                    }
                    else
                    {
                        //Camera permission is denied
                    }

                    break;
                }
                case RequestChoosePhotoId:
                {
                    if (grantResults.Length > 0 && grantResults[0] == Android.Content.PM.Permission.Granted)
                    {
                        //Storage permission is granted
                        PermissionRequester.PerformChoosePhoto();
                    }
                    else
                    {
                        //Storage permission is denied
                    }

                    break;
                }
            }

            // Cleared on every result, granted or not, so a later result cannot reach an old
            // picker.
            PermissionRequester = null;
        }

        /// <summary>
        /// The order matters: the static instance, the view-to-activity map and the animation
        /// handlers exist before PrepareControls and SetApp, which hand out views and delegates
        /// that use them, and launch-URL handling runs last once the app object exists.
        /// </summary>
        protected override void OnCreate (Bundle bundle)
        {
            // Assigned before base.OnCreate so code running during creation can already reach this
            // instance.
            INSTANCE = this;

            base.OnCreate (bundle);

            // Created before any panel is started, since GetViewFromIntent and HidePanel read it.
            RunningActivities = new Dictionary<View, Activity>();
            Application.RegisterActivityLifecycleCallbacks(this);
            
            SetContentView (Resource.Layout.HubLayout);
                Console.WriteLine("OnCreate!");

			// create animations
			_rewardsAnim = AnimationUtils.LoadAnimation(this, Resource.Animation.reward_in);
			_rewardsOutAnim = AnimationUtils.LoadAnimation(this, Resource.Animation.reward_out);
			_animationScaleIn = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_scale_in);
			_animationScaleOut = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_scale_out);
			_animationTranslateIn = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_translate_in);
			_animationTranslateOut = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_translate_out);

                // Translate-out ends a page change, translate-in closes the menu, and scale-out
                // starts the hover sweep that removes panels tagged for hiding.
                _animationScaleOut.AnimationEnd += _animationScaleOut_AnimationEnd;
                _animationTranslateOut.AnimationEnd += _animationTranslateOut_AnimationEnd;
                _animationTranslateIn.AnimationEnd += _animationTranslateIn_AnimationEnd;

			_animationTranslateInY = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_translate_in);
			_animationTranslateOutY = AnimationUtils.LoadAnimation(this, Resource.Animation.anim_translate_out);
            // The second translate pair comes from the same resources, but its out animation is
            // wired to the hover sweep rather than the page-delete handler, so it suits sliding a
            // panel out of the hover layer.
            _animationTranslateOutY.AnimationEnd += _animationScaleOut_AnimationEnd;

            _rewardsAnim.AnimationEnd += _animationRewardsIn_AnimationEnd;
            _rewardsOutAnim.AnimationEnd += _animationRewardsOut_AnimationEnd;

			_loadingIn = AnimationUtils.LoadAnimation(this, Resource.Animation.loading_slide_in);
			_loadingOut = AnimationUtils.LoadAnimation(this, Resource.Animation.loading_slide_out);
			_notificationBounceIn = AnimationUtils.LoadAnimation(this, Resource.Animation.notificationbubble_bounce_in);
			_notificationBounceOut = AnimationUtils.LoadAnimation(this, Resource.Animation.notificationbubble_bounce_out);
                _notificationBounceIn.AnimationEnd += _animationBounce_AnimationEnd;
			// The loading panel hides with this animation, so it must trigger the same hover sweep
			// as scale-out.
			_loadingOut.AnimationEnd += _animationScaleOut_AnimationEnd;

			_animationShowHud = AnimationUtils.LoadAnimation(this, Resource.Animation.hub_show);


                // Registration starts before the app object exists; doOnRegistered checks
                // mCydeRioApp for null for that reason.
                RegisterForPushNotifications();
                

            // PrepareControls must run before SetApp because the app delegates read the layouts it
            // looks up.
            PrepareControls ();
            SetConfig ();

            SetApp();


            // Both launch checks run after SetApp, so any URL they store in Config is already in
            // place for the created app.
            CheckWasLaunchedFromUrl (Intent);
            TryOpenFromNotification (bundle);
        }

        protected virtual void CheckWasLaunchedFromUrl(Intent aIntent)
        {

        }

        /// <summary>
        /// Hands off to SetAppCustomUrl, which reads the notification_url extra and the navigate
        /// query parameter from the activity's Intent.
        /// </summary>
        protected void TryOpenFromNotification(Bundle bundle)
        {
            string intentExtra = null;
            if (intentExtra != null && intentExtra.Length > 0)
                {
                    JObject lPayload = JObject.Parse(intentExtra);
                    if (lPayload["u"] != null)
                    {
                        JObject lCustomData = JObject.Parse((string)lPayload["u"]);
                        if (lCustomData["url"] != null)
                        {
                            Config.APP_CUSTOMURL = (string)lCustomData["url"];
                            return;
                        }

                    }
                }

            SetAppCustomUrl(bundle);
               
        }
        /// <summary>
        /// Nothing is written to outState, not even the base class's view state.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
        }

		/// <summary>
		/// Empty hooks that ShowMessage, HidePanel and several click handlers call; a subclass can
		/// use KeyboardDown to close the soft keyboard.
		/// </summary>
		public virtual  void KeyboardUp()
		{

		}
		public virtual void KeyboardDown()
		{
			
		}

        /// <summary>
        /// Called from OnResume, so the intent is checked for a URL every time the activity comes
        /// back.
        /// </summary>
        public virtual void SetAppCustomUrl()
        {
            SetAppCustomUrl(null);
        }

        /// <summary>
        /// Reads from the activity's current Intent; the bundle argument is not used. A navigate
        /// query parameter is applied after notification_url, so when both are present the navigate
        /// value ends up in Config.APP_CUSTOMURL.
        /// </summary>
        public virtual void SetAppCustomUrl(Bundle aBundle)
        {
            {
                Bundle potentialExtras = Intent.Extras;
                // Stored even when null, so LaunchParams always reflects the latest read.
                this.LaunchParams = potentialExtras;

                // Both null and empty strings count as absent; the empty string is also the value
                // written back below to mark the URL as used.
                if (potentialExtras != null && potentialExtras.GetString("notification_url") != null && potentialExtras.GetString("notification_url") != ""){

                    System.Console.WriteLine(potentialExtras.GetString("notification_url"));
                    System.Console.WriteLine(Intent.Extras.GetString("notification_url"));
                    Config.APP_CUSTOMURL = potentialExtras.GetString("notification_url");
                    // The URL is blanked and removed through the local bundle, through
                    // Intent.Extras and through RemoveExtra, so the next resume does not apply the
                    // same notification URL again.
                    potentialExtras.PutString("notification_url", "");
                    Intent.Extras.PutString("notification_url", "");
                    Intent.Extras.Remove("notification_url");
                    potentialExtras.Remove("notification_url");
                    Intent.RemoveExtra("notification_url");
                }

                // Covers launches through a data URI; only a non-empty navigate parameter
                // overrides the custom URL.
                if ((this.Intent != null) && (this.Intent.Data != null))
                {
                    string potentialUrl = this.Intent.Data.GetQueryParameter("navigate");
                    if (potentialUrl != null && potentialUrl.Length > 0)
                    {
                        Console.WriteLine("SETTING CUSTOM URL: " + potentialUrl);
                        Config.APP_CUSTOMURL = potentialUrl;
                    }

                }
            }
        }

		/// <summary>
		/// Bounce-in's end handler starts bounce-out, so one call plays the whole in-and-out bounce
		/// on the notifications button.
		/// </summary>
		public void Bounce()
		{
			_linearLayoutNotifications.StartAnimation(_notificationBounceIn);
		}

        protected override void OnStart ()
        {
            base.OnStart ();

        }

        protected override void OnStop ()
        {
            base.OnStop ();

            // Tracking stops whenever the activity is no longer visible; OnStart does not restart
            // it.
            CydeRio_Tracker.StopTracker();
        }

        protected override void OnDestroy ()
        {
            // Pairs with the registration in OnCreate so the application stops calling back into a
            // destroyed activity.
            Application.UnregisterActivityLifecycleCallbacks(this);
            base.OnDestroy ();
        }
            

        /// <summary>
        /// Gives overlay popups the first chance at Back, topmost first; if none reports it handled
        /// the press, the app goes back in its history, or the task is sent to the background when
        /// only one entry is left.
        /// </summary>
        public override void OnBackPressed ()
        {
            bool shouldExecuteMessageBackEvent = false;
            int count = _relativeLayoutHover.ChildCount;
            if (count > 0)
            {
                // Walks from the last child down because later children of the hover layer draw on
                // top.
                for (int i = count - 1; i >= 0; i--)
                {
                    View currentChild = _relativeLayoutHover.GetChildAt(i);
                    if (currentChild != null && currentChild.Context != null)
                    {
                        Activity activityRunning = null;
                        // An embedded activity's view normally has that activity as Context; the
                        // map covers views whose Context is something else.
                        if (_relativeLayoutHover.GetChildAt(i).Context is Activity)
                        {
                            activityRunning = (Activity)(_relativeLayoutHover.GetChildAt(i).Context);
                        }
                        else if (RunningActivities.ContainsKey(currentChild))
                        {
                            activityRunning = RunningActivities[currentChild];
                        }

                        if (activityRunning != null && activityRunning is IBackablePopup)
                        {
                            // A popup returning false lets the next lower popup try; the first one
                            // returning true stops the walk and consumes the press.
                            shouldExecuteMessageBackEvent = ((IBackablePopup)activityRunning).OnBackPressedInPopup();
                            if (shouldExecuteMessageBackEvent)
                            {
                                break;
                            }
                        }
                    }
                }


            }

            if (!shouldExecuteMessageBackEvent)
            {
                // With one history entry left, MoveTaskToBack(true) backgrounds the task rather
                // than finishing this activity.
                if (mCydeRioApp.historyLength == 1)
                {
                    MoveTaskToBack(true);
                }
                else
                {
                    mCydeRioApp.Back();
                }
            }
        }

        /// <summary>
        /// The screen width changes on rotation, so the menu, main and parent widths are
        /// recalculated the same way as in PrepareControls. The scroll fix then runs after a delay
        /// on a pool thread.
        /// </summary>
        public override void OnConfigurationChanged (Configuration newConfig)
        {
            base.OnConfigurationChanged (newConfig);

            int wide = this.GetNavWidth();
            _linearLayoutMenu.LayoutParameters.Width = wide;
            _linearLayoutMain.LayoutParameters.Width = this.WindowManager.DefaultDisplay.Width;
            _linearLayoutParent.LayoutParameters.Width = wide + this.WindowManager.DefaultDisplay.Width;

             
			// Queued to the thread pool so the 250 ms sleep does not block the UI thread.
			ThreadPool.QueueUserWorkItem(o => DelayAfterRotation());
            
        }

        /// <summary>
        /// Sleeps 250 ms, then switches to the UI thread, since FixRotation touches views.
        /// </summary>
        protected virtual void DelayAfterRotation()
        {
			Thread.Sleep(250);
			RunOnUiThread(()=>FixRotation());
            
 
        }

        /// <summary>
        /// Scrolls to the new menu width, the closed-menu position, then raises onResize so
        /// listeners can re-measure the content area.
        /// </summary>
        protected virtual void FixRotation()
        {
            _scrollViewMain.ScrollTo(_linearLayoutMenu.LayoutParameters.Width, 0);

            if (onResize != null)
            {
                onResize();
            }
        }

        /// <summary>
        /// Looks up the hub views, wires the menu, back and alert clicks and the scroll touch snap,
        /// sizes the menu, main and parent layouts, and schedules the initial closed-menu scroll.
        /// </summary>
        protected virtual void PrepareControls ()
        {
            (FindViewById<LinearLayout>(Resource.Id.imageViewButtonMenu)).Click += imageViewButtonMenu_Click;
            (FindViewById<LinearLayout>(Resource.Id.textViewButtonBack)).Click += textViewButtonBack_Click;
            (FindViewById<LinearLayout>(Resource.Id.textViewAlert)).Click += textViewAlert_Click;

            // The alert button is both a click target and the view that Bounce animates.
            _linearLayoutNotifications = FindViewById<LinearLayout>(Resource.Id.textViewAlert);
            _linearLayoutMenu = FindViewById<LinearLayout>(Resource.Id.linearLayoutMenu);
            _linearLayoutMain = FindViewById<LinearLayout>(Resource.Id.linearLayoutMain);
            _linearLayoutParent = FindViewById<LinearLayout>(Resource.Id.linearLayoutParent);
            _relativeLayoutHover = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutHover);
            _relativeLayoutThreads = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutThreads);
            _linearLayoutRewards = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutRewards);
            _relativeLayoutForSubviews = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutForSubviews);
            _topNav = FindViewById<LinearLayout>(Resource.Id.linearLayoutTopNav);
            _scrollViewMain = FindViewById<MainActivityScrollView>(Resource.Id.scrollViewMain);
            _scrollViewMain.HorizontalScrollBarEnabled = false;
            _imageViewBack = FindViewById<ImageView>(Resource.Id.imageViewButtonBack);

            _scrollViewMain.Touch += _scrollViewMain_Touch;

            // Example: on a 1080 px wide display GetNavWidth gives 842, so main is 1080 and parent
            // is 1922 px wide.
            int wide = this.GetNavWidth ();
            _linearLayoutMenu.LayoutParameters.Width = wide;
            _linearLayoutMain.LayoutParameters.Width = this.WindowManager.DefaultDisplay.Width;
            _linearLayoutParent.LayoutParameters.Width = wide + this.WindowManager.DefaultDisplay.Width;
            _linearLayoutParent.RequestLayout ();

            // Posted so it runs after layout; before that _linearLayoutMenu.Width is still 0 and
            // the scroll would leave the menu open.
            _scrollViewMain.Post (() => {
                
                _scrollViewMain.SmoothScrollTo (_linearLayoutMenu.Width, 0);
            
            });
        }

        /// <summary>
        /// Returns 78 % of the display width in pixels, truncated; for 1080 px that is 842.4,
        /// giving 842.
        /// </summary>
        protected virtual int GetNavWidth()
        {
            Display display = this.WindowManager.DefaultDisplay;
            DisplayMetrics metrics = new DisplayMetrics ();
            display.GetMetrics (metrics);
            var adjustment = this.Resources.DisplayMetrics.Density;
            var height = metrics.HeightPixels;
            var width = metrics.WidthPixels;

            return (int)(width * .78f);
        }
        public RelativeLayout addThreadsContainer
        {
            get { return _relativeLayoutThreads; }
        }
			
		public RelativeLayout hoverView
		{
			get { return _relativeLayoutHover; }
		}


        /// <summary>
        /// Writes the notification count into the badge text and picks red_circle for a count of 0
        /// and red_circle_noti for any other count.
        /// </summary>
        public virtual void OnNotificationsChanged(User aUser)
        {
            TextView lAlertNumber = FindViewById<TextView>(Resource.Id.textViewAlertNumber);
            lAlertNumber.Text = aUser.Notifications.ToString() ?? "";
            if (aUser.Notifications == 0)
            {
                lAlertNumber.SetBackgroundResource(Resource.Drawable.red_circle);
            }
            else
            {
                lAlertNumber.SetBackgroundResource(Resource.Drawable.red_circle_noti);
            }
        }

        protected virtual void SetConfig ()
        {
            
				
        }

        /// <summary>
        /// Virtual factory so a subclass can supply its own CydeRio_App subtype; SetApp calls it
        /// exactly once.
        /// </summary>
        protected virtual CydeRio.Core.CydeRio_App CreateApp()
        {
            return new CydeRio_App();
        }

        /// <summary>
        /// Creates the app object and gives it every show/hide delegate before calling Init, then
        /// subscribes to the current user's login events and calls the OnAppCreated hook.
        /// </summary>
        protected virtual void SetApp ()
        {
            mCydeRioApp = CreateApp();

            mCydeRioApp.HideLoadingPanelDelegate = HideLoadingPanel;
            mCydeRioApp.HideLoginPanelDelegate = HideLoginPanel;
            mCydeRioApp.ShowHudPanelDelegate = CreateAndShowTopNav;
            mCydeRioApp.HideUserPanelDelegate = HideUserPanel;
            mCydeRioApp.HideRegisterPanelDelegate = HideRegisterPanel;
            mCydeRioApp.HideHelpPanelDelegate = HideHelpPanel;
            mCydeRioApp.HideForgotPasswordPanelDelegate = HideForgotPasswordPanel;
            mCydeRioApp.HidePurchasePanelDelegate = HidePurchasePanel;
            mCydeRioApp.HideUserMessagePanelDelegate = HideUserMessagePanel;
            mCydeRioApp.ShowLevelUpPanelDelegate = CreateAndShowLevelUpPanel;
            mCydeRioApp.HideLevelUpPanelDelegate = HideLevelUpPanel;

            //SHOW
            mCydeRioApp.ShowLoadingPanelDelegate = CreateAndShowLoadingPanel;
            mCydeRioApp.ShowLoginPanelDelegate = CreateAndShowLoginPanel;
            mCydeRioApp.ShowHelpPanelDelegate = CreateAndShowHelpPanel;
            mCydeRioApp.CreateNavigationPanel = CreateAndAddHud;
            mCydeRioApp.ShowFeaturedPanelDelegate = CreateAndShowFeaturedPanel;
            mCydeRioApp.ShowViewMyNotificationsPanelDelegate = CreateAndShowNotificationsPanel;
            mCydeRioApp.ShowUpdateUserPanelDelegate = CreateAndShowAccountPanel;
            mCydeRioApp.ShowUserPanelDelegate = CreateAndShowViewUserPanel;
            mCydeRioApp.ShowRegisterPanelDelegate = CreateAndShowRegisterPanel;
            mCydeRioApp.ShowForgotPasswordPanelDelegate = CreateAndShowForgotPasswordPanel;
            mCydeRioApp.ShowIFramePanelDelegate = CreateAndShowIFramePanel;
            mCydeRioApp.HideIFramePanelDelegate = HideIFramePanel;
            mCydeRioApp.ShowStoreListPanel = CreateAndShowStoreListPanel;
            mCydeRioApp.ShowPurchasePanelDelegate = CreateAndShowStorePurchasePanel;
            mCydeRioApp.ShowUserMessagePanelDelegate = CreateAndShowUserMessagePanel;
            mCydeRioApp.ShowCustomPanelDelegate = CreateAndShowCustomPanel;
            

            //Content, ContentIterator, ContentList, and ContentCreate
            mCydeRioApp.ShowContentPanelDelegate = CreateAndShowContentPanel;
            mCydeRioApp.ShowContentIteratorPanelDelegate = CreateAndShowContentIteratorPanel;
            mCydeRioApp.ShowCreateContentPanelDelegate = CreateAndShowContentCreatePanel;
            mCydeRioApp.ShowContentListPanelDelegate = CreateAndShowContentListPanel;

            //Messaging HUB/Panels
            mCydeRioApp.GetSortListDelegate = GetSortListDelegate;
            mCydeRioApp.ProcessMessageDelegate = ProcessMessageDelegate;

            mCydeRioApp.ShowNavigationPanel = showHUD;
            mCydeRioApp.HideNavigationPanel = hideHUD;


            // All delegates are assigned by this point, so anything Init triggers can already
            // reach this activity's panel methods.
            mCydeRioApp.Init();

            // Subscribed after Init, using whatever currentUser the app object holds at that
            // moment.
            mCydeRioApp.currentUser.onUserLogOut += OnUserLoggedOut;
            mCydeRioApp.currentUser.onUserLogIn += OnUserLoggedIn;

            // Last step of setup; subclasses can rely on mCydeRioApp being initialised here.
            OnAppCreated();
        }

        protected virtual void OnUserLoggedOut(CydeRio.Core.User aUser)
        {

        }
        protected virtual void OnUserLoggedIn(CydeRio.Core.User aUser)
        {

        }

        /// <summary>
        /// These panel and sort-list hooks return null or do nothing; subclasses override the ones
        /// their app needs.
        /// </summary>
        public virtual IFeaturedPanel CreateAndShowFeaturedPanel()
        {
            return null;
        }

        public virtual IContentPanel CreateAndShowContentPanel(List<string> aBuckets, List<string> aTags, Content aContent)
        {
            return null;
        }
        public virtual ICustomPanel CreateAndShowCustomPanel(string aOptionA, string aOptionB, System.Collections.Specialized.NameValueCollection lastParams)
        {
            return null;
        }

        public virtual IContentIteratorPanel CreateAndShowContentIteratorPanel(ContentIterator aIterator)
        {
            return null;
        }
        public virtual ICreateContentPanel CreateAndShowContentCreatePanel(List<string> aBuckets, List<string> aTags)
        {
            return null;
        }
        public virtual IContentListPanel CreateAndShowContentListPanel(List<string> aBuckets, List<string> aTags, string aCacheKey)
        {
            return null;
        }

        public virtual System.Collections.Generic.List<SortType> GetHistorySortListDelegate()
        {
            return null;
        }
        public virtual System.Collections.Generic.List<SortType> GetQuestionsSortListDelegate()
        {
            return null;
        }

		public virtual System.Collections.Generic.List<SortType> GetSortListDelegate(System.Collections.Generic.List<string> aBuckets, System.Collections.Generic.List<string> aTags)
		{
			return null;
		}


		public virtual void ProcessMessageDelegate(System.Collections.Generic.List<CydeRio.Core.UserMessage> aMessages)
		{

		}

        public virtual void OnAppCreated()
        {

        }

        /// <summary>
        /// The hub itself acts as the IHud, so the app's ShowHudPanelDelegate gets this activity
        /// back.
        /// </summary>
        private IHud  CreateAndShowTopNav()
        {
            return this;
        }

        /// <summary>
        /// The account-created award type returns early; for other types the base version also does
        /// nothing.
        /// </summary>
        protected virtual void OnPointsAward(User aUser, int aPointsAward, int aType)
        {
            if (aType == (int)Stats.Type.AccountCreated)
            {
                return;
            }
        }

        protected virtual IStoreListPanel CreateAndShowStoreListPanel()
        {
            return null;
        }

        /// <summary>
        /// Throws until a subclass overrides it, so the app's notifications-panel delegate fails on
        /// the base class.
        /// </summary>
        protected virtual IViewMyNotificationsPanel CreateAndShowNotificationsPanel()
        {

            throw new Exception("You need to override this and pass in set options with a notifications base cell now!");
			
        }

        /// <summary>
        /// Unlike the overlay panels, the account panel becomes the main page through ChangePage,
        /// with the page-change animations and delete handling.
        /// </summary>
        protected virtual IUpdateUserPanel CreateAndShowAccountPanel()
        {
            string key = "MyAccountPanel";
            View MyAccountPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.MyAccountPanel));
            // The key doubles as the page id, so ChangePage keeps the activity alive if the
            // account panel replaces itself.
            ChangePage(MyAccountPanel, key);
            CydeRio.UI.CoreV5.MyAccountPanel MyAccountPanelActivity = (CydeRio.UI.CoreV5.MyAccountPanel)(this.LocalActivityManager.GetActivity(key));
            MyAccountPanelActivity.SetContentView(Resource.Layout.MyAccountPanel);


            return MyAccountPanelActivity;
        }

        protected virtual ILevelUpPanel CreateAndShowLevelUpPanel()
        {
            return null;
        }

        /// <summary>
        /// Pattern shared by the overlay panels: start or reuse the keyed local activity, take its
        /// decor view, set the layout on the activity, then show the view in the hover layer on the
        /// UI thread and return the activity as the panel interface.
        /// </summary>
        protected virtual ILoadingPanel CreateAndShowLoadingPanel()
        {
            string key = "LoadingPanel";
            View LoadingPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.LoadingPanel));

            CydeRio.UI.CoreV5.LoadingPanel LoadingPanelActivity = (CydeRio.UI.CoreV5.LoadingPanel)(this.LocalActivityManager.GetActivity(key));
            LoadingPanelActivity.SetContentView(Resource.Layout.LoadingPanel);

            // Only the hover insertion is posted to the UI thread; starting the activity and
            // SetContentView run on the calling thread.
            this.RunOnUiThread(() =>
            {
                ShowMessage(LoadingPanel);
            });

            return LoadingPanelActivity;
        }
        protected virtual IUserMessagePanel CreateAndShowUserMessagePanel(UserMessage u)
        {
            string key = "UserMessagePanel";
            View UserMessagePanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.UserMessagePanel));

            CydeRio.UI.CoreV5.UserMessagePanel UserMessagePanelActivity = (CydeRio.UI.CoreV5.UserMessagePanel)(this.LocalActivityManager.GetActivity(key));
            UserMessagePanelActivity.SetContentView(Resource.Layout.UserMessagePanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(UserMessagePanel);
            });

            return UserMessagePanelActivity;
        }

        protected virtual IStorePurchasePanel CreateAndShowStorePurchasePanel()
        {
            return null;
        }
        protected virtual ILoginPanel CreateAndShowLoginPanel()
        {
            string key = "LoginPanel";
            View LoginPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.LoginPanel));

            CydeRio.UI.CoreV5.LoginPanel LoginPanelActivity = (CydeRio.UI.CoreV5.LoginPanel)(this.LocalActivityManager.GetActivity(key));
            LoginPanelActivity.SetContentView(Resource.Layout.LoginPanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(LoginPanel);
            });

            return LoginPanelActivity;
        }

        /// <summary>
        /// Stores the result of CreateAndShowBadgeViewPanel, which is the already open badge panel
        /// if there is one.
        /// </summary>
        public virtual void LoadAndShowBadge(int aBadge)
        {
            mBadgePanelActivity = CreateAndShowBadgeViewPanel(aBadge);
        }

        /// <summary>
        /// At most one badge panel is open: while mBadgePanelActivity is set, the existing panel is
        /// returned and aBadge is ignored.
        /// </summary>
        public virtual BadgePanel CreateAndShowBadgeViewPanel(int aBadge)
        {
            if (mBadgePanelActivity != null)
                return mBadgePanelActivity;

            string key = "BadgePanel";
            View BadgePanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.BadgePanel));

            CydeRio.UI.CoreV5.BadgePanel BadgePanelActivity = (CydeRio.UI.CoreV5.BadgePanel)(this.LocalActivityManager.GetActivity(key));
            BadgePanelActivity.SetContentView(Resource.Layout.BadgePanel);
            BadgePanelActivity.SetBadgeId(aBadge);
            // The close handler clears the field so the next call creates and shows a fresh panel.
            BadgePanelActivity.onClose += OnBadgeViewPanelClosed;
            mBadgePanelActivity = BadgePanelActivity;

            this.RunOnUiThread(() =>
            {
                ShowMessage(BadgePanel);
            });

            return BadgePanelActivity;
        }

        /// <summary>
        /// Unsubscribes before clearing the field so a later panel does not run this handler twice.
        /// </summary>
        protected void OnBadgeViewPanelClosed()
        {
            mBadgePanelActivity.onClose -= OnBadgeViewPanelClosed;
            mBadgePanelActivity = null;
        }
            
        protected virtual IIframePanel CreateAndShowIFramePanel()
        {
            string key = "IFramePanel";
            View IFramePanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.IFramePanel));

            CydeRio.UI.CoreV5.IFramePanel IFramePanelActivity = (CydeRio.UI.CoreV5.IFramePanel)(this.LocalActivityManager.GetActivity(key));
            IFramePanelActivity.SetContentView(Resource.Layout.IFramePanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(IFramePanel);
            });

            return IFramePanelActivity;
        }

        /// <summary>
        /// Throws until overridden, so the help-panel delegate fails on the base class.
        /// </summary>
        protected virtual IHelpPanel CreateAndShowHelpPanel()
        {
            throw new Exception("Yo gotta override this in your ProjectMainActivity!");
        }
        protected virtual IViewUserPanel CreateAndShowViewUserPanel()
        {
            string key = "ViewUserPanel";
            View ViewUserPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.ViewUserPanel));

            CydeRio.UI.CoreV5.ViewUserPanel ViewUserPanelActivity = (CydeRio.UI.CoreV5.ViewUserPanel)(this.LocalActivityManager.GetActivity(key));
            ViewUserPanelActivity.SetContentView(Resource.Layout.ViewUserPanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(ViewUserPanel);
            });

            return ViewUserPanelActivity;
        }
        protected virtual IRegisterPanel CreateAndShowRegisterPanel()
        {
            string key = "RegisterPanel";
            View RegisterPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.RegisterPanel));

            CydeRio.UI.CoreV5.RegisterPanel RegisterPanelActivity = (CydeRio.UI.CoreV5.RegisterPanel)(this.LocalActivityManager.GetActivity(key));
            RegisterPanelActivity.SetContentView(Resource.Layout.RegisterPanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(RegisterPanel);
            });

            return RegisterPanelActivity;
        }

        protected virtual IForgotPasswordPanel CreateAndShowForgotPasswordPanel()
        {
            string key = "ForgotPasswordPanel";
            View ForgotPasswordPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.ForgotPasswordPanel));

            CydeRio.UI.CoreV5.ForgotPasswordPanel ForgotPasswordPanelActivity = (CydeRio.UI.CoreV5.ForgotPasswordPanel)(this.LocalActivityManager.GetActivity(key));
            ForgotPasswordPanelActivity.SetContentView(Resource.Layout.ForgotPasswordPanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(ForgotPasswordPanel);
            });

            return ForgotPasswordPanelActivity;
        }

        //Convenience method,.
        public virtual View GetViewFromIntent(string aClassName, Type aType)
        {
            // Uses the running activity's own Intent when one exists under the key, otherwise a
            // new Intent for the type with ClearTop, then starts it under the key and returns the
            // window's decor view.
            Intent intent = null;
            // The key is the LocalActivityManager id, so every panel type keeps one activity slot.
            if (this.LocalActivityManager.GetActivity(aClassName) != null)
            {
                intent = this.LocalActivityManager.GetActivity(aClassName).Intent;
            }
            else
            {
                intent = new Intent(this, aType).AddFlags(ActivityFlags.ClearTop);
            }

            // DecorView is the embedded activity's top-level view; callers add it to the hover
            // layer or the page container.
            View panel = this.LocalActivityManager.StartActivity(aClassName, intent).DecorView;

            if (RunningActivities == null)
                RunningActivities = new Dictionary<View, Activity>();

            // The first activity recorded for a view is kept; an existing entry is not replaced.
            if (!RunningActivities.ContainsKey(panel))
            {
                RunningActivities[panel] = this.LocalActivityManager.GetActivity(aClassName);
            }

            return panel;
        }

        /// <summary>
        /// Hides the loading panel with the loading slide-out animation instead of the default
        /// scale-out; both end in the same hover sweep.
        /// </summary>
        protected virtual void HideLoadingPanel(ILoadingPanel aLoadingPanel)
        {
            this.RunOnUiThread(() =>
            {
                if (aLoadingPanel != null && (Activity)aLoadingPanel != null)
                {
                    // Only the panel's upperView is animated and tagged; the hover child that
                    // contains it is removed later by the sweep handler.
                    HidePanel(((Activity)aLoadingPanel).FindViewById<View>(Resource.Id.upperView), _loadingOut);
                }
            });
        }

        /// <summary>
        /// Each of these hide delegates casts its panel to an Activity, finds the upperView and
        /// hides it with the default scale-out on the UI thread.
        /// </summary>
        protected virtual void HideLevelUpPanel(ILevelUpPanel aPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }
            

        protected virtual void HideIFramePanel(IIframePanel aPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }

        protected virtual void HideLoginPanel(ILoginPanel aLoginPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aLoginPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }
        protected virtual void HidePurchasePanel(IStorePurchasePanel aPurchasePanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aPurchasePanel).FindViewById<View>(Resource.Id.upperView));
            });
        }

        protected virtual void HideHelpPanel(IHelpPanel aHelpPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aHelpPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }

        protected virtual void HideUserPanel(IViewUserPanel aViewUserPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aViewUserPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }
        protected virtual void HideRegisterPanel(IRegisterPanel aRegisterPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aRegisterPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }
        protected virtual void HideForgotPasswordPanel(IForgotPasswordPanel aPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }

        protected virtual void HideUserMessagePanel(IUserMessagePanel aPanel)
        {
            this.RunOnUiThread(() =>
            {
                HidePanel(((Activity)aPanel).FindViewById<View>(Resource.Id.upperView));
            });
        }

        /// <summary>
        /// Removes every stale child, marks the current page as outgoing and starts its
        /// translate-out, then puts the new page in full size and starts its translate-in. The
        /// outgoing page is destroyed later by the translate-out end handler unless the keys match.
        /// </summary>
        public virtual void ChangePage (View newPage, string newPageId)
        {
            // Keeps only the new page and the page still on screen; older pages whose delete never
            // ran are dropped here.
            for (int i = 0; i < _relativeLayoutForSubviews.ChildCount; i++)
            {
                if (_relativeLayoutForSubviews.GetChildAt(i) != newPage && _relativeLayoutForSubviews.GetChildAt(i) != _currentPage)
                {
                    _relativeLayoutForSubviews.RemoveViewAt(i);
                    // Removing shifts the remaining children down, so the scan restarts from index
                    // 0; the loop's increment turns -1 into 0.
                    i = -1;
                }
            }

            // On the first page change there is no current page, so nothing animates out or gets
            // deleted.
            if (_currentPage != null)
            {
                _pageToDeleteId = _currentPageId;
                _pageToDelete = _currentPage;
                _pageToDelete.StartAnimation(_animationTranslateOut);
                if ((RunningActivities != null) && RunningActivities.ContainsKey (_currentPage))
                {
                    RunningActivities.Remove (_currentPage);
                }
            }

            // Example: replacing the account page with itself gives equal ids, _shouldDelete is
            // false, and the shared activity survives the delete timer.
            _shouldDelete = (newPageId != _pageToDeleteId);

            _currentPage = newPage;
            _currentPageId = newPageId;
			
            // Full-size params replace whatever the view had in its previous parent.
            _currentPage.LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);

            // A view can only have one parent, so it is detached from any earlier container before
            // AddView.
            if (_currentPage.Parent != null)
            {
                _relativeLayoutForSubviews.RemoveView(_currentPage);
            }
            _relativeLayoutForSubviews.AddView(_currentPage);

            _currentPage.StartAnimation(_animationTranslateIn);
        }

        /// <summary>
        /// Starts the menu activity under a fixed key, puts its decor view as the only child of the
        /// menu layout, and keeps the activity in mHud as the IMenu returned to the app.
        /// </summary>
        private IMenu CreateAndAddHud()
        {
            View panel = this.LocalActivityManager.StartActivity("HudActivity", new Intent(this, typeof(HudActivity)).AddFlags(ActivityFlags.ClearTop)).DecorView;
            _linearLayoutMenu.RemoveAllViews();
            _linearLayoutMenu.AddView(panel);

            mHud = (HudActivity)(this.LocalActivityManager.GetActivity("HudActivity"));

            return mHud;
        }

        /// <summary>
        /// Uses the scale-out animation, whose end handler runs the hover sweep.
        /// </summary>
        public virtual void HidePanel(View view)
        {
            HidePanel(view, _animationScaleOut);
        }

        /// <summary>
        /// Drops the view from the activity map and from the hover layer when it is a direct child
        /// there, tags it for the sweep, and starts the exit animation.
        /// </summary>
        public virtual void HidePanel(View view, Animation a)
        {
            if (RunningActivities.ContainsKey(view))
            {
                RunningActivities.Remove(view);
            }

            // Panels pass their inner upperView, which is usually not a direct hover child, so in
            // that case the removal is left to the sweep.
            if (_relativeLayoutHover.IndexOfChild(view) >= 0)
                _relativeLayoutHover.RemoveView(view);

            this.KeyboardDown();

            // This tag marks the view for _animationScaleOut_AnimationEnd, which hides and removes
            // every hover child whose upperView carries it.
            view.Tag = "100";
            view.StartAnimation(a);
        }

        /// <summary>
        /// True when the view's grandparent is the hover layer; a view without a parent throws on
        /// the Parent.Parent access.
        /// </summary>
        public bool IsShowAsMessage(View aView)
        {
            return (aView.Parent.Parent == _relativeLayoutHover);
        }

        public virtual void ShowMessage(View messageView)
        {
            ShowMessage(messageView, _animationScaleIn);
        }

        /// <summary>
        /// Adds the panel to the hover layer full size, makes the layer visible and enabled, gives
        /// the panel's upperView a do-nothing click handler so taps on it do not reach views
        /// behind, and starts the entry animation.
        /// </summary>
        public virtual void ShowMessage(View messageView, Animation a)
        {
            this.KeyboardDown();

            RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
            messageView.LayoutParameters = p;
            // Prevents adding a view that is already in the hover layer a second time.
            if (messageView.Parent != _relativeLayoutHover) 
                _relativeLayoutHover.AddView(messageView);

            _relativeLayoutHover.Visibility = ViewStates.Visible;
            _relativeLayoutHover.Clickable = false;
            _relativeLayoutHover.Enabled = true;

            try
            {
                // Falls back to a view tagged "-1" when there is no upperView; if that view is not
                // a LinearLayout the cast throws and the catch below skips the click guard.
                LinearLayout item = messageView.FindViewById<LinearLayout>(Resource.Id.upperView);

                if(item == null)
                {
                    item = (LinearLayout)messageView.FindViewWithTag("-1");
                } 
                     


                if (item != null)
                {
                    // Registering a click handler makes the view clickable, which is what stops
                    // the tap from falling through. Every call adds another handler.
                    item.Click += delegate {
                        Console.WriteLine("Preventing Background Click!");
                    };
                }
            }
            catch(Exception e)
            {
                
            }


            messageView.StartAnimation(a);
        }

        /// <summary>
        /// Same as ShowMessage but without the click guard on the panel, so taps outside the
        /// panel's own clickable views can reach what is underneath.
        /// </summary>
        public virtual void ShowMessageClickThrough(View messageView, Animation a)
        {
            this.KeyboardDown();

            RelativeLayout.LayoutParams p = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);
            messageView.LayoutParameters = p;
            if (messageView.Parent != _relativeLayoutHover)
                _relativeLayoutHover.AddView(messageView);

            _relativeLayoutHover.Visibility = ViewStates.Visible;
            _relativeLayoutHover.Clickable = false;
            _relativeLayoutHover.Enabled = true;

            messageView.StartAnimation(a);
        }

        public void HideMessageIfShowing(Type messageType)
        {

        }

        public virtual void ShowRewards(View messageView)
        {
        }


        /// <summary>
        /// Scrolls to the menu width, the position PrepareControls starts in; showHUD scrolls back
        /// to 0 to reveal the whole menu.
        /// </summary>
        protected virtual void hideHUD()
        {
			_scrollViewMain.SmoothScrollTo(_linearLayoutMenu.Width, 0);
        }
            

        protected virtual void showHUD()
        {
			_scrollViewMain.SmoothScrollTo(0, 0);
        }

        /// <summary>
        /// Raises the matching event only when it has subscribers.
        /// </summary>
        protected virtual void textViewAlert_Click (object sender, EventArgs e)
        {
            if (onNotifications != null)
            {
                onNotifications ();
            }
        }
        protected virtual void textViewHome_Click(object sender, EventArgs e)
        {
            if (onHome != null)
            {
                onHome();
            }
        }
			

        /// <summary>
        /// Hides the outgoing page right away, then 100 ms later, on the UI thread, cleans it up,
        /// disposes it and destroys its local activity when _shouldDelete allows; exceptions thrown
        /// while scheduling are swallowed.
        /// </summary>
        protected virtual void _animationTranslateOut_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            try
            {
                if (_pageToDelete != null )
                {
                _pageToDelete.Visibility = ViewStates.Gone;

                // The timer is kept in a field so it is not collected before it fires.
                timerToDelete = new Timer(obj =>
                {   
                    RunOnUiThread(() =>
                    {
                        
                        // Checked again when the timer fires, since a further ChangePage in the
                        // meantime may have changed both fields.
                        if (_pageToDelete != null && _shouldDelete)
                        {

                                //IF yes, tell the Context to clean it's local objects in preparation for deallocation.
                                if (_pageToDelete.Context is ICleanable)
                                {
                                    ((ICleanable)(_pageToDelete.Context)).CleanForDestruction();
                                }

                                _pageToDelete.Visibility = ViewStates.Gone;
                                _pageToDelete.Dispose();
                                // true asks the manager to finish the activity as well as remove
                                // it.
                                this.LocalActivityManager.DestroyActivity(_pageToDeleteId, true);
                        }
                    });

                }, null, 100, System.Threading.Timeout.Infinite);
                }
            }catch(Exception e2){}
        }

        /// <summary>
        /// Closes the menu once a new page has slid in.
        /// </summary>
        protected virtual void _animationTranslateIn_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            _scrollViewMain.ScrollTo(_linearLayoutMenu.Width, 0);
        }

        /// <summary>
        /// The rewards view plays its out animation immediately after the in animation ends.
        /// </summary>
        protected virtual void _animationRewardsIn_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            _currentRewardsView.StartAnimation(_rewardsOutAnim);
        }

        protected virtual void _animationBounce_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            _linearLayoutNotifications.StartAnimation(_notificationBounceOut);
        }

        /// <summary>
        /// Removes the rewards view, hides the rewards layout and clears the field.
        /// </summary>
        protected virtual void _animationRewardsOut_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            _linearLayoutRewards.RemoveView(_currentRewardsView);
            _linearLayoutRewards.Visibility = ViewStates.Gone;
            _currentRewardsView = null;
        }

        /// <summary>
        /// Hides every hover panel whose upperView is tagged "100" at once, then after 100 ms
        /// removes those panels and hides the hover layer if it is empty.
        /// </summary>
        protected virtual void _animationScaleOut_AnimationEnd(object sender, Animation.AnimationEndEventArgs e)
        {
            for (int i = 0; i < this._relativeLayoutHover.ChildCount; i++)
            {
                View animatingOutView = this._relativeLayoutHover.GetChildAt(i).FindViewById<View>(Resource.Id.upperView);
                if ((animatingOutView != null) && (animatingOutView.Tag != null) && (animatingOutView.Tag.ToString() == "100"))
                {
                    animatingOutView.Visibility = ViewStates.Gone;
                }
            }

            // Stored in a field so the timer stays alive until it fires.
            timerToAnimate = new Timer(obj =>
            {
                this.RunOnUiThread(() =>
                {
                    // Collected first and removed afterwards, because removing inside the index
                    // loop would shift the indices being walked.
                    List<View> viewsToRemove = new List<View>();
                    for (int i = 0; i < this._relativeLayoutHover.ChildCount; i++)
                    {
                        View animatingOutView = this._relativeLayoutHover.GetChildAt(i).FindViewById<View>(Resource.Id.upperView);
                        if ((animatingOutView != null) && (animatingOutView.Tag != null) && (animatingOutView.Tag.ToString() == "100"))
                        {
                            viewsToRemove.Add(this._relativeLayoutHover.GetChildAt(i));

                        }
                    }

                    foreach (View viewsToRemoveItem in viewsToRemove)
                    {
                        RunOnUiThread(() => { this._relativeLayoutHover.RemoveView(viewsToRemoveItem); });

                    }

                    // Hiding the empty layer lets touches reach the page beneath again.
                    if (this._relativeLayoutHover.ChildCount == 0)
                    {
                        _relativeLayoutHover.Visibility = ViewStates.Gone;
                    }
                });
            }, null, 100, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Raises onShowMenu without a null check, so a subscriber must exist before the button is
        /// tapped.
        /// </summary>
        protected virtual void imageViewButtonMenu_Click (object sender, EventArgs e)
        {
            this.KeyboardDown();
            onShowMenu ();
        }

        protected virtual void textViewButtonBack_Click (object sender, EventArgs e)
        {
            this.KeyboardDown();
            onBack ();
        }

        /// <summary>
        /// On finger up, snaps the drawer open or closed based on how far it was dragged; all other
        /// touch actions are left unhandled so normal scrolling continues.
        /// </summary>
        protected virtual void _scrollViewMain_Touch(object sender, View.TouchEventArgs e)
        {
            //Sort of a hack to snap the scrolling to either open or closed depending on how far they scroll.
            switch (e.Event.ActionMasked)
            {
                case MotionEventActions.Up:

                    Console.WriteLine(_scrollViewMain.ScrollX.ToString() + ":" + 
                                      ((this.WindowManager.DefaultDisplay.Width + _linearLayoutMenu.Width) / 3).ToString());

                    if(!mCydeRioApp.navigationShowing)
                    {
                        // Closed state example: display 1080 and menu 842 give (1080 + 842) / 4 =
                        // 480, so releasing at ScrollX 480 or less raises onShowMenu; anything
                        // more scrolls back to 842.
                        if (_scrollViewMain.ScrollX <= (this.WindowManager.DefaultDisplay.Width + _linearLayoutMenu.Width) / 4)
                        {
                            onShowMenu();
                        }
                        else
                        {
                            _scrollViewMain.SmoothScrollTo(_linearLayoutMenu.Width, 0);
                        }

                    }
                    else
                    {
                        // Open state example: 842 / 6 = 140, so releasing at ScrollX 140 or more
                        // raises onShowMenu, and less snaps back to 0.
                        if (_scrollViewMain.ScrollX >= _linearLayoutMenu.Width / 6)
                        {
                            onShowMenu();
                        }
                        else
                        {
                            _scrollViewMain.SmoothScrollTo(0, 0);
                        }
                    }



                    // Marking Up handled stops the scroll view's own fling from fighting the snap.
                    e.Handled = true;

                    break;
                default:
                    e.Handled = false;
                    break;
            }

        }



        /// <summary>
        /// Posted to the UI thread because the app object may call it from other threads.
        /// </summary>
        public virtual void SetSection (string aString)
        {
            this.RunOnUiThread(() =>
            {
                TextView titleText = FindViewById<TextView>(Resource.Id.textViewSection);
                titleText.Text = aString;
            });
        }

        public virtual void SetSpannableSection(Android.Text.SpannableString aString)
		{
			this.RunOnUiThread(() =>
			  {
				  TextView titleText = FindViewById<TextView>(Resource.Id.textViewSection);
				  titleText.TextFormatted = aString;
			  });
		}

        /// <summary>
        /// Dims the back image to 0.1 alpha rather than hiding it, so the layout does not shift;
        /// the back click handler sits on a separate layout and is not changed.
        /// </summary>
        public virtual void ShowBackButton (bool aVisible)
        {
            if (aVisible)
            {
                _imageViewBack.Alpha = 1.0f;
            }
            else
            {
                _imageViewBack.Alpha = .1f;
            }
        }

        /// <summary>
        /// Subscribes to the user's notification and coin events, then refreshes the badge
        /// immediately so it is correct before the first change.
        /// </summary>
        public virtual void SetUser (User aUser)
        {
            mUser = aUser;
            mUser.onNotificationsChanged += OnNotificationsChanged;
            this.OnNotificationsChanged(aUser);
            mUser.onCoinsAward += OnPointsAward;


        }
        public void checkMessage(Intent intent)
        {
        }

        /// <summary>
        /// The service extension is kept in a field; registration reports back through a new
        /// PushwooshRegistrationListener.
        /// </summary>
        protected virtual void RegisterForPushNotifications()
        {
            mMessageReceiver = new PushwooshServiceExtension();
            mPushManager = PushNotificationsManager.Instance;
            mPushManager.RegisterForPushNotifications(new PushwooshRegistrationListener());

        
        }

        /// <summary>
        /// Forwards the registration id only once the app object exists; earlier calls are dropped.
        /// </summary>
        public void doOnRegistered(string registrationId)
        {
            if (mCydeRioApp != null)
            {
                mCydeRioApp.RegisterDevice(registrationId);
            }
            
        }

        public void doOnRegisteredError(string errorId)
        {
            Console.WriteLine("doOnRegisteredError!" + errorId);

        }

        public void doOnUnregistered(string registrationId)
        {
            Console.WriteLine("doOnUnregistered!");

        }

        public void doOnUnregisteredError(string errorId)
        {
            Console.WriteLine("doOnUnregisteredError!");

        }

        /// <summary>
        /// Marks the app to open on notifications, parses the message as JSON and, when its "u"
        /// field holds a JSON string with a url, stores that url and offers a dialog to open it.
        /// The app is then told a notification arrived in every case.
        /// </summary>
        public void doOnMessageReceive(string message)
        {
            Console.WriteLine(message);
            CydeRio_App.OPENTONOTIFICATIONS = true;
            // A message that is not valid JSON makes JObject.Parse throw, and nothing here catches
            // it.
            JObject popupObject = JObject.Parse(message);
            string aTitle = (string)popupObject["title"];
            if (popupObject["u"] != null)
            {
                // "u" carries the custom data as a JSON string, so it is parsed a second time.
                JObject lCustomData = JObject.Parse((string)popupObject["u"]);
                if (lCustomData["url"] != null)
                {
                    // The url is kept in the default shared preferences under "url", in addition
                    // to Config.APP_CUSTOMURL.
                    ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
                    editor.PutString("url", (string)lCustomData["url"]);
                    editor.Apply();
                    string final = (string)lCustomData["url"];
                    Config.APP_CUSTOMURL = (string)lCustomData["url"];
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("View Notification?");
                    alert.SetMessage(message);
                    // Accepting navigates and clears the pending custom URL so it is not applied
                    // again; "Not Now" leaves it set.
                    alert.SetPositiveButton("Yes", (zsender, args) =>
                    {
                        CydeRio_App.INSTANCE.NavigateToUrl(final);
                        Config.APP_CUSTOMURL = null;
                    });
                    alert.SetNegativeButton("Not Now", (zsender, args) =>
                    {

                    });

                    Dialog dialog = alert.Create();
                    dialog.Show();
                    // Reported right after the dialog is shown, without waiting for the user's
                    // choice.
                    if (mCydeRioApp != null)
                    {
                        mCydeRioApp.OnReceivedRemoteUrl(final);
                    }

                }
            }


            if (mCydeRioApp != null)
            {
                mCydeRioApp.OnReceivedNotification(null);
            }
        }

        /// <summary>
        /// Shows a yes/no dialog with caller-supplied texts; yes navigates to aUrl and clears the
        /// pending custom URL, no just closes the dialog.
        /// </summary>
        public virtual void OnShowMessagePopup(string aTitle, string aMessage, string aYes, string aNo, string aUrl)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(aTitle);
            alert.SetMessage(aMessage);
            alert.SetPositiveButton(aYes, (zsender, args) =>
            {

                CydeRio_App.INSTANCE.NavigateToUrl(aUrl);
                Config.APP_CUSTOMURL = null;
            });
            alert.SetNegativeButton(aNo, (zsender, args) =>
            {

            });

            Dialog dialog = alert.Create();
            dialog.Show();

        }
        void resetIntentValues()
        {
            Intent mainAppIntent = Intent;
            Intent = mainAppIntent;
        }

        public void unregisterReceivers()
        {
        }

        /// <summary>
        /// Re-reads any launch URL, raises onAppResumed, and lets the app object react to the
        /// return only once it reports itself launched.
        /// </summary>
        protected override void OnResume ()
        {
            base.OnResume();

            Console.WriteLine ("On Resume!!!");
            // Runs on every resume, not just the first, so a new notification_url or navigate
            // value is picked up each time.
            SetAppCustomUrl ();


            if (onAppResumed != null)
            {
                onAppResumed();
            }


            // The launched check keeps OnReturnToApp from running on the first resume after
            // OnCreate.
            if ((mCydeRioApp != null) && (mCydeRioApp.launched))
            {
                mCydeRioApp.OnReturnToApp();
            }
        }

        /// <summary>
        /// Subscribers hear about the pause before base.OnPause runs.
        /// </summary>
        protected override void OnPause ()
        {
			this.unregisterReceivers();

            if (onAppPaused != null)
            {
                onAppPaused();
            }
            base.OnPause ();

        }

        /// <summary>
        /// Hands the new Intent to both launch hooks; the activity's Intent property itself is not
        /// replaced here.
        /// </summary>
        protected override void OnNewIntent(Intent incoming)
        {
            CheckWasLaunchedFromUrl(incoming);
            this.checkMessage(incoming);
        }

        /// <summary>
        /// Takes the photo at once when the camera is already allowed; otherwise stores the caller
        /// for OnRequestPermissionsResult and either lets it show an explanation, passing it the
        /// permissions and request code, or requests the permissions directly.
        /// </summary>
        public void TryTakePhoto(IPhotoPicker caller)
        {
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) == Android.Content.PM.Permission.Granted)
            {
                caller.PerformTakePhoto();
                return;
            }

            // Stored before any request goes out so the result can reach this caller.
            PermissionRequester = caller;
            // When a rationale is due, the caller gets the permission list and request code so it
            // can make the request after its explanation.
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
            {
                caller.ShowExplanation("Permission Needed", "Allow Camera usage to take photo", PermissionsCamera, RequestCameraId);
            }
            else
            {
                ActivityCompat.RequestPermissions(MainActivity.INSTANCE, PermissionsCamera, RequestCameraId);
            }
        }

        /// <summary>
        /// Same flow as TryTakePhoto, gated on storage write permission and using the choose-photo
        /// request code.
        /// </summary>
        public void TryChoosePhoto(IPhotoPicker caller)
        {
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
            {
                caller.PerformChoosePhoto();
                return;
            }

            PermissionRequester = caller;
            if (ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.WriteExternalStorage))
            {
                caller.ShowExplanation("Permission Needed", "Allow file access to select photo", PermissionsWrite, RequestChoosePhotoId);
            }
            else
            {
                ActivityCompat.RequestPermissions(MainActivity.INSTANCE, PermissionsWrite, RequestChoosePhotoId);
            }
        }

        /// <summary>
        /// Lifecycle callbacks registered in OnCreate; every one of them is empty.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            
        }

        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {
            
        }

        public void OnActivityResumed(Activity activity)
        {
            
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            
        }

        public void OnActivityStarted(Activity activity)
        {
            
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }

        /// <summary>
        /// Gives the nested class a fixed Java class name so the push library can create it on the
        /// Android side.
        /// </summary>
        [Register("com/cyderio/exampleapp/PushwooshServiceExtension")]
        private class PushwooshServiceExtension : NotificationServiceExtension
        {
            /// <summary>
            /// Pulls a url out of the message's custom JSON, then either shows a "View Now?" dialog
            /// on the main thread or, when no hub is around, stores the url in
            /// Config.APP_CUSTOMURL. It returns true only when the app is in the foreground.
            /// </summary>
            protected override bool OnMessageReceived(PushMessage message)
            {
                string lUrl = "";
                // A missing or empty custom payload leaves the url empty, which later skips both
                // the dialog and the stored URL.
                if (message.CustomData != null && message.CustomData.Length > 0)
                {
                    JObject lCustomData = JObject.Parse(message.CustomData);
                    if (lCustomData != null && lCustomData["url"] != null)
                    {
                        lUrl = lCustomData["url"].ToString();
                    }
                }

                // The dialog path runs in the foreground or whenever ProjectMainActivity.PINSTANCE
                // is set, even in the background.
                if((IsAppOnForeground == true || ProjectMainActivity.PINSTANCE != null))
                {
                    // Posted to the main looper because push callbacks arrive off the UI thread
                    // and dialogs must be built there.
                    new Android.OS.Handler(this.ApplicationContext.MainLooper).Post(() =>
                    {
                        if (message.Header != null && lUrl != "")
                        {
                            
                            AlertDialog.Builder alert = new AlertDialog.Builder(MainActivity.INSTANCE);
                            alert.SetTitle("View Now?");

                            alert.SetMessage(message.Message);
                            alert.SetPositiveButton("Yes", (zsender, args) =>
                            {

                                CydeRio_App.INSTANCE.NavigateToUrl(lUrl);
                                Config.APP_CUSTOMURL = null;
                            });
                            alert.SetNegativeButton("Not Now", (zsender, args) =>
                            {

                            });

                            Dialog dialog = alert.Create();
                            dialog.Show();
                        }

                    });

                    // Outside the foreground this returns false even after the dialog was posted.
                    if (IsAppOnForeground == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // Only a non-empty url overwrites the pending custom URL.
                    if (lUrl != "")
                    {
                        Config.APP_CUSTOMURL = lUrl;
                    }

                    return false;
                }
            }

            /// <summary>
            /// Runs the base behaviour for opening the app from the tapped notification, then
            /// records the message's url for the app to use.
            /// </summary>
            protected override void StartActivityForPushMessage(PushMessage message)
            {
                base.StartActivityForPushMessage(message);
                System.Console.WriteLine("PushwooshServiceExtension StartActivityForPushMessage: " + message.ToJson());

                HandlePush(message);
            }

            /// <summary>
            /// Returns at once on a null message; otherwise applies the same url extraction as
            /// OnMessageReceived and stores a non-empty url in Config.APP_CUSTOMURL.
            /// </summary>
            [Android.Support.Annotation.MainThread]
            private  void HandlePush(PushMessage message) {
                if (message ==null) return;

                System.Console.WriteLine("PushwooshServiceExtension HandlePush: " + message.ToJson());

                string lUrl = "";
                if (message.CustomData != null && message.CustomData.Length > 0)
                {
                    JObject lCustomData = JObject.Parse(message.CustomData);
                    if (lCustomData != null && lCustomData["url"] != null)
                    {
                        lUrl = lCustomData["url"].ToString();
                    }
                }

                if (lUrl != null && lUrl != "")
                {
                    Config.APP_CUSTOMURL = lUrl;
                }



            }
        }

        /// <summary>
        /// Receives the outcome of the push registration started in RegisterForPushNotifications.
        /// </summary>
        private class PushwooshRegistrationListener : Java.Lang.Object, ICallback
        {
            public void Process(Pushwoosh.Function.Result result)
            {
                // On success the result data is read as the hardware id string and only logged.
                if (result.IsSuccess)
                {
                    string hwid = (string)result.Data;
                    System.Console.WriteLine("PushwooshRegistrationListener success! " + hwid);
                    if (CydeRio_App.INSTANCE != null)
                    {
                        // The device is registered with null here, not with the returned id, and
                        // only when the app instance exists.
                        CydeRio_App.INSTANCE.RegisterDevice(null);
                    }
                } else
                {
                    Pushwoosh.Exception.PushwooshException exception = result.Exception.JavaCast<Pushwoosh.Exception.PushwooshException>();
                    System.Console.WriteLine("PushwooshRegistrationListener error! " + exception.Message);
                }
            }
        }
    }
}
