/*
 * Shows a single content item identified by mLink. Enter only starts the fetch; the panel is
 * created in the success callback once the content, and if needed its buckets and tags, are known.
 * Return-to-app and notification events are forwarded to the panel before the base handling.
 */
using Java.Lang;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Content;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
	public class ShowContentState : MobileState
	{
        protected OnShowUI_ContentPanel mCreatePanelDelegate;
        protected IContentPanel mPanel;
        protected int mLink;
        protected Content mContent;
        protected List<string> mBuckets;
        protected List<string> mTags;

	    public ShowContentState( OnShowUI_ContentPanel aCreateScreen, int aLink )
	    {
            mCreatePanelDelegate = aCreateScreen;       
            mLink = aLink;
	    }

        public ShowContentState( OnShowUI_ContentPanel aCreateScreen, int aLink, 
            List<string> aBuckets, List<string> aTags )
	    {
            mCreatePanelDelegate = aCreateScreen;       
            mLink = aLink;
            mBuckets = aBuckets;
            mTags = aTags;
	    }

        public override void Enter()
        {          
            LoadContent();
        }
        
        public override void Exit()
        {
            mBuckets = null;
            mTags = null;
            mPanel = null;
            // With the delegate cleared, CreatePanel does nothing, so a response that arrives
            // after Exit creates no panel and SetContent is skipped.
            mCreatePanelDelegate = null;
        }
        
        protected virtual void CreatePanel()
        {
            if( mCreatePanelDelegate == null )
                return;

            mPanel = mCreatePanelDelegate( mBuckets, mTags, mContent );

        }


        public override void OnReturnToApp()
        {
            if ( mPanel != null )
            {
                mPanel.OnReturnToApp();
            }
            base.OnReturnToApp();
        }

        public override void OnNotificationReceived( Notification aNotification )
        {
            if ( mPanel != null )
            {
                mPanel.OnNotificationReceived( aNotification );
            }
            base.OnNotificationReceived( aNotification );
        }

        protected virtual void LoadContent()
        {
            ShowLoadingPanel(Lang.LOADING);
            mServices.GetContent( mLink, 
                (Content aContent) =>
                {
                    mContent = aContent;

                    HideLoadingPanel();

                    // If either list was not supplied, both are taken from the loaded content, so
                    // the panel gets buckets and tags that match it.
                    if( mTags == null || mBuckets == null )
                    {                    
                     
                        mTags = aContent.TagsToStringList();
                        mBuckets = aContent.BucketsToStringList();

                    }
                  
                    // Created only when none exists yet, so a later callback reuses the same
                    // panel.
                    if( mPanel == null )
                    {
                        CreatePanel();
                    }

                    CydeRio_Tracker.TrackScreen( aContent.Name);
                    // The section header is the first bucket's display name, so the content needs
                    // at least one bucket.
                    mHud.SetSection( aContent.Buckets[0].Display );
                    if( mPanel != null )
                    {                   
                        mPanel.SetContent( aContent );
                    }
                },
                (string aMessage) =>
                {
                    OnError( aMessage );
                });
        }
	}
}
