/*
 * Shows an iterator of content, either one passed in ready-made or one fetched by link on entry.
 * Both paths end in ShowContentIterator, which builds the panel through the factory, subscribes to
 * its URL, load-more and sort events, and hands it the iterator. Exit unsubscribes those events
 * and clears the iterator, the panel and the factory. The fetch callback checks the factory so
 * that a reply arriving after Exit is ignored.
 */
using Newtonsoft.Json;

namespace CydeRio.Core
{
    public class ShowContentIteratorState : MobileState
    {
        protected OnShowUI_CreateContentIteratorPanel mCreatePanelDelegate;

        protected IContentIteratorPanel mPanel;

        protected int mLink;

        protected ContentIterator mContentIterator;

        public ShowContentIteratorState(OnShowUI_CreateContentIteratorPanel aCreateScreen, int aLink)
        {
            mCreatePanelDelegate = aCreateScreen;
            mLink = aLink;
        }

        /// <summary>
        /// mLink stays 0 with this constructor, so a non-null aIterator is needed for Enter to skip
        /// the fetch.
        /// </summary>
        public ShowContentIteratorState(OnShowUI_CreateContentIteratorPanel aCreateScreen, ContentIterator aIterator)
        {
            mCreatePanelDelegate = aCreateScreen;
            mContentIterator = aIterator;
        }

        public override void Enter()
        {
            // A null iterator, whether from the link constructor or passed in as null, triggers a
            // fetch by mLink.
            if (mContentIterator == null)
            {
                LoadContentIterator();
            }
            else
            {
                ShowContentIterator();
            }
        }

        public override void Exit()
        {
            // mPanel is still null if Exit runs before the fetch returns, and the unsubscribe is
            // skipped in that case.
            if (mPanel != null)
            {
                mPanel.onViewUrl -= OnViewUrl;
                mPanel.onLoadMore -= OnLoadMore;
                mPanel.onChangeSort -= OnChangeSort;
            }

            mContentIterator = null;
            mPanel = null;
            mCreatePanelDelegate = null;
        }

        protected virtual void CreatePanel()
        {
            mPanel = mCreatePanelDelegate(mContentIterator);
            mPanel.onViewUrl += OnViewUrl;
            mPanel.onLoadMore += OnLoadMore;
            mPanel.onChangeSort += OnChangeSort;
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
        }

        public override void OnNotificationReceived(Notification aNotification)
        {
            base.OnNotificationReceived(aNotification);
        }

        /// <summary>
        /// URLs from the panel go to the static app instance rather than mApp.
        /// </summary>
        public virtual void OnViewUrl(string aUrl)
        {
            CydeRio_App.INSTANCE.NavigateToUrl(aUrl);
        }

        public virtual void OnLoadMore()
        {
            
        }

        public virtual void OnChangeSort(SortType aSortType)
        {
            
        }

        protected virtual void LoadContentIterator()
        {
            ShowLoadingPanel(Lang.LOADING);
            mServices.GetIterator(mLink, (ContentIterator aIterator) =>
            {
                // The iterator is stored and the loading panel hidden before the exit check, so
                // both happen even after leaving.
                mContentIterator = aIterator;
                HideLoadingPanel();
                if (mCreatePanelDelegate == null) return; // left before the track came
                if (mHud != null)
                {
                    // The section title comes from the linked content's name. The ready-iterator
                    // path in Enter does not set it.
                    mHud.SetSection(aIterator.LinkedContent.Name);
                }
                ShowContentIterator();
            }, OnError);
        }

        public virtual void ShowContentIterator()
        {
            // Every call creates a fresh panel from the factory and subscribes its events before
            // handing over the iterator.
            CreatePanel();
            mPanel.SetContentIterator(mContentIterator);
        }
    }
}
