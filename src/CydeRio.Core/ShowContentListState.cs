/*
 * Drives a paged content list for a set of buckets and optional tags, and caches the loaded pages
 * in a page state stored under a key built from them. Enter creates the panel and either restores
 * the cached items and sort or picks a sort and calls LoadContent. It then subscribes to the
 * panel's sort, link and load-more events, which Exit removes again. LoadContent dispatches on the
 * current sort's source to one service call, and each success path ends in OnContentLoaded, which
 * replaces the list on page zero and appends on later pages. The mErase flag decides at Exit
 * whether the cached pages survive.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Content;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
	public class ShowContentListState : MobileState
	{
        /// <summary>
        /// Called on every Enter with the buckets, tags and cache key to build a fresh panel for
        /// this visit.
        /// </summary>
        protected OnShowUI_ContentListPanel mCreatePanelDelegate;
        protected OnUserInput_Empty mPostHurdle;
        protected IContentListPanel mPanel;

        /// <summary>
        /// Filters for this list; together with the tags they form the cache key and are sent with
        /// most service calls.
        /// </summary>
        protected List<string> mBuckets;
        /// <summary>
        /// May be null or empty; the cache key and the custom request both handle that case.
        /// </summary>
        protected List<string> mTags;
        /// <summary>
        /// Produced once by the sorts delegate in the constructor and offered on the panel; index
        /// zero is the fallback whenever no other sort is known.
        /// </summary>
        protected List<SortType> mSorts;
                
        /// <summary>
        /// Cached pages for mCacheKey, fetched on Enter and set to null on Exit; the null checks on
        /// it let results that arrive after Exit be dropped.
        /// </summary>
        protected PageState mPageState;

        /// <summary>
        /// The sort driving LoadContent: its Source picks the service call, and its NumPerPage,
        /// ServerSort, ActionId and other fields shape the request.
        /// </summary>
        protected SortType mSortType;
        protected int mLink;
        /// <summary>
        /// Zero-based page requested next; zero means the list is replaced, higher values append to
        /// it.
        /// </summary>
        protected int mPage;
        protected string mLastApi;
        protected string mCacheKey;
        /// <summary>
        /// Set on every Enter and cleared only when a URL is opened from the list, so Exit keeps
        /// the cached pages only if the user left by following a link.
        /// </summary>
        protected bool mErase;

        /// <summary>
        /// Null outside an Enter/Exit pair.
        /// </summary>
        public IContentListPanel Panel{ get{ return mPanel;} }

        /// <summary>
        /// Overrides the key built in the constructor; it only affects which page state is used if
        /// called before Enter.
        /// </summary>
        public void SetCacheKey( string aKey )
        {
            mCacheKey = aKey;
        }
	    /// <summary>
	    /// Builds the cache key from the buckets and optional tags and asks the sort delegate once
	    /// for the sorts this list offers; aBuckets must be non-null because it is joined here.
	    /// </summary>
	    public ShowContentListState( OnShowUI_ContentListPanel aCreateScreen, List<string> aBuckets, List<string> aTags, GenerateSortsDelegate aGetSortsDelegate )
	    {
            mCreatePanelDelegate = aCreateScreen;       
            mLink = -1;
            mPage = 0;
            mBuckets = aBuckets;
            mTags = aTags;

            // Example: buckets [news, sports] with tags [local] give news-sports/local, and with
            // null or empty tags just news-sports.
            mCacheKey = String.Join("-", mBuckets.ToArray() );
            if( aTags != null && aTags.Count > 0 )
            {
               mCacheKey += "/" + String.Join("-", mTags.ToArray() );
            }

            mSorts = aGetSortsDelegate( mBuckets, mTags );
	    }

		public override void Enter ()
		{
            // Reset on each entry so only a link opened during this visit keeps the cache at Exit.
            mErase = true;
            // The page state returned for this key decides below whether a request is needed at
            // all.
            mPageState = mServices.GetPageState(mCacheKey);
            mPanel = mCreatePanelDelegate(mBuckets, mTags, mCacheKey );

            CydeRio_Tracker.TrackScreen( "List " + String.Join(" ", mBuckets ) );            
            // With nothing cached, the sort comes from the cached LastSortType, else from the
            // index in lastParams sort_type, else the first sort, and then a page is requested.
            if( mPageState.DataSet == null || mPageState.DataSet.Count == 0 )
            {
                //No Cached Data

                // Zero is default
                if( mPageState.LastSortType == null )
                {
                    // NO Sort Type from cache    
                    if(mApplication.lastParams["sort_type"] != null )
                    {
                        int sortIndex = 0;
                        // TryParse leaves sortIndex at 0 when the text is not a number, so
                        // sort_type 2 selects mSorts[2] and sort_type abc falls back to mSorts[0].
                        Int32.TryParse(mApplication.lastParams["sort_type"], out sortIndex );                        
                        mSortType = mSorts[ sortIndex ] ;
                        // The chosen index is recorded on the page state as LastSource.
                        mPageState.LastSource = sortIndex;
                    }
                    else
                    { 
                        mSortType = mSorts[0];                        
                    }
                }
                else
                {
                    mSortType = mPageState.LastSortType;                                
                }
                
                LoadContent();
            }
            else
            {
                //Cached Data
                mPage = mPageState.LastPage;                 
                // Together with the page number restored just above, the cached sort lets a later
                // load-more continue after the pages already shown.
                mSortType = mPageState.LastSortType;
                                
                // DataSet items are cast to Content into a typed list for the panel.
                List<Content> cLinks = new List<Content>();
                for( int i = 0; i < mPageState.DataSet.Count; i++ )
                {
                    cLinks.Add( (Content)mPageState.DataSet[i] );
                }
                // All cached pages are handed to the new panel at once, so no request is made on
                // this path.
                mPanel.SetContent( cLinks);                

                if(cLinks.Count > 0 )
                {
                    // The header comes from lastParams section_header when present; otherwise it
                    // is the display name of the first item's first bucket, which needs that item
                    // to have a bucket.
                    if(mApplication.lastParams["section_header"] == null )
                    {
                        mHud.SetSection( cLinks[0].Buckets[0].Display );
                    }
                    else
                    {
                        mHud.SetSection( mApplication.lastParams["section_header"] );
                    }

                }
            }

            // Applied after both branches so an explicit section header shows even when nothing
            // was cached; on a fresh load OnContentLoaded sets it again once results arrive.
            if(mApplication.lastParams["section_header"] != null )
            {
                mHud.SetSection( mApplication.lastParams["section_header"] );
            }

            mPanel.SetSortOptions( mSorts );
            
        	// Attached on every Enter to the newly created panel and detached in Exit before
        	// mPanel is cleared.
        	mPanel.onChangeSort += ContentListPanel_OnChangeSort;
           	mPanel.onViewUrl += ContentListPanel_OnViewUrl;
	       	mPanel.onLoadMore += ContentListPanel_OnLoadMore;
		}

        public void ResetPageState()
        {
          
        }

        public override void Exit ()
		{            
            // Handlers must be detached here while the panel reference still exists, because it is
            // cleared right after.
            mPanel.onChangeSort -= ContentListPanel_OnChangeSort;
          	mPanel.onViewUrl -= ContentListPanel_OnViewUrl;
            mPanel.onLoadMore -= ContentListPanel_OnLoadMore;

            mPanel = null;
            // Cached pages are discarded unless ContentListPanel_OnViewUrl cleared mErase during
            // this visit.
            if(mErase)
            {
                mPageState.Reset();
            }
            // With mPageState null, late service callbacks stop at the null checks in
            // OnContentLoaded, and ContentListPanel_OnChangeSort skips loading.
            mPageState = null;            

		}

        /// <summary>
        /// Handles a custom-URL response. When success is the string true, each element under
        /// content becomes a Content and the list takes the normal OnContentLoaded path; otherwise
        /// the message field goes to OnError.
        /// </summary>
        protected virtual void OnCustomUrlLoaded( JToken response )
        {
            if((string) response["success"] == "true")
            {
                List<Content> cLinks = new List<Content>();
                var aData = response["content"].Children();

                foreach( var d in aData )
                {
                    cLinks.Add(  new Content(d));
                }

                OnContentLoaded( cLinks );
             }
             else
             {
                 OnError((string)response["message"]);
             }

        }

        protected virtual void OnContentLoaded( List<Content> aContent )
		{            
			// Hidden first so the loading panel goes away even when the result is dropped below.
			HideLoadingPanel();      
            // Results that arrive after Exit find mPageState or mPanel null and are ignored.
            if( mPageState == null )
                return;
            if( mPanel == null )
                return;

            // Page zero means a fresh list (first load, sort change or return to app), so the
            // cache and the panel are replaced; later pages are appended to both.
            if (mPage == 0)
            {
               
                // New content     
                if(aContent.Count > 0 )
                {
                  	// Keep this stack up to date with the top item, this makes it so that 
                    // if your mid-navigation the footer always tracks your trip back to this tree
                    // when you land again.
                    if(mApplication.lastParams["section_header"] == null )
                    {
                        mHud.SetSection( aContent[0].Buckets[0].Display );
                    }
                    else
                    {
                        mHud.SetSection( mApplication.lastParams["section_header"] );
                    }

                }
                
                
                // RESET
                if( mPageState == null )
                    return;
                 
               

                // Reset runs before the sort and new items are stored, so the cache holds only the
                // content produced by the current sort.
                mPageState.Reset();                 
                mPageState.LastSortType = mSortType;
                mPageState.DataSet.AddRange( aContent );                               
                                
                mPanel.SetContent( aContent );                
            }
            else
            {
                if( mPageState == null )
                    return;

                // Appending to DataSet in step with the panel lets a restore in Enter show every
                // page loaded so far.
                mPageState.DataSet.AddRange( aContent ); 
                mPanel.AddToContent(aContent);
            }


		}

        /// <summary>
        ///  Reads state to load the correct type of content and delivers it on to match
        /// </summary>
        protected virtual void LoadContent()
        {
            // Recorded when the request is made, so a later Enter with cached data resumes from
            // this page number.
            mPageState.LastPage = mPage;


            if(mSortType == null )
            {
                mSortType = mSorts[0]; // Just incase the world implodes
            }

            // Each source maps to one service call; every success callback goes to OnContentLoaded
            // and every failure to OnError.
            switch( mSortType.Source )
            {
                case SortType.SOURCE_CONTENT.NONE:
                ShowLoadingPanel(Lang.LOADING);

                // When a Mutator is set, NONE uses the overload that also takes it; otherwise it
                // sends the plain list request.
                if ( mSortType.Mutator == null )
                {
                    //Default Request
                    mServices.GetContentList(mPage, mSortType.NumPerPage, mBuckets, mTags, mSortType.ServerSort,
                        (List<Content> aContent) =>
                        {
                            OnContentLoaded(aContent);
                        },
                        (string aMessage) =>
                        {
                            OnError(aMessage);
                        });
                }
                else
                {
                    //Mutator Request
                    mServices.GetContentList(mPage, mSortType.NumPerPage, mBuckets, mTags, mSortType.ServerSort, mSortType.Mutator,
                        (List<Content> aContent) =>
                        {
                            OnContentLoaded(aContent);
                        },
                        (string aMessage) =>
                        {
                            OnError(aMessage);
                        });
                }

                break;

                case SortType.SOURCE_CONTENT.USERLIST:
                    // USERLIST passes the sort's ActionId as the list id together with the tags;
                    // buckets are not sent.
                    mServices.GetContentListByListId(mPage, mTags, mSortType.ActionId, mSortType.NumPerPage, mSortType.ServerSort,
                        (List<Content> aContent) =>
                        {
                            OnContentLoaded(aContent);
                        },
                        (string aMessage) =>
                        {
                            OnError(aMessage);
                        });

                break;

                case SortType.SOURCE_CONTENT.BYITERATOR:
			        // Sources that need a signed-in user ask the application to require login and
			        // rerun LoadContent from its callback, so the same page and sort are requested
			        // after login.
			        if( mUser.IsLoggedIn() )
			        {
                        mServices.GetContentByIterator(mPage, mBuckets, mTags, mSortType.NumPerPage, mSortType.ServerSort,
                            (List<Content> aContent) =>
                            {
                                OnContentLoaded(aContent);
                            },
                            (string aMessage) =>
                            {
                                OnError(aMessage);
                            });

                    }
                    else
                    {
                        mApplication.RequireLogin(() =>
                        {
                            LoadContent();
                        });
                    }
                break;

                case SortType.SOURCE_CONTENT.PREFERREDTAGS:
                    ShowLoadingPanel(Lang.LOADING);
                    // PREFERREDTAGS and ONLYPREFERREDTAGS call the same service and differ only in
                    // the boolean passed, false here and true below; neither sends tags or
                    // NumPerPage.
                    mServices.GetUserPreferredContent(mPage, mBuckets, false, mSortType.ServerSort,
                        (List<Content> aContent) =>
                        {
                            OnContentLoaded(aContent);
                        },
                        (string aMessage) =>
                        {
                            OnError(aMessage);
                        });

                break;

                case SortType.SOURCE_CONTENT.POPULARITY:
                    {
                        ShowLoadingPanel(Lang.LOADING);

                        // The popularity metric defaults to content_order and is replaced by the
                        // sort's Option when that is non-empty.
                        string aMetric = "content_order";
                        if ( mSortType.Option != null && mSortType.Option != "" )
                        {
                            aMetric = mSortType.Option;
                        }

                        mServices.GetContentListByPopularity(mPage, mSortType.NumPerPage, 200, aMetric,
                            mBuckets, mTags, mSortType.ServerSort,
                            (List<Content> aContent) =>
                            {
                                OnContentLoaded(aContent);
                            },
                           (string aMessage) =>
                           {
                               OnError(aMessage);
                           });
                    }
                    break;

                case SortType.SOURCE_CONTENT.ONLYPREFERREDTAGS:
                    ShowLoadingPanel(Lang.LOADING);
                    mServices.GetUserPreferredContent(mPage, mBuckets, true, mSortType.ServerSort,
                        (List<Content> aContent) =>
                        {
                            OnContentLoaded(aContent);
                        },
                        (string aMessage) =>
                        {
                            OnError(aMessage);
                        });

                break;

                case SortType.SOURCE_CONTENT.LIVE:
                    ShowLoadingPanel(Lang.LOADING);
                    mServices.GetLiveContentList(mPage, mBuckets, mTags, mSortType.ServerSort,
                        (List<Content> aContent) =>
                        {
                            OnContentLoaded(aContent);
                        },
                        (string aMessage) =>
                        {
                            OnError(aMessage);
                        });
                break;
                
                case SortType.SOURCE_CONTENT.SEARCH:
    			    ShowLoadingPanel( Lang.LOADING );
    			    // SEARCH here sends the same list request as the default NONE case, with the
    			    // state's buckets and tags.
    			    mServices.GetContentList( mPage,  mSortType.NumPerPage, mBuckets, mTags, mSortType.ServerSort,
    			    (List<Content> aContent ) =>
    			    {
    			        OnContentLoaded( aContent );
    			    },
    			    (string aMessage) =>
			        {
				        OnError( aMessage );
			        });
 
                break;

                case SortType.SOURCE_CONTENT.COMMENTED:
                    if( mUser.IsLoggedIn() )
                    {
                        ShowLoadingPanel( Lang.LOADING );
                        // Commented and threaded lists send only the page, buckets and tags, with
                        // no sort or page size.
                        mServices.GetContentListCommentedOn(mPage, mBuckets, mTags,
                        (List<Content> aContent ) =>
                        {
                            OnContentLoaded( aContent );
                        },
                        (string aMessage) =>
                        {
                            OnError( aMessage );
                        });                    
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }

                break;

                case SortType.SOURCE_CONTENT.THREADED:
			
                    if( mUser.IsLoggedIn() )
                    {
                        ShowLoadingPanel( Lang.LOADING );
                        mServices.GetContentListThreadedOn(mPage, 
                            mBuckets, mTags,
                            (List<Content> aContent ) =>
                            {
                                OnContentLoaded( aContent );
                            },
                            (string aMessage) =>
                            {
                                OnError( aMessage );
                            });
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }
                break;

                case SortType.SOURCE_CONTENT.BYACTION_COMPLETE:

                    if( mUser.IsLoggedIn() )
                    {
					    ShowLoadingPanel( Lang.LOADING );
				        // The action-completed and action-uncompleted variants send ActionId and
				        // ServerSort with buckets only; the _TAGS variants below also send the
				        // tags.
				        mServices.GetContentListByActionCompleted(
					        mPage, mSortType.ActionId, mSortType.ServerSort, mBuckets,
					        (List<Content> aContent ) =>
					        {
						        OnContentLoaded( aContent );
					        },
					        (string aMessage) =>
					        {
						        OnError( aMessage );
					        });                    
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }

                break;
                case SortType.SOURCE_CONTENT.BYACTION_UNCOMPLETE:
                    if( mUser.IsLoggedIn() )
                    {
					    ShowLoadingPanel( Lang.LOADING );
				        mServices.GetContentListByActionUnCompleted(
					        mPage, mSortType.ActionId, mSortType.ServerSort, mBuckets,
					        (List<Content> aContent ) =>
					        {
						        OnContentLoaded( aContent );
					        },
					        (string aMessage) =>
					        {
						        OnError( aMessage );
					        });
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }
                    break;

                case SortType.SOURCE_CONTENT.BYACTION_COMPLETE_TAGS:
                    if( mUser.IsLoggedIn() )
                    {
					    ShowLoadingPanel( Lang.LOADING );
				        mServices.GetContentListByActionCompletedByTags(mPage, mSortType.ActionId, mSortType.ServerSort, 
                            mBuckets, mTags,
					        (List<Content> aContent ) =>
					        {
						        OnContentLoaded( aContent );
					        },
					        (string aMessage) =>
					        {
						        OnError( aMessage );
					        });
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }
                break;

                case SortType.SOURCE_CONTENT.BYACTION_UNCOMPLETE_TAGS:
                    if( mUser.IsLoggedIn() )
                    {
					    ShowLoadingPanel( Lang.LOADING );
				        mServices.GetContentListByActionUnCompletedByTags(mPage, mSortType.ActionId, mSortType.ServerSort, 
                            mBuckets, mTags,
					        (List<Content> aContent ) =>
					        {
						        OnContentLoaded( aContent );
					        },
					        (string aMessage) =>
					        {
						        OnError( aMessage );
					        });
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }
                break;

                case SortType.SOURCE_CONTENT.BYACTION:
                    if( mUser.IsLoggedIn() )
                    {
					    ShowLoadingPanel( Lang.LOADING );
				        // BYACTION sends only the page, buckets and ActionId.
				        mServices.GetContentListByAction(mPage, mBuckets, mSortType.ActionId,
					        (List<Content> aContent ) =>
					        {
						        OnContentLoaded( aContent );
					        },
					        (string aMessage) =>
					        {
						        OnError( aMessage );
					        });                    
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }
                break;

                
                case SortType.SOURCE_CONTENT.BYTAG:
    			    ShowLoadingPanel( Lang.LOADING );
                    // BYTAG ignores the state's buckets and tags and uses the comma-separated
                    // lists stored on the sort, so Buckets a,b becomes [a, b]; both strings must
                    // be non-null.
                    List<string> aBuckets = new List<string>(mSortType.Buckets.Split(','));
                    List<string> aTags = new List<string>(mSortType.Tags.Split(','));
    			    mServices.GetContentListByTags( mPage, aBuckets, aTags, mSortType.ServerSort, mSortType.NumPerPage,
    			    (List<Content> aContent ) =>
    			    {
    			        OnContentLoaded( aContent );
    			    },
    			    (string aMessage) =>
			        {
				        OnError( aMessage );
			        });
                    
                 break;
 
                case SortType.SOURCE_CONTENT.CLOSEST:                
                    ShowLoadingPanel( Lang.LOADING );
                    // CLOSEST sends 0 where the other list requests send the sort's ServerSort.
                    mServices.GetContentList(mPage, mSortType.NumPerPage, mBuckets, mTags, 0,
					    (List<Content> aContent ) =>
					    {
						    OnContentLoaded( aContent );
					    },
					    (string aMessage) =>
					    {
						     OnError( aMessage );
					    });
                break;
                    
                case SortType.SOURCE_CONTENT.AUTHOR:
                    if( mUser.IsLoggedIn() )
                    {
                        ShowLoadingPanel( Lang.LOADING );
                        // AUTHOR likewise passes 0 in the sort position.
                        mServices.GetContentListByAuthor(mPage, mBuckets, mTags, 0,
                        (List<Content> aContent ) =>
                        {
                            OnContentLoaded( aContent );
                        },
                        (string aMessage) =>
                        {
                            OnError( aMessage );
                        });                    
                    }
                    else
                    {
                        mApplication.RequireLogin( () => {
                            LoadContent();
                        });
                    }
 
                break;
                
                case SortType.SOURCE_CONTENT.CUSTOM:
                    {
                        // Api Will build these custom sorts for us when given params
                        Dictionary<string, string> aParams = mSortType.Params != null ? new Dictionary<string, string>(mSortType.Params) : new Dictionary<string, string>();
                        
                        if( aParams == null )
                            aParams = new Dictionary<string, string>();

                        // page_num and tags are always overwritten with the state's values, while
                        // buckets, per_page and sort are added only when Params lacks them.
                        // Example: Params {sort: 5} on page 2 with buckets [a, b] and null tags
                        // send page_num 2, buckets a,b, an empty tags value, per_page from
                        // NumPerPage and sort 5.
                        if( !aParams.ContainsKey( "page_num") )
                            aParams.Add( "page_num", mPage.ToString() );
                        else
                            aParams[ "page_num"] = mPage.ToString();

                        
                        if( !aParams.ContainsKey( "buckets") )
                            aParams.Add( "buckets", String.Join(",", mBuckets) );
                        
                        if( !aParams.ContainsKey( "tags") )
                            aParams.Add( "tags", String.Join(",", mTags ?? new List<string>()) );
                        else
                            aParams["tags"] = String.Join(",", mTags ?? new List<string>());

                        if( !aParams.ContainsKey( "per_page") )
                            aParams.Add( "per_page",mSortType.NumPerPage.ToString());

                        if( !aParams.ContainsKey( "sort") )
                            aParams.Add( "sort",mSortType.ServerSort.ToString());

                        ShowLoadingPanel( Lang.LOADING );
                        // The request goes straight to the API with the sort's own URL, and
                        // OnCustomUrlLoaded parses the raw response.
                        CydeRio_Services.INSTANCE.api.Request( mSortType.CustomURL, aParams, OnCustomUrlLoaded );
                        
                    }
                break;

            }
            
        }


               
        public virtual void ContentListPanel_OnLoadMore()
        {
            CydeRio_Tracker.TrackEvent( "Content List", "Load More", "Tap" );

        	// Incremented before loading so OnContentLoaded sees a page above zero and appends.
        	mPage++;
            LoadContent();
        }


        public virtual void ContentListPanel_OnChangeSort( SortType aSortType )
        {
        	
        	// The page resets even with no active page state, but the sort is stored and loaded
        	// only while the state is entered.
        	mPage = 0;
                        
            if( mPageState != null )
            {                    
                // Storing the sort on the page state lets Enter restore it if the list is
                // revisited with cached data.
                mPageState.LastSortType = aSortType;
                mSortType = aSortType;            
                LoadContent();
            }
        }

        
        public virtual void ContentListPanel_OnViewUrl( string aUrl )
        {
            // Leaving through a link keeps the cached pages and sort for when the user comes back
            // to this list.
            mErase = false;   
             
            mApplication.NavigateToUrl( aUrl );
        }


        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
            // Returning to the app discards the cached pages and clears the API's URL cache for
            // the content list endpoint before the reload below.
            mPageState.Reset();
            mServices.api.ClearUrlCache( CydeRio_Api.API_CONTENT_LIST );
            
            // Defaults
            mSortType = mSorts[ 0 ];
            // With the first sort and page zero, OnContentLoaded replaces the list instead of
            // appending.
            mPage = 0;

            LoadContent();

            // The panel's PageReset runs after the request has been issued.
            mPanel.PageReset();
        }
	}
}
