/*
 * Declares the contracts the shared core uses to talk to platform UI: panels, the HUD, the menu,
 * popups and pickers. Many panels report user actions outward through events typed with
 * OnUserInput_ delegates and take data inward through Set or Update methods, so a caller
 * subscribes to the events and then feeds the panel. A few interfaces carry hooks instead of UI
 * data, such as IUpdateable's Enter, Execute and Exit, ICleanable's CleanForDestruction and
 * IBackablePopup's back handling. The file ends with the OnAlarmEntry callback type.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CydeRio.Core
{
    public interface IBackablePopup
    {
        bool OnBackPressedInPopup();
    }

    public interface ICleanable
    {
        void CleanForDestruction();
    }

    public interface IContentFragment
    {
        /// <summary>
        /// Unlike the event-based panels, the selection callback is passed in together with the
        /// content instead of being subscribed to.
        /// </summary>
        void SetContent(Content aResource, OnUserInput_SelectContent aUserResource);
    }

    public interface IContentIteratorPanel
    {
        /// <summary>
        /// Same three events as IContentListPanel, but the data arrives as a ContentIterator
        /// instead of content lists.
        /// </summary>
        event OnUserInput_SelectString onViewUrl;
        event OnUserInput_Empty onLoadMore;
        event OnUserInput_SelectSortType onChangeSort;
        void SetContentIterator(ContentIterator aIterator);
    }

    public interface IContentListPanel
    {
        event OnUserInput_SelectString onViewUrl;
        event OnUserInput_Empty onLoadMore;
        event OnUserInput_SelectSortType onChangeSort;
        void SetContent(List<Content> aContent);
        void PageReset();
        void SetSortOptions(List<SortType> aSortTypes);
        /// <summary>
        /// Besides SetContent, lists can also be added through this method, and PageReset and
        /// ScrollToRefresh take no data.
        /// </summary>
        void AddToContent(List<Content> aContent);
        void ScrollToRefresh();
    }

    public interface IContentPanel
    {
        event OnUserInput_SelectInt onChangeSize;
        void SetContent(Content aContent);
        /// <summary>
        /// This overload also passes the iterator that goes with the content.
        /// </summary>
        void SetContent(Content aContent, ContentIterator aIterator);
        void OnReturnToApp();
        void OnNotificationReceived(Notification aNotification);
    }

    /// <summary>
    /// Declares the same members as IContentPanel, but the two are separate types, so an
    /// implementation of one cannot be passed where the other is expected.
    /// </summary>
    public interface IContentPanelSimple
    {
        event OnUserInput_SelectInt onChangeSize;
        void SetContent(Content aContent);
        void SetContent(Content aContent, ContentIterator aIterator);
        void OnReturnToApp();
        void OnNotificationReceived(Notification aNotification);
    }

    public interface ICreateAccountPanel
    {
        event OnUserInput_Register onCreateAccount;
        event OnUserInput_Empty onCancel;
    }

    public interface ICustomPanel
    {
        /// <summary>
        /// Extra arguments come as a NameValueCollection, which can hold several values per key.
        /// </summary>
        void LoadCustom(string aOpt1, string aOpt2, NameValueCollection aParams);
        void OnReturnToApp();
    }

    public interface IFeaturedPanel
    {
        event OnUserInput_SelectAd onViewAd;
        void LoadFeatured();
        void OnReturnToApp();
    }

    public interface IForgotPasswordPanel
    {
        event OnUserInput_SelectString onResetWithEmail;
        event OnUserInput_Empty onCancel;
        void SetEmail(string aEmail);
    }

    public interface IHelpPanel
    {
        event OnUserInput_Empty onClose;
    }

    public interface IHud
    {
        event OnUserInput_Empty onShowMenu;
        event OnUserInput_Empty onBack;
        event OnUserInput_Empty onNotifications;
        event OnUserInput_Empty onHome;
        void ShowBackButton(bool aVisible);
        void SetSection(string aString);
        void SetUser(User aUser);
        void Bounce();
    }

    public interface IIframePanel
    {
        event OnUserInput_Empty onClose;
        /// <summary>
        /// Takes two string callbacks, for page switches and for URL changes, as arguments instead
        /// of exposing them as events.
        /// </summary>
        void SetUrl(string aUrl, OnUserInput_SelectString aOnPageSwitch, OnUserInput_SelectString aOnUrlChange);
    }

    public interface ILevelUpPanel
    {
        event OnUserInput_Empty onClose;
        event OnUserInput_Empty onStore;
        void SetLevel(int aLevel);
    }

    public interface ILoadingPanel
    {
        void ChangeMessage(string aMessage);
    }

    public interface ILoginPanel
    {
        event OnUserInput_Login onLogin;
        event OnUserInput_SelectString onForgotPassword;
        event OnUserInput_Empty onCancel;
        event OnUserInput_Empty onRegister;
        event OnUserInput_SelectString onLoginWithFacebook;
    }

    public interface IMenu
    {
        event OnUserInput_Empty onViewAccount;
        event OnUserInput_Empty onViewStore;
        event OnUserInput_Empty onViewSearch;
        event OnUserInput_Empty onLogin;
        event OnUserInput_Empty onLogout;
        void SetUser(User aUser);
    }

    public interface IPhotoPicker
    {
        void ShowExplanation(string title, string message, string[] permissions, int permissionRequestCode);
        /// <summary>
        /// Choosing returns a Task the caller can await, while taking a photo returns nothing to
        /// wait on.
        /// </summary>
        Task PerformChoosePhoto();
        void PerformTakePhoto();
    }

    public interface IRegisterPanel
    {
        event OnUserInput_Register onRegister;
        event OnUserInput_Empty onCancel;
    }

    public interface IScrollViewListener
    {
        void SetScrollPosition(float aScrollPosition);
    }

    public interface IStoreListPanel
    {
        event OnUserInput_SelectStoreItem onViewItem;
        event OnUserInput_Empty onViewHelp;
        event OnUserInput_Empty onViewUsers;
        event OnUserInput_Empty onViewNewest;
        event OnUserInput_Empty onViewExpiring;
        void SetStoreItems(List<StoreItem> aStoreItems);
        void SetUserItem(User aUser);
        void UpdateUserItem(User aUser);
    }

    public interface IStorePurchasePanel
    {
        event OnUserInput_SelectStoreItem onBuyItem;
        event OnUserInput_SelectStoreItem onGoToItem;
        event OnUserInput_SelectStoreItem onRequestItem;
        event OnUserInput_Empty onCancel;
        void SetStoreItem(StoreItem aStoreItem);
        void SetUserItem(User aUser);
        /// <summary>
        /// Delivers a finished download as a path, a file name and its raw bytes together.
        /// </summary>
        void DownloadComplete(string aPath, string aFileName, byte[] aBytes);
    }

    public interface IStringFragment
    {
        void SetString(string aResource, int aPosition);
    }

    public interface IThreadableChild
    {
        /// <summary>
        /// The parent type is written fully qualified because its namespace is not imported in this
        /// file.
        /// </summary>
        void SetThreadableParent(CydeRio.UI.CoreV5.ThreadableListPanel aParent);
    }

    public interface IUpdateUserPanel
    {
        event OnUserInput_UpdateUser onUpdateUser;
        /// <summary>
        /// A taken picture is reported as a byte array.
        /// </summary>
        event OnUserInput_SelectByteArray onTakePicture;
        event OnUserInput_SelectString onMergeWithFacebook;
        void SetUser(User aUser);
        void SetUserIcon(User aUser);
    }

    public interface IUpdateable
    {
        void Enter();
        void Execute(int aStep);
        void Exit();
    }

    public interface IUserMessagePanel
    {
        event OnUserInput_Empty onCloseMessage;
        void SetUserMessage(UserMessage aUserMessage);
    }

    public interface IViewMyNotificationsPanel
    {
        event OnUserInput_SelectNotification onViewNotification;
        event OnUserInput_SelectAd onViewAd;
        event OnUserInput_Empty onClearNotifications;
        void SetNotifications(List<Notification> aNotification);
        void SetAd(Ad aAd);
    }

    public interface IViewUserPanel
    {
        event OnUserInput_MessageUser onEmailUser;
        event OnUserInput_Empty onCancel;
        /// <summary>
        /// Reporting carries an int, while messaging uses its own delegate type.
        /// </summary>
        event OnUserInput_SelectInt onReportUser;
        void SetUser(User aUser);
        void SetReportButton(bool aBool);
    }

    /// <summary>
    /// Callback type that receives one AlarmEntry.
    /// </summary>
    public delegate void OnAlarmEntry(AlarmEntry aEntry);
}
