/*
 * Runs the search results list, whose cached pages live under the fixed key search. Enter restores
 * any cached results and sort, falls back to the static mLastSortType so a new instance reuses the
 * last search, and subscribes to the panel events. LoadContent sends a request only for a SEARCH
 * sort. OnContentLoaded replaces the list on page zero and appends on later pages.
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
	public class ShowContentSearchState : MobileState
	{
        protected OnShowUI_ContentListPanel mCreatePanelDelegate;
        protected OnUserInput_Empty mPostHurdle;
        protected IContentListPanel mPanel;

        protected PageState mPageState;

        /// <summary>
        /// Static, so it is shared by every instance and outlives Exit; it holds the last search
        /// chosen and seeds mSortType on entry when the cache has none.
        /// </summary>
        public static SortType mLastSortType;

        protected SortType mSortType;        
        protected int mLink;
        protected int mPage;
        protected string mLastApi;
        protected string mCacheKey;
        protected bool mErase;



	    public ShowContentSearchState( OnShowUI_ContentListPanel aCreateScreen)
	    {
            mCreatePanelDelegate = aCreateScreen;       
            mLink = -1;
            mPage = 0;
            mCacheKey = "search";
	    }

        public override void Enter()
        {
            mErase = true;
            mPageState = mServices.GetPageState(mCacheKey);
            mPanel = mCreatePanelDelegate(null, null, mCacheKey );

            CydeRio_Tracker.TrackScreen("List Search" );
            mHud.SetSection("Search");            
            // When cached results exist, the page and sort are restored with them so load-more
            // continues after the cached pages.
            if( mPageState.DataSet != null && mPageState.DataSet.Count > 0 )
            {                                        
                mPage = mPageState.LastPage;
                mSortType = mPageState.LastSortType;                                
                
                List<Content> cLinks = new List<Content>();
                for( int i = 0; i < mPageState.DataSet.Count; i++ )
                {
                    cLinks.Add( (Content)mPageState.DataSet[i] );
                }

                mPanel.AddToContent( cLinks);                
            }

            // Without a cached sort, the last search from any instance is reused; it stays null
            // until a sort is chosen.
            if(mSortType == null )
            {
                mSortType = mLastSortType;
            }

        	mPanel.onChangeSort += ContentListPanel_OnChangeSort;
           	mPanel.onViewUrl += ContentListPanel_OnViewUrl;
	       	mPanel.onLoadMore += ContentListPanel_OnLoadMore;

        }

        public override void Exit()
        {            
            mPanel = null;

            if(mErase)
            {
                mPageState.Reset();
            }
            mPageState = null;
        }

        protected virtual void OnContentLoaded( List<Content> aContent )
		{
			HideLoadingPanel();                  

            if (mPage == 0)
            {
                // RESET
                mPageState.Reset();
                mPageState.DataSet.AddRange( aContent ); 
                mPanel.SetContent( aContent );                
            }
            else
            {
                mPageState.DataSet.AddRange( aContent ); 
                mPanel.AddToContent(aContent);
            }


		}

        /// <summary>
        ///  Reads state to load the correct type of content and delivers it on to match
        /// </summary>
        protected virtual void LoadContent()
        {
            mPageState.LastPage = mPage;
            ShowLoadingPanel(Lang.LOADING);

            // With no sort yet, an empty result is delivered; the loading panel is hidden, and on
            // page zero the cached list is cleared.
            if( mSortType == null )
            {
                OnContentLoaded( new List<Content>() );
                return;
            }

            if(mSortType.Source == SortType.SOURCE_CONTENT.SEARCH )
            {
                // The sort's Buckets and Option are passed to the extended search together with
                // the current page.
                mServices.SearchContentListExtended(mSortType.Buckets, mSortType.Option, 
                    mPage, 0,
				    (List<Content> aContent ) =>
				    {
					    OnContentLoaded( aContent );
				    },
				    (string aMessage) =>
				    {
					    OnError( aMessage );
				    });
            }
        }
       

        public virtual void ContentListPanel_OnLoadMore()
        {
            CydeRio_Tracker.TrackEvent( "Content List", "Load More", "Tap" );
        	mPage++;
            LoadContent();
        }


        public virtual void ContentListPanel_OnChangeSort( SortType aSortType )
        {                        
            mPageState.LastSortType = aSortType;
            mSortType = aSortType;            
            // Updating the static copy lets the next search state start from this search.
            mLastSortType = mSortType;
            mPage = 0;
            LoadContent();
        }

        
        public virtual void ContentListPanel_OnViewUrl( string aUrl )
        {
            // Keeps the cached results so returning from the opened URL shows them again.
            mErase = false;
            mApplication.NavigateToUrl( aUrl );
        }


        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
        }
	}
}
