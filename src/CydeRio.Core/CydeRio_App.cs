/*
 * Init rebuilds the user from savedUser, creates the services and the state and flow controllers,
 * asks the UI delegates for the hud and menu, and wires their events. It then loads the configs
 * and launches at the first url, even when the config call fails. Navigation turns a url into a
 * PageTypes value and arguments, builds the matching state through CreateState, and hands it to
 * the StateController; mHistory keeps the visited urls for Back. Login, iframe, purchase and other
 * flows are queued on the FlowController. The loading overlay is created on first use, and a show
 * counter lets a newer show cancel a delayed hide.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Threading;
using System.Web;
using Android.OS;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    // The app controller: the session user, the url router over the states, the flows (login, register,
    // purchase, ...) on top, and the loading overlay. The UI fills the delegate slots, then calls Init.
    public class CydeRio_App
    {
        /// <summary>
        /// Set by the constructor, so the last app constructed is the one used; Custom_App adds a
        /// typed CINSTANCE.
        /// </summary>
        public static CydeRio_App INSTANCE;
        /// <summary>
        /// When true, the next OnReturnToApp clears it and opens the notifications page.
        /// </summary>
        public static bool OPENTONOTIFICATIONS;

        // The user, signed in or not, with the app's data, as SaveUser last kept it (User.ToJson); Init starts from it.
        public static string savedUser;

        /// <summary>
        /// Device type id sent to the server by RegisterDevice.
        /// </summary>
        public const int DEVICE_TYPE_ANDROID = 3;

        public User currentUser { get; protected set; }
        public IHud hud { get; protected set; }
        /// <summary>
        /// Query parameters of the last routed url; an empty collection before the first
        /// navigation.
        /// </summary>
        public NameValueCollection lastParams { get; protected set; }
        public int historyLength { get { return mHistory.Count; } }
        /// <summary>
        /// Becomes true after the first url is routed; until then OnReceivedRemoteUrl stores urls
        /// in Config.APP_CUSTOMURL.
        /// </summary>
        public bool launched { get; protected set; }
        /// <summary>
        /// Whether the navigation panel is open; Hud_OnShowMenu flips it.
        /// </summary>
        public bool navigationShowing { get; protected set; }

        public event OnShowHidePanel onChangePage;
        public event OnUserInput_SelectString onNavigateToUrl;

        // UI slots (MainActivity.SetApp)
        public OnShowUI_Hud ShowHudPanelDelegate;
        public OnShowUI_Menu CreateNavigationPanel;
        public OnShowHidePanel ShowNavigationPanel;
        public OnShowHidePanel HideNavigationPanel;
        public OnShowUI_LoadingPanel ShowLoadingPanelDelegate;
        public OnHideUI_LoadingPanel HideLoadingPanelDelegate;
        public OnShowUI_LoginPanel ShowLoginPanelDelegate;
        public OnHideUI_LoginPanel HideLoginPanelDelegate;
        public OnShowUI_RegisterPanel ShowRegisterPanelDelegate;
        public OnHideUI_RegisterPanel HideRegisterPanelDelegate;
        public OnShowUi_ForgotPasswordPanel ShowForgotPasswordPanelDelegate;
        public OnHideUI_ForgotPasswordPanel HideForgotPasswordPanelDelegate;
        public OnShowUI_ViewUser ShowUserPanelDelegate;
        public OnHideUI_UserPanel HideUserPanelDelegate;
        public OnShowUI_ShowHelp ShowHelpPanelDelegate;
        public OnHideUI_HelpPanel HideHelpPanelDelegate;
        public OnShowUI_StorePurchasePanel ShowPurchasePanelDelegate;
        public OnHideUI_StorePurchasePanel HidePurchasePanelDelegate;
        public OnShowUI_UserMessage ShowUserMessagePanelDelegate;
        public OnHideUI_UserMessage HideUserMessagePanelDelegate;
        public OnShowUI_ShowLevelUp ShowLevelUpPanelDelegate;
        public OnHideUI_LevelUpPanel HideLevelUpPanelDelegate;
        public OnShowUI_IFramePanel ShowIFramePanelDelegate;
        public OnHideUI_IFramePanel HideIFramePanelDelegate;
        public OnShowUI_UpdateUserPanel ShowUpdateUserPanelDelegate;
        public OnShowUI_FeaturedPanel ShowFeaturedPanelDelegate;
        public OnShowUI_ContentPanel ShowContentPanelDelegate;
        public OnShowUI_ContentListPanel ShowContentListPanelDelegate;
        public OnShowUI_CreateContentIteratorPanel ShowContentIteratorPanelDelegate;
        public OnShowUI_CreateContentPanel ShowCreateContentPanelDelegate;
        public OnShowUI_CustomPanel ShowCustomPanelDelegate;
        public OnShowUi_ViewMyNotificationsPanel ShowViewMyNotificationsPanelDelegate;
        public OnShowUI_StoreListPanel ShowStoreListPanel;
        /// <summary>
        /// Handed to list states, which use it to build the sort options for each bucket.
        /// </summary>
        public GenerateSortsDelegate GetSortListDelegate;
        public OnProcessMessageDelegate ProcessMessageDelegate;

        protected CydeRio_Services mServices;
        protected StateController mStateController;
        protected FlowController mFlowController;
        protected IMenu mMenu;
        protected List<string> mHistory = new List<string>();
        protected ILoadingPanel mLoadingPanel;
        /// <summary>
        /// Count of ShowLoadingPanel calls; a delayed hide compares it to detect a newer show.
        /// </summary>
        protected int mLoadingPanelShows;
        /// <summary>
        /// Last device token, kept so a later RegisterDevice(null) can send it again.
        /// </summary>
        protected string mDeviceToken;

        public CydeRio_App()
        {
            INSTANCE = this;
            // lastParams starts non-null, so code reading it before any navigation gets an empty
            // collection.
            lastParams = new NameValueCollection();
        }

        public virtual void Init()
        {
            // A null savedUser starts a fresh user; otherwise the saved JSON is parsed, and
            // JToken.Parse throws on malformed text.
            currentUser = savedUser != null ? new User(JToken.Parse(savedUser)) : new User();
            // Subclasses choose the services type here. It comes before every later use of
            // mServices in Init.
            CreateServices();
            mStateController = new StateController();
            mFlowController = new FlowController();

            // Each UI piece is optional: a missing delegate leaves hud or mMenu null and its
            // events unhooked.
            if (ShowHudPanelDelegate != null) hud = ShowHudPanelDelegate();
            if (hud != null)
            {
                hud.onBack += Back;
                hud.onHome += Hud_OnHome;
                hud.onNotifications += Hud_OnNotifications;
                hud.onShowMenu += Hud_OnShowMenu;
                hud.SetUser(currentUser);
            }
            if (CreateNavigationPanel != null) mMenu = CreateNavigationPanel();
            if (mMenu != null)
            {
                mMenu.onViewAccount += Menu_OnViewAccount;
                mMenu.onViewStore += Menu_OnViewStore;
                mMenu.onViewSearch += Menu_OnViewSearch;
                mMenu.onLogin += Menu_OnLogin;
                mMenu.onLogout += Menu_OnLogout;
                mMenu.SetUser(currentUser);
            }
            // User updates refresh the hud and menu; a rank change queues the level-up flow.
            currentUser.onUserUpdated += User_OnUpdated;
            currentUser.onNewRank += User_OnNewRank;

            // Launch waits for the config answer. On an error it launches with the Config and Lang
            // values already in place.
            mServices.GetConfigs((string aJson) =>
            {
                OnConfigsLoaded(aJson);
                OnLaunch();
            }, (string aError) =>
            {
                OnLaunch();
            });
        }

        protected virtual void CreateServices()
        {
            mServices = new CydeRio_Services(currentUser);
        }

        // The config answer: {"config": {"<Config field>": value, ...}, "lang": {"<Lang field>": text, ...}, "tags": [tag, ...]}.
        public virtual void OnConfigsLoaded(string aJson)
        {
            JToken lJson = JToken.Parse(aJson);
            if (lJson["config"] is JObject)
            {
                foreach (JProperty p in ((JObject)lJson["config"]).Properties())
                {
                    // Only existing public static Config fields are set, and unknown names are
                    // skipped. ToObject converts each JSON value to the field's type and throws if
                    // it cannot.
                    FieldInfo lField = typeof(Config).GetField(p.Name, BindingFlags.Public | BindingFlags.Static);
                    // the backend urls are the start's to set, never the backend's
                    if (lField != null && p.Name != "APP_API_LOCATION" && p.Name != "APP_API_ROOT")
                    {
                        lField.SetValue(null, p.Value.ToObject(lField.FieldType));
                    }
                }
            }
            if (lJson["lang"] is JObject)
            {
                foreach (JProperty p in ((JObject)lJson["lang"]).Properties())
                {
                    FieldInfo lField = typeof(Lang).GetField(p.Name, BindingFlags.Public | BindingFlags.Static);
                    // Same rule for the Lang texts; there are no excluded names here.
                    if (lField != null) lField.SetValue(null, p.Value.ToObject(lField.FieldType));
                }
            }
            if (lJson["tags"] != null)
            {
                List<Tag> lTags = new List<Tag>();
                // The tag list is replaced as a whole, not merged with the old one.
                foreach (JToken t in lJson["tags"].Children())
                {
                    lTags.Add(new Tag(t));
                }
                Config.TAGS = lTags;
            }
        }

        protected virtual void OnLaunch()
        {
            // The first url is routed before launched is set; the notification count is fetched
            // after.
            NavigateToFirstUrl();
            launched = true;
            LoadNotificationCount();
        }

        public virtual void OnReturnToApp()
        {
            // Order of precedence: a pending notifications open, then a pending deep link, then
            // the current state's own resume handler. The count refresh below runs in every case.
            if (OPENTONOTIFICATIONS)
            {
                OPENTONOTIFICATIONS = false;
                Hud_OnNotifications();
            }
            else if (!string.IsNullOrEmpty(Config.APP_CUSTOMURL))
            {
                string lUrl = Config.APP_CUSTOMURL;
                // Cleared before navigating, so the link opens only once.
                Config.APP_CUSTOMURL = null;
                NavigateToUrl(lUrl);
            }
            else if (mStateController.state is MobileState)
            {
                ((MobileState)mStateController.state).OnReturnToApp();
            }
            LoadNotificationCount();
        }

        public virtual void OnReceivedNotification(Notification aNotification)
        {
            // The null check covers a notification that arrives before Init has created the state
            // controller.
            if (mStateController != null && mStateController.state is MobileState)
            {
                ((MobileState)mStateController.state).OnNotificationReceived(aNotification);
            }
            LoadNotificationCount();
        }

        public virtual void OnReceivedRemoteUrl(string aUrl)
        {
            // Before launch, the url is stored and later opened by NavigateToFirstUrl.
            if (launched) NavigateToUrl(aUrl);
            else Config.APP_CUSTOMURL = aUrl;
        }

        // A null token: the one the push service gave (Pushwoosh registers first, then calls this; again after a login).
        public virtual void RegisterDevice(string aDeviceToken)
        {
            // Falls back to the push service's current token, then to the last known one.
            mDeviceToken = aDeviceToken ?? Pushwoosh.PushNotificationsManager.Instance.PushToken ?? mDeviceToken;
            if (mDeviceToken == null || mServices == null) return;
            // Both the result and the error are ignored.
            mServices.RegisterDevice(mDeviceToken, Build.Serial, DEVICE_TYPE_ANDROID, (string aStatus) => { }, (string aError) => { });
        }

        #region Navigation

        public virtual void NavigateToUrl(string aUrl)
        {
            NavigateToUrl(aUrl, true);
        }

        // "/<page id or PageTypes name>/<arg>/<arg>?<query>"; http(s) urls open in the iframe panel.
        public virtual void NavigateToUrl(string aUrl, bool aAddToHistory)
        {
            // Observers see every non-empty url, web links included, before routing.
            if (string.IsNullOrEmpty(aUrl)) return;
            onNavigateToUrl?.Invoke(aUrl);
            if (aUrl.StartsWith("http://") || aUrl.StartsWith("https://"))
            {
                ShowIFrame(aUrl);
                return;
            }

            // For example, "/3/12,14/5?x=1" gives lParts ["3", "12,14", "5"], args ["12,14", "5"]
            // and lastParams x=1. Enum.TryParse also accepts names and any number, so a number
            // with no PageTypes member gets past this check but gets null from CreateState.
            int lQuery = aUrl.IndexOf('?');
            string[] lParts = (lQuery >= 0 ? aUrl.Substring(0, lQuery) : aUrl).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            PageTypes lPage;
            // An empty path or an unknown page name leaves the current page in place.
            if (lParts.Length == 0 || !Enum.TryParse(lParts[0], true, out lPage)) return;
            string[] lArgs = new string[lParts.Length - 1];
            // Each argument is percent-decoded; the query part is parsed separately below.
            for (int i = 1; i < lParts.Length; i++) lArgs[i - 1] = Uri.UnescapeDataString(lParts[i]);

            lastParams = HttpUtility.ParseQueryString(lQuery >= 0 ? aUrl.Substring(lQuery + 1) : "");
            // lastParams is set before CreateState because the MEDITATE state takes it.
            MobileState lState = CreateState(lPage, lArgs);
            if (lState == null) return;

            // An open menu is closed when the page changes.
            if (navigationShowing) Hud_OnShowMenu();
            // A url equal to the last entry is not stacked again, so reopening the current page
            // adds no Back step.
            if (aAddToHistory && (mHistory.Count == 0 || mHistory[mHistory.Count - 1] != aUrl)) mHistory.Add(aUrl);
            // Defaults are applied before ChangeState hands control to the new state.
            lState.SetDefaults(this, currentUser, mServices, hud, SynchronizationContext.Current);
            mStateController.ChangeState(lState);
            // The back button shows only with two or more entries, which matches Back's own check.
            if (hud != null) hud.ShowBackButton(historyLength > 1);
            onChangePage?.Invoke();
        }

        // The state of a page id and its url arguments; null for an unknown page.
        protected virtual MobileState CreateState(PageTypes aPage, string[] aArgs)
        {
            // Missing arguments become null, and Convert.ToInt32(null) gives 0, so a CARD url with
            // no id opens content 0.
            string lArg1 = aArgs.Length > 0 ? aArgs[0] : null;
            string lArg2 = aArgs.Length > 1 ? aArgs[1] : null;
            switch (aPage)
            {
                case PageTypes.FEATURED:
                    return new FeaturedState(ShowFeaturedPanelDelegate);
                case PageTypes.CARD:
                    // With a second argument, CARD also passes the second and third arguments as
                    // comma lists.
                    if (lArg2 == null) return new ShowContentState(ShowContentPanelDelegate, Convert.ToInt32(lArg1));
                    return new ShowContentState(ShowContentPanelDelegate, Convert.ToInt32(lArg1), SplitList(lArg2), SplitList(aArgs.Length > 2 ? aArgs[2] : null));
                case PageTypes.LIST:
                    return new ShowContentListState(ShowContentListPanelDelegate, SplitList(lArg1), SplitList(lArg2), GetSortListDelegate);
                case PageTypes.SEARCH:
                    return new ShowContentSearchState(ShowContentListPanelDelegate);
                case PageTypes.NOTIFICATIONS:
                    return new NotificationsListState(ShowViewMyNotificationsPanelDelegate, Notifications_OnClear, Notifications_OnView);
                case PageTypes.STORE:
                    return new StoreListState(ShowStoreListPanel, null, null);
                case PageTypes.CREATE:
                    return new CreateContentState(ShowCreateContentPanelDelegate, SplitList(lArg1), SplitList(lArg2));
                case PageTypes.ROADMAP:
                    return new ShowContentIteratorState(ShowContentIteratorPanelDelegate, Convert.ToInt32(lArg1));
                case PageTypes.MEDITATE:
                    return new CustomState(ShowCustomPanelDelegate, lArg1, lArg2, lastParams);
                case PageTypes.ITERATOR_CHILD:
                    if (lArg2 == null) return new ShowContentIteratorChildState(ShowContentPanelDelegate, Convert.ToInt32(lArg1));
                    return new ShowContentIteratorChildState(ShowContentPanelDelegate, Convert.ToInt32(lArg1), Convert.ToInt32(lArg2));
            }
            return null;
        }

        protected static List<string> SplitList(string aList)
        {
            // Empty entries are dropped: "a,,b" gives [a, b], and null gives an empty list.
            return aList == null ? new List<string>() : new List<string>(aList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public virtual void NavigateTo(CydeRio_Defaults.NOTIFICATION_TYPE aType)
        {
            // The numeric notification type is used as the page part of the url, so it routes only
            // if PageTypes has the same value.
            NavigateToUrl("/" + (int)aType);
        }

        public virtual void NavigateTo(CydeRio_Defaults.NOTIFICATION_TYPE aType, string aLink)
        {
            NavigateToUrl("/" + (int)aType + "/" + aLink);
        }

        // Starts over at the pending deep link (Config.APP_CUSTOMURL) or the start page (Config.APP_OPENURL).
        public virtual void NavigateToFirstUrl()
        {
            // History restarts here, so Back cannot go behind this page.
            mHistory.Clear();
            string lUrl = Config.APP_OPENURL;
            if (!string.IsNullOrEmpty(Config.APP_CUSTOMURL))
            {
                lUrl = Config.APP_CUSTOMURL;
                Config.APP_CUSTOMURL = null;
            }
            NavigateToUrl(lUrl);
        }

        public virtual void Back()
        {
            // The first entry stays; with one entry or none, Back does nothing.
            if (mHistory.Count <= 1) return;
            mHistory.RemoveAt(mHistory.Count - 1);
            // Reopens the previous url without adding it to history again.
            NavigateToUrl(mHistory[mHistory.Count - 1], false);
        }

        #endregion

        #region Hud and menu

        public virtual void Hud_OnHome()
        {
            NavigateToUrl("/" + (int)PageTypes.FEATURED);
        }

        public virtual void Hud_OnNotifications()
        {
            // A signed-out user sees the login flow first, then the notifications page.
            RequireLogin(() => NavigateToUrl("/" + (int)PageTypes.NOTIFICATIONS));
        }

        public virtual void Hud_OnShowMenu()
        {
            navigationShowing = !navigationShowing;
            OnShowHidePanel lToggle = navigationShowing ? ShowNavigationPanel : HideNavigationPanel;
            if (lToggle != null) lToggle();
        }

        public virtual void Menu_OnViewAccount()
        {
            // onChangePage is raised even though no url changes for the account panel.
            RequireLogin(() => { mFlowController.AddFlow(new UpdateAccountFlow(ShowUpdateUserPanelDelegate, this, mServices), true); onChangePage?.Invoke(); });
        }

        public virtual void Menu_OnViewStore()
        {
            NavigateToUrl("/" + (int)PageTypes.STORE);
        }

        public virtual void Menu_OnViewSearch()
        {
            NavigateToUrl("/" + (int)PageTypes.SEARCH);
        }

        public virtual void Menu_OnLogin()
        {
            RequireLogin();
        }

        public virtual void Menu_OnLogout()
        {
            // The signed-out user is saved, cached page states are reset, and navigation restarts
            // at the first url.
            currentUser.Logout();
            SaveUser();
            mServices.ResetPageStates();
            NavigateToFirstUrl();
        }

        protected virtual void User_OnUpdated(User aUser)
        {
            if (hud != null) hud.SetUser(aUser);
            if (mMenu != null) mMenu.SetUser(aUser);
        }

        protected virtual void User_OnNewRank(User aUser, int aRank)
        {
            // The level-up flow is queued only when the UI supplies its panel.
            if (ShowLevelUpPanelDelegate != null) mFlowController.AddFlow(new LevelUpFlow(ShowLevelUpPanelDelegate, HideLevelUpPanelDelegate, aRank, this), true);
        }

        protected virtual void Notifications_OnView(Notification aNotification)
        {
            // The notification is marked read first. A non-empty Url takes precedence over routing
            // by type and link.
            Notification_MarkAsRead(aNotification);
            if (!string.IsNullOrEmpty(aNotification.Url)) NavigateToUrl(aNotification.Url);
            else NavigateTo((CydeRio_Defaults.NOTIFICATION_TYPE)aNotification.Type, aNotification.Link.ToString());
        }

        protected virtual void Notifications_OnClear()
        {
            // Sets the user's unread count to zero locally.
            currentUser.UpdateNotifications(0);
        }

        #endregion

        #region Loading panel

        public virtual void ShowLoadingPanel(string aMessage)
        {
            // Each show bumps the counter, even when the panel already exists.
            mLoadingPanelShows++;
            // One panel is reused across shows; only its message changes.
            if (mLoadingPanel == null && ShowLoadingPanelDelegate != null) mLoadingPanel = ShowLoadingPanelDelegate();
            if (mLoadingPanel != null) mLoadingPanel.ChangeMessage(aMessage);
        }

        public virtual void ChangeLoadingPanel(string aMessage)
        {
            // Changing the message with no panel shows one, which also counts as a show.
            if (mLoadingPanel == null) ShowLoadingPanel(aMessage);
            else mLoadingPanel.ChangeMessage(aMessage);
        }

        public virtual void HideLoadingPanel()
        {
            HideLoadingPanel(0, null);
        }

        public virtual void HideLoadingPanel(int aDelayMs)
        {
            HideLoadingPanel(aDelayMs, null);
        }

        // A panel shown again before the delay is over stays.
        public virtual void HideLoadingPanel(int aDelayMs, Action aOnHidden)
        {
            if (aDelayMs <= 0)
            {
                // An immediate hide removes the panel regardless of how many shows came before;
                // the counter is not reset.
                if (mLoadingPanel != null && HideLoadingPanelDelegate != null) HideLoadingPanelDelegate(mLoadingPanel);
                mLoadingPanel = null;
                aOnHidden?.Invoke();
                return;
            }
            // For example, a show makes the count 3 and a 3000 ms hide is scheduled; another show
            // within the delay makes it 4. The timer then sees 3 != 4, keeps the panel, and still
            // runs aOnHidden.
            int lShows = mLoadingPanelShows;
            // A Handler on the main looper runs the delayed callback on the UI thread.
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (lShows == mLoadingPanelShows) HideLoadingPanel(0, aOnHidden);
                else aOnHidden?.Invoke();
            }, aDelayMs);
        }

        public virtual void ChangeAndHideLoadingPanel(string aMessage, int aDelayMs)
        {
            ChangeLoadingPanel(aMessage);
            HideLoadingPanel(aDelayMs);
        }

        public virtual void ShowAndHideLoadingPanel(string aMessage, int aDelayMs)
        {
            ShowLoadingPanel(aMessage);
            HideLoadingPanel(aDelayMs);
        }

        public virtual void OnError(string aError)
        {
            // The error text replaces the loading message and disappears after three seconds.
            ChangeAndHideLoadingPanel(aError, 3000);
        }

        #endregion

        #region Flows

        public virtual void RequireLogin()
        {
            RequireLogin(null);
        }

        // Signed in: runs the action now. Signed out: the login panel, then the action once signed in.
        public virtual void RequireLogin(Action aOnComplete)
        {
            if (currentUser.IsLoggedIn())
            {
                aOnComplete?.Invoke();
                return;
            }
            mFlowController.AddFlow(new LoginFlow(ShowLoginPanelDelegate, HideLoginPanelDelegate, aOnComplete, this, mServices), true);
        }

        // After a login or a new account (LoginFlow, RegisterFlow).
        public virtual void OnLoginComplete(Action aOnComplete)
        {
            SaveUser();
            // Passing null makes RegisterDevice fall back to the push service's token.
            RegisterDevice(null);
            LoadNotificationCount();
            aOnComplete?.Invoke();
        }

        public virtual void ViewUser(User aUser)
        {
            mFlowController.AddFlow(new ViewUserFlow(ShowUserPanelDelegate, HideUserPanelDelegate, aUser, currentUser, this, mServices));
        }

        public virtual void ViewUser(User aUser, CydeRio_Defaults.NOTIFICATION_TYPE aType, int aLink)
        {
            mFlowController.AddFlow(new ViewUserFlow(ShowUserPanelDelegate, HideUserPanelDelegate, aUser, currentUser, aType, aLink, this, mServices));
        }

        public virtual void ShowIFrame(string aUrl)
        {
            ShowIFrame(aUrl, null);
        }

        public virtual void ShowIFrame(string aUrl, OnUserInput_SelectString aOnPageChange)
        {
            mFlowController.AddFlow(new ShowIFrameFlow(ShowIFramePanelDelegate, HideIFramePanelDelegate, aUrl, this, mServices, aOnPageChange));
        }

        public virtual void IFrameWasHidden()
        {
            if (hud != null) hud.ShowBackButton(historyLength > 1);
        }

        public virtual void ShowHelp()
        {
            mFlowController.AddFlow(new HelpFlow(ShowHelpPanelDelegate, HideHelpPanelDelegate), true);
        }

        public virtual void ShowUserMessage(UserMessage aMessage)
        {
            mFlowController.AddFlow(new UserMessageFlow(ShowUserMessagePanelDelegate, HideUserMessagePanelDelegate, aMessage));
        }

        public virtual void PurchaseItem(StoreItem aItem, OnUserInput_SelectStoreItem aOnPurchaseItem, OnUserInput_Empty aOnCancel)
        {
            // Login comes first. A purchase that reports a content link opens that card page.
            RequireLogin(() => mFlowController.AddFlow(new PurchaseItemFlow(aItem, ShowPurchasePanelDelegate, HidePurchasePanelDelegate,
                (int aLink) => NavigateToUrl("/" + (int)PageTypes.CARD + "/" + aLink), this, mServices, aOnPurchaseItem, aOnCancel)));
        }

        #endregion

        #region User and notifications

        public virtual void SaveUser()
        {
            SaveUser(currentUser);
        }

        public virtual void SaveUser(User aUser)
        {
            // Stores the JSON text in the static field that Init reads the next time it runs.
            savedUser = aUser.ToJson().ToString();
        }

        public virtual void LoadNotificationCount()
        {
            if (!currentUser.IsLoggedIn()) return;
            // The cached count answer is cleared so the request reaches the server.
            mServices.api.ClearUrlCache(CydeRio_Api.API_NOTIFICATIONS_COUNT);
            mServices.GetNotificationsCount((int aCount) => currentUser.UpdateNotifications(aCount), (string aError) => { });
        }

        public virtual void Notification_MarkAsRead(Notification aNotification)
        {
            // A successful mark refreshes the badge count.
            mServices.NotificationMarkAsRead(aNotification.Id, (string aStatus) => LoadNotificationCount(), (string aError) => { });
        }

        public static string AddOrdinal(int aNumber)
        {
            // Last two digits 11 to 13 take "th": 112 gives "112th", 21 gives "21st" and 103 gives
            // "103rd".
            if (aNumber % 100 >= 11 && aNumber % 100 <= 13) return aNumber + "th";
            switch (aNumber % 10)
            {
                case 1: return aNumber + "st";
                case 2: return aNumber + "nd";
                case 3: return aNumber + "rd";
            }
            return aNumber + "th";
        }

        #endregion
    }
}
