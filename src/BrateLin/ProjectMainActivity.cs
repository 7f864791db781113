/*
 * Hosts the app's panels inside one activity: each create-and-show override starts a panel
 * activity through ShowPage or a fixed popup key, sets its layout and options, and marks the
 * matching bottom navigation tab from the page's buckets. Popups (store item, help, radio player,
 * alarm) are built as views and shown or hidden on the UI thread. HidePanel redirects inner views
 * to their hover child's upperView before hiding. The static PINSTANCE, set first in OnCreate,
 * lets other panels such as BadgeListPanel call back into the hub, and BadgeListPanel loads badges
 * from the services into a list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Newtonsoft.Json;
using BrateLin.Activities;
using BrateLin.Adapters;
using CydeRio.Core;
using CydeRio.UI.CoreV5;

namespace BrateLin
{
    /// <summary>
    /// The app's hub: MainActivity with the project's panels behind each CydeRio_App delegate,
    /// the bottom navigation, the radio player, the daily alarm and the image and font settings.
    /// </summary>
    [Activity(Label = "myZALVALIN")]
    public class ProjectMainActivity : MainActivity
    {
        /// <summary>
        /// Set at the start of OnCreate and read by panels such as BadgeListPanel to call back into
        /// the hub; a later created hub replaces it.
        /// </summary>
        public static ProjectMainActivity PINSTANCE;

        /// <summary>
        /// Created in PrepareControls and null until then, which is why SelectBottomNavigation and
        /// OnRadioAlbumChanged check it.
        /// </summary>
        protected BottomNavigationCell _bottomNavigationCell;
        protected AlarmReceiver _alarmReceiver;

        /// <summary>
        /// The radio player is created on its first show and then kept; mRadioPlayerView is its
        /// root view, reused on every show and hide.
        /// </summary>
        protected RadioPlayerPanel mRadioPlayerPanel;
        protected View mRadioPlayerView;
        /// <summary>
        /// The alarm popup currently shown, or null; cleared when it is hidden.
        /// </summary>
        protected AlarmPanelActivity mAlarmPanelActivity;

        public BottomNavigationCell bottomNavigationCell
        {
            get { return _bottomNavigationCell; }
        }

        public AlarmReceiver alarmReceiver
        {
            get { return _alarmReceiver; }
        }

        /// <summary>The URL Picasso is given for an image field: null for none, absolute URLs as they are, else in the image bucket.</summary>
        public static string GetImageUrl(string aPath)
        {
            // Null or empty paths give null, so Picasso gets no URL for a missing image.
            if (string.IsNullOrEmpty(aPath))
            {
                return null;
            }

            if (aPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || aPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return aPath;
            }

            // Leading slashes are trimmed before joining: "/img/a.png" becomes
            // S3_IMAGEBUCKET_LOCATION + "img/a.png".
            return Config.S3_IMAGEBUCKET_LOCATION + aPath.TrimStart('/');
        }

        protected override void OnCreate(Bundle aBundle)
        {
            // before base.OnCreate: SetApp and the panels it creates already use these
            PINSTANCE = this;

            FONT_REGULAR = Typeface.Create("sans-serif", TypefaceStyle.Normal);
            FONT_SEMIBOLD = Typeface.Create("sans-serif-medium", TypefaceStyle.Normal);
            FONT_BOLD = Typeface.Create(Typeface.Default, TypefaceStyle.Bold);

            _alarmReceiver = new AlarmReceiver();
            _alarmReceiver.SetContext(this);

            base.OnCreate(aBundle);
        }

        protected override void PrepareControls()
        {
            base.PrepareControls();

            // Runs after base.PrepareControls; until it has run, _bottomNavigationCell is null and
            // navigation updates are skipped.
            _bottomNavigationCell = new BottomNavigationCell(FindViewById(Resource.Id.bottomNavigationView), this);
        }

        protected override CydeRio.Core.CydeRio_App CreateApp()
        {
            return new Custom_App();
        }

        public override void OnAppCreated()
        {
            // Base first, so the null set below replaces whatever level-up delegate the base
            // assigned.
            base.OnAppCreated();

            // there is no level-up panel in the app: no level-up flow on a new rank
            mCydeRioApp.ShowLevelUpPanelDelegate = null;
        }

        public override List<SortType> GetSortListDelegate(List<string> aBuckets, List<string> aTags)
        {
            // The sort choices come entirely from Custom_App's singleton, given the same buckets
            // and tags.
            return Custom_App.CINSTANCE.GetSortListDelegate(aBuckets, aTags);
        }

        public override void ProcessMessageDelegate(List<UserMessage> aMessages)
        {
            // Each message is shown in list order; aMessages must not be null.
            foreach (UserMessage lMessage in aMessages)
            {
                mCydeRioApp.ShowUserMessage(lMessage);
            }
        }

        // MARK: Pages

        public override IFeaturedPanel CreateAndShowFeaturedPanel()
        {
            FeaturedPanelActivity FeaturedPanelActivity = ShowPage<FeaturedPanelActivity>();

            // The featured page passes null buckets to the navigation cell's SetPage.
            SelectBottomNavigation(null);

            return FeaturedPanelActivity;
        }

        public override IContentPanel CreateAndShowContentPanel(List<string> aBuckets, List<string> aTags, Content aContent)
        {
            // The layout is set right after the panel starts and before SetOptions, which picks
            // the header layout and its container.
            ExtendedContentThreadableActivity ContentPanelActivity = ShowPage<ExtendedContentThreadableActivity>();
            ContentPanelActivity.SetContentView(Resource.Layout.ThreadableListPanel);

            // The content's buckets win over aBuckets: with aBuckets null and a content whose
            // first bucket is BUCKET_SHAREWALL, the user-generated header is chosen.
            List<string> lBuckets = (aContent != null) ? aContent.BucketsToStringList() : aBuckets;
            if (lBuckets != null && lBuckets.Count > 0 && lBuckets[0] == Custom_App.BUCKET_SHAREWALL)
            {
                // a member's post: the user-generated header
                ContentPanelActivity.SetOptions(true, true, -1, Resource.Layout.ThreadableUserGenHeader, Resource.Id.fragmentContentPanelUserGen, 0, true);
            }
            else
            {
                ContentPanelActivity.SetOptions(true, true, -1, Resource.Layout.ThreadableContentHeader, Resource.Id.fragmentContentPanel, 0, true);
            }

            // The navigation prefers the caller's buckets and falls back to the content's; if both
            // are null it gets null.
            SelectBottomNavigation(aBuckets ?? lBuckets);

            return ContentPanelActivity;
        }

        public override IContentListPanel CreateAndShowContentListPanel(List<string> aBuckets, List<string> aTags, string aCacheKey)
        {
            // the search state gives no buckets: search in all of them
            bool lIsSearch = (aBuckets == null);
            // Null lists become empty ones, so the checks and SetListData below never see null.
            List<string> lBuckets = aBuckets ?? new List<string>();
            List<string> lTags = aTags ?? new List<string>();

            CustomContentListPanel ContentListPanelActivity = ShowPage<CustomContentListPanel>();
            ContentListPanelActivity.SetContentView(Resource.Layout.ContentListPanel);

            // Only the first bucket decides the share wall; a search has no buckets, so it is
            // never a share wall.
            bool lShareWall = (lBuckets.Count > 0 && lBuckets[0] == Custom_App.BUCKET_SHAREWALL);

            BaseCell lCell;
            // Search takes precedence over the share wall when choosing the cell.
            if (lIsSearch)
            {
                lCell = new SearchCell();
            }
            else if (lShareWall)
            {
                lCell = new CommunityCell();
            }
            else
            {
                lCell = new ContentCell();
            }

            ContentListPanelActivity.SetListData(lCell, lBuckets, lTags, aCacheKey);
            // The second and third options pass the share wall and search choices on to the panel.
            ContentListPanelActivity.SetOptions(false, lShareWall, lIsSearch);

            // A search leaves the current navigation tab unchanged.
            if (!lIsSearch)
            {
                SelectBottomNavigation(lBuckets);
            }

            return ContentListPanelActivity;
        }

        public override IContentIteratorPanel CreateAndShowContentIteratorPanel(ContentIterator aIterator)
        {
            CustomContentIteratorPanel ContentIteratorPanelActivity = ShowPage<CustomContentIteratorPanel>();
            ContentIteratorPanelActivity.SetContentView(Resource.Layout.ContentIteratorPanel);
            // Every iterator page uses challenge cells and marks the tracks tab, whatever the
            // iterator holds.
            ContentIteratorPanelActivity.SetOptions(new ChallengeCell());

            SelectBottomNavigation(new List<string> { Custom_App.BUCKET_TRACKS });

            return ContentIteratorPanelActivity;
        }

        public override ICreateContentPanel CreateAndShowContentCreatePanel(List<string> aBuckets, List<string> aTags)
        {
            // Null, empty or non-share-wall buckets take the generic panel; only a first bucket of
            // BUCKET_SHAREWALL reaches the custom panel below.
            if (aBuckets == null || aBuckets.Count == 0 || aBuckets[0] != Custom_App.BUCKET_SHAREWALL)
            {
                // any other bucket: the generic panel (title, description with #tags, an image)
                CydeRio.UI.CoreV5.ContentCreatePanel lPanel = ShowPage<CydeRio.UI.CoreV5.ContentCreatePanel>();
                // Options are set before the layout; ACTION_ADDSHARE is passed again on its own
                // after the list of three actions.
                lPanel.SetOptions(new List<string> { Custom_App.ACTION_COMPLETE.ToString(), Custom_App.ACTION_ADDSHARE.ToString(), Custom_App.ACTION_DISCUSS.ToString() }, Custom_App.ACTION_ADDSHARE, 2, null, aBuckets, aTags);
                lPanel.SetContentView(Resource.Layout.ContentCreatePanel);
                return lPanel;
            }

            // sets its own layout (ContentCreatePanelMainLayout) in OnCreate
            ContentCreatePanelActivity ContentCreatePanelActivity = ShowPage<ContentCreatePanelActivity>();

            // Here aBuckets always starts with BUCKET_SHAREWALL, so the bucket set is the share
            // wall.
            if (aBuckets != null && aBuckets.Count > 0)
            {
                ContentCreatePanelActivity.SetBucket(aBuckets[0]);
            }
            if (aTags != null && aTags.Count > 0)
            {
                // Tags are passed as one comma-joined string: ["a", "b"] becomes "a,b".
                ContentCreatePanelActivity.SetTags(String.Join(",", aTags));
            }

            return ContentCreatePanelActivity;
        }

        public override ICustomPanel CreateAndShowCustomPanel(string aOptionA, string aOptionB, NameValueCollection lastParams)
        {
            // Only the first option selects the page; aOptionB and lastParams are not used here.
            switch (aOptionA)
            {
                case Custom_App.CUSTOMURL_MEDITATE:
                    return CreateAndShowCustomWebviewPage<MeditatePanel>();

                case Custom_App.CUSTOMURL_MEDITATION_JOURNALS:
                    return CreateAndShowCustomWebviewPage<MeditateJournalPanel>();

                case Custom_App.CUSTOMURL_SHAKEITOUT:
                    // sets its own layout (activity_question) in OnCreate
                    return ShowPage<QuestionGeneratorActivity>();

                case Custom_App.CUSTOMURL_BADGES:
                    return ShowPage<BadgeListPanel>();

                case Custom_App.CUSTOMURL_LEADERBOARDS:
                {
                    List<Tag> lTags = GetMemberListTags();
                    // With no tags the leaderboard page is skipped and the plain web page is shown
                    // instead.
                    if (lTags.Count == 0)
                    {
                        break;
                    }

                    ViewUserListPanel ViewUserListPanelActivity = ShowPage<ViewUserListPanel>();
                    // the options first: its SetContentView builds the tag spinner from them
                    ViewUserListPanelActivity.SetOptions(new string[] { "Project.js" }, new string[] { "Project.css" }, "", lTags);
                    ViewUserListPanelActivity.SetContentView(Resource.Layout.ViewUserListPanel);
                    return ViewUserListPanelActivity;
                }

                // Asks the app for a login, then breaks out of the switch, so the plain web page
                // is shown as well.
                case "Login":
                    mCydeRioApp.RequireLogin();
                    break;
            }

            // LiveEvent, DailyVerse and any other option: a plain web page
            return CreateAndShowCustomWebviewPage<CustomWebviewPanel>();
        }

        protected virtual T CreateAndShowCustomWebviewPage<T>() where T : CustomWebviewPanel
        {
            T CustomPanelActivity = ShowPage<T>();
            CustomPanelActivity.SetContentView(Resource.Layout.CustomWebviewPanel);

            return CustomPanelActivity;
        }

        /// <summary>A page: the panel's activity started under its class name and shown in the page area.</summary>
        protected T ShowPage<T>() where T : Activity
        {
            // Keyed by class name, so every page of one panel type shares a key in the
            // LocalActivityManager; the cast throws if the activity under that key is of another
            // type.
            string key = typeof(T).Name;
            ChangePage(GetViewFromIntent(key, typeof(T)), key);
            return (T)(this.LocalActivityManager.GetActivity(key));
        }

        /// <summary>The tags the member list browses by: the topic tags (type 2), else all.</summary>
        protected virtual List<Tag> GetMemberListTags()
        {
            List<Tag> lTags = new List<Tag>();
            // With Config.TAGS null the list is empty, which makes the leaderboards option fall
            // back to the web page.
            if (Config.TAGS == null)
            {
                return lTags;
            }

            foreach (Tag lTag in Config.TAGS)
            {
                if (lTag.Type == 2)
                {
                    lTags.Add(lTag);
                }
            }

            // Example: tag types [1, 2, 2] give the two type-2 tags; types [1, 3] give both tags,
            // since none is type 2.
            if (lTags.Count == 0)
            {
                lTags.AddRange(Config.TAGS);
            }

            return lTags;
        }

        protected override IViewMyNotificationsPanel CreateAndShowNotificationsPanel()
        {
            CydeRio.UI.CoreV5.NotificationsListPanel NotificationsListPanelActivity = ShowPage<CydeRio.UI.CoreV5.NotificationsListPanel>();
            // Options are set before the layout, as in the other list pages.
            NotificationsListPanelActivity.SetOptions(new NotificationCell());
            NotificationsListPanelActivity.SetContentView(Resource.Layout.NotificationsListPanel);

            return NotificationsListPanelActivity;
        }

        protected override IStoreListPanel CreateAndShowStoreListPanel()
        {
            CydeRio.UI.CoreV5.StoreListPanel StoreListPanelActivity = ShowPage<CydeRio.UI.CoreV5.StoreListPanel>();
            StoreListPanelActivity.SetContentView(Resource.Layout.StoreListPanel);

            return StoreListPanelActivity;
        }

        // MARK: Popups

        protected override IStorePurchasePanel CreateAndShowStorePurchasePanel()
        {
            // Popups use a fixed key rather than ShowPage and appear through ShowMessage instead
            // of ChangePage; the view is built on the calling thread and only shown on the UI
            // thread.
            string key = "StoreItemPanel";
            View StoreItemPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.StoreItemPanel));
            CydeRio.UI.CoreV5.StoreItemPanel StoreItemPanelActivity = (CydeRio.UI.CoreV5.StoreItemPanel)(this.LocalActivityManager.GetActivity(key));
            StoreItemPanelActivity.SetContentView(Resource.Layout.StoreItemPanel);

            this.RunOnUiThread(() =>
            {
                ShowMessage(StoreItemPanel);
            });

            return StoreItemPanelActivity;
        }

        protected override void HidePurchasePanel(IStorePurchasePanel aPurchasePanel)
        {
            this.RunOnUiThread(() =>
            {
                Activity lActivity = (Activity)aPurchasePanel;
                // Hides through the panel's upperView, or through its window's decor view when
                // there is none; the HidePanel override then looks for the hover child of either.
                HidePanel(lActivity.FindViewById<View>(Resource.Id.upperView) ?? lActivity.Window.DecorView);
            });
        }

        protected override IHelpPanel CreateAndShowHelpPanel()
        {
            string key = "HelpPanel";
            View HelpPanel = GetViewFromIntent(key, typeof(CydeRio.UI.CoreV5.HelpPanel));

            CydeRio.UI.CoreV5.HelpPanel HelpPanelActivity = (CydeRio.UI.CoreV5.HelpPanel)(this.LocalActivityManager.GetActivity(key));
            HelpPanelActivity.SetContentView(Resource.Layout.HelpPanel);
            // The help popup always shows these three screens in this order.
            HelpPanelActivity.SetHelpScreens(new List<int> { Resource.Drawable.help_screen_1, Resource.Drawable.help_screen_2, Resource.Drawable.help_screen_3 });

            this.RunOnUiThread(() =>
            {
                ShowMessage(HelpPanel);
            });

            return HelpPanelActivity;
        }

        /// <summary>Shows the radio player; it stays alive while hidden so the station keeps playing.</summary>
        public void ShowRadioPlayer()
        {
            this.RunOnUiThread(() =>
            {
                // Built only once, so the album event is subscribed once and later shows reuse the
                // same player.
                if (mRadioPlayerPanel == null)
                {
                    // sets its own layout (RadioPlayerPanel) in OnCreate
                    string key = "RadioPlayerPanel";
                    mRadioPlayerView = GetViewFromIntent(key, typeof(RadioPlayerPanel));
                    mRadioPlayerPanel = (RadioPlayerPanel)(this.LocalActivityManager.GetActivity(key));
                    mRadioPlayerPanel.onAlbumChange += OnRadioAlbumChanged;
                }

                // A second show while the player is showing does nothing.
                if (mRadioPlayerPanel.Showing)
                {
                    return;
                }

                View lUpperView = mRadioPlayerView.FindViewById<View>(Resource.Id.upperView);
                if (lUpperView != null)
                {
                    // The reused upperView is made visible again with no tag on each show, since
                    // it was hidden the last time.
                    lUpperView.Tag = null;
                    lUpperView.Visibility = ViewStates.Visible;
                }

                // Registered on each show so RunningActivities maps the reused view to the player.
                RunningActivities[mRadioPlayerView] = mRadioPlayerPanel;

                mRadioPlayerPanel.Showing = true;
                mRadioPlayerPanel.WillShow();
                ShowMessage(mRadioPlayerView);
            });
        }

        public void HideRadioPlayer()
        {
            this.RunOnUiThread(() =>
            {
                if (mRadioPlayerPanel == null || !mRadioPlayerPanel.Showing)
                {
                    return;
                }

                // Only the view is hidden; the activity is kept and the next ShowRadioPlayer
                // reuses it.
                mRadioPlayerPanel.Showing = false;
                HidePanel(mRadioPlayerView.FindViewById<View>(Resource.Id.upperView) ?? mRadioPlayerView);
            });
        }

        protected virtual void OnRadioAlbumChanged(string aUrl)
        {
            // Album changes before PrepareControls has made the cell are dropped; otherwise the
            // artwork update is posted to the UI thread.
            if (_bottomNavigationCell != null)
            {
                this.RunOnUiThread(() =>
                {
                    _bottomNavigationCell.OnAlbumArtworkUpdated(aUrl);
                });
            }
        }

        /// <summary>Shows or hides the daily reminder popup (AlarmPanelActivity).</summary>
        public void OnShouldShowAlarmPanel(bool aShow)
        {
            this.RunOnUiThread(() =>
            {
                if (aShow)
                {
                    // sets its own layout (AlarmPanelMainLayout) in OnCreate
                    string key = "AlarmPanelActivity";
                    // Each show starts the popup under the same key and remembers its activity for
                    // the later hide.
                    View AlarmPanel = GetViewFromIntent(key, typeof(AlarmPanelActivity));
                    mAlarmPanelActivity = (AlarmPanelActivity)(this.LocalActivityManager.GetActivity(key));
                    ShowMessage(AlarmPanel);
                }
                else if (mAlarmPanelActivity != null)
                {
                    // A hide with no popup shown does nothing; a missing upperView reaches
                    // HidePanel as null, which returns at once.
                    HidePanel(mAlarmPanelActivity.FindViewById<View>(Resource.Id.upperView));
                    mAlarmPanelActivity = null;
                }
            });
        }

        /// <summary>Keeps the user's app data (the alarm settings) where BootCompletedBroadcastMessageReceiver reads them after a reboot.</summary>
        public void SaveUserToPrefs()
        {
            // Nothing is written without a signed-in user that has app data, so previously saved
            // data stays.
            if (mCydeRioApp == null || mCydeRioApp.currentUser == null || mCydeRioApp.currentUser.AppData == null)
            {
                return;
            }

            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(this).Edit();
            // Stored as compact JSON text under user_data; Apply writes it in the background.
            editor.PutString("user_data", mCydeRioApp.currentUser.AppData.ToString(Formatting.None));
            editor.Apply();
        }

        /// <summary>
        /// Popups hidden through an inner view (panel, popupRelativeLayoutContainer, bodyOverlay) are hidden
        /// through their upperView, so the cleanup after the animation removes them from the hover view.
        /// </summary>
        public override void HidePanel(View view, Animation a)
        {
            if (view == null)
            {
                return;
            }

            // An upperView is passed on unchanged; any other view is traced up to its child of the
            // hover layout.
            if (view.Id != Resource.Id.upperView)
            {
                View lHoverChild = FindHoverChild(view);
                // Example: hiding a popupRelativeLayoutContainer inside hover child X hides X's
                // upperView, or X itself if it has none; a view that is itself the hover child, or
                // lies outside the hover layout, is hidden as given.
                if (lHoverChild != null && lHoverChild != view)
                {
                    View lUpperView = lHoverChild.FindViewById<View>(Resource.Id.upperView);
                    if (lUpperView != null)
                    {
                        view = lUpperView;
                    }
                    else
                    {
                        view = lHoverChild;
                    }
                }
            }

            base.HidePanel(view, a);
        }

        /// <summary>The child of the hover view that holds the view, or null.</summary>
        protected View FindHoverChild(View aView)
        {
            View lView = aView;
            while (lView != null)
            {
                // At each step the parent is compared with the hover layout, so the view directly
                // under it is returned.
                if (lView.Parent == _relativeLayoutHover)
                {
                    return lView;
                }
                // Ends with null when a parent is not a View, as at the top of the view tree.
                lView = lView.Parent as View;
            }

            return null;
        }

        protected void SelectBottomNavigation(List<string> aBuckets)
        {
            // Skipped while the cell does not exist yet.
            if (_bottomNavigationCell != null)
            {
                _bottomNavigationCell.SetPage(aBuckets);
            }
        }
    }

    /// <summary>The badges page (custom url Badges): every badge with its progress; a tap shows the badge.</summary>
    [Activity(Label = "myZALVALIN")]
    public class BadgeListPanel : Activity, ICustomPanel
    {
        /// <summary>
        /// The list view is built in code in OnCreate, not inflated from a layout.
        /// </summary>
        protected ListView mListViewBadges;
        protected BadgeCell mBaseCell;
        protected BadgeListAdapter mAdapter;

        protected override void OnCreate(Bundle aBundle)
        {
            base.OnCreate(aBundle);

            mBaseCell = new BadgeCell();
            mListViewBadges = new ListView(this);
            SetContentView(mListViewBadges);
        }

        public void LoadCustom(string aOpt1, string aOpt2, NameValueCollection aParams)
        {
            if (CydeRio_App.INSTANCE.hud != null)
            {
                // The HUD section is set only when a HUD exists; every LoadCustom tracks the
                // screen and reloads the badges.
                CydeRio_App.INSTANCE.hud.SetSection("Badges");
            }
            CydeRio_Tracker.TrackScreen("Badges");

            LoadBadges();
        }

        public void OnReturnToApp()
        {
            // Returning to the app reloads the badges, so the progress shown is refreshed.
            LoadBadges();
        }

        public override void OnBackPressed()
        {
            // Back is handed to the parent activity, which owns the page area.
            Parent.OnBackPressed();
        }

        protected virtual void LoadBadges()
        {
            CydeRio_App.INSTANCE.ShowLoadingPanel(Lang.LOADING);
            CydeRio_Services.INSTANCE.ListBadges(0, OnBadgesLoaded, OnBadgesFailed);
        }

        protected virtual void OnBadgesLoaded(List<Badge> aBadges)
        {
            // The loading panel is hidden before the list is swapped on the UI thread.
            CydeRio_App.INSTANCE.HideLoadingPanel();

            CydeRio_Tools.RunOnUIThread(() =>
            {
                if (mAdapter != null)
                {
                    // The old adapter's tap handler is removed, so a replaced adapter no longer
                    // opens badges.
                    mAdapter.ResourceSelected -= OnBadgeSelected;
                }
                mAdapter = new BadgeListAdapter(LayoutInflater, aBadges, mBaseCell);
                mAdapter.ResourceSelected += OnBadgeSelected;
                mListViewBadges.Adapter = mAdapter;
            });
        }

        protected virtual void OnBadgesFailed(string aError)
        {
            // The error replaces the loading text, then the panel hides after a delay of 1000.
            CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aError, 1000);
        }

        protected virtual void OnBadgeSelected(Badge aBadge)
        {
            // Opens the badge by its id through the hub's static instance.
            ProjectMainActivity.PINSTANCE.CreateAndShowBadgeViewPanel(aBadge.Id);
        }
    }
}
