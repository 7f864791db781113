/*
 * Shows one piece of content from an iterator fetched by link. Without a child index it shows the
 * iterator's current content; with one it fetches that child separately by id. Loading is a chain
 * of service callbacks that ends in ShowContent. ShowContent builds the panel lazily, derives tags
 * and buckets from the content, sets the HUD section and passes both the content and the iterator
 * to the panel. Exit clears the factory, and ShowContent checks it to drop replies that arrive
 * after leaving.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CydeRio.Core
{
    public class ShowContentIteratorChildState : MobileState
    {
        protected OnShowUI_ContentPanel mCreatePanelDelegate;

        protected IContentPanel mPanel;

        protected int mLink;
        protected int mChildId;
        protected int mChildContentId;

        protected ContentIterator mContentIterator;

        protected Content mContent;

        protected List<string> mBuckets;

        protected List<string> mTags;

        public ShowContentIteratorChildState(OnShowUI_ContentPanel aCreateScreen, int aLink)
        {
            mCreatePanelDelegate = aCreateScreen;
            mLink = aLink;
            // -1 means no child, and makes LoadContentIterator show the iterator's current
            // content.
            mChildId = -1;
        }

        public ShowContentIteratorChildState(OnShowUI_ContentPanel aCreateScreen, int aLink, int aChildId)
        {
            mCreatePanelDelegate = aCreateScreen;
            mLink = aLink;
            mChildId = aChildId;
        }

        public override void Enter()
        {
            LoadContentIterator();
        }

        public override void Exit()
        {
            mBuckets = null;
            mTags = null;
            mPanel = null;
            mCreatePanelDelegate = null;
        }

        protected virtual void CreatePanel()
        {
            mPanel = mCreatePanelDelegate(mBuckets, mTags, mContent);
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
        }

        public override void OnNotificationReceived(Notification aNotification)
        {
            base.OnNotificationReceived(aNotification);
        }

        protected virtual void LoadContentIterator()
        {
            ShowLoadingPanel(Lang.LOADING);
            mServices.GetIterator(mLink, (ContentIterator aContentIterator) =>
            {
                mContentIterator = aContentIterator;

                if (mChildId == -1)
                {
                    mContent = mContentIterator.CurrentContent;
                    ShowContent();
                }
                else
                {
                    // mChildId is used as an index into LinkedContent.Children; for example, 2
                    // picks the third child, whose Id is then fetched. An index outside the list
                    // throws inside the callback.
                    mChildContentId = mContentIterator.LinkedContent.Children[mChildId].Id;
                    LoadSpecificContent();
                }
            }, OnError);
        }

        protected virtual void LoadSpecificContent()
        {
            mServices.GetContent(mChildContentId, (Content aContent) =>
            {
                mContent = aContent;
                // Records the child index on the fetched content before it is shown.
                mContent.ChildId = mChildId;
                Console.WriteLine("ChildConent Set To: " + mChildId);
                ShowContent();
            }, OnError);
        }

        protected virtual void ShowContent()
        {
            // Runs before the exit check, so the loading panel is hidden even after leaving.
            HideLoadingPanel();
            if (mCreatePanelDelegate == null) return; // left before the content came

            // Tags and buckets are filled from the content only when either one is missing, so
            // later calls keep the first values.
            if (mTags == null || mBuckets == null)
            {
                mTags = mContent.TagsToStringList();
                mBuckets = mContent.BucketsToStringList();
            }

            // The panel is built once; later calls to ShowContent reuse it.
            if (mPanel == null)
            {
                CreatePanel();
            }
            
            CydeRio_Tracker.TrackScreen(mContent.Name);

            // Uses the first bucket's display text as the section title. Content with no buckets
            // throws here, and mHud is not null-checked.
            mHud.SetSection(mContent.Buckets[0].Display);
            mPanel.SetContent(mContent, mContentIterator);
        }
    }
}
