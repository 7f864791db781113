/*
 * Drives the store screen, which lists store items from one of three sources and lets the user buy
 * or claim them. Enter builds the panel, loads items for mSource, and subscribes to the panel's
 * view events and the current user's coin awards; Exit removes those subscriptions. Switching tabs
 * sets mSource and reloads, and a completed purchase reloads the current source.
 */
using System.Collections.Generic;

namespace CydeRio.Core
{
	public class StoreListState : MobileState
	{
        /// <summary>
        /// NONE starts at 1, so NEWEST is 2 and USER is 3; NONE selects the expiring items.
        /// </summary>
        public enum SOURCE
        {
            NONE = 1,
            NEWEST,
            USER
        }

        protected OnShowUI_StoreListPanel mCreatePanelDelegate;
        protected OnUserInput_Empty mSelectHelp;           
        protected IStoreListPanel mPanel;
		protected OnUserInput_Empty mOnViewMyStore;

        protected int mLink;
        protected SOURCE mSource;


	    /// <summary>
	    /// Default store screen, starting on the expiring items; it also takes the callback for
	    /// viewing the user's own store.
	    /// </summary>
	    public StoreListState( OnShowUI_StoreListPanel aCreateScreen, OnUserInput_Empty aSelectHelp,
		    OnUserInput_Empty aOnViewMyStore )
	    {
            mCreatePanelDelegate = aCreateScreen;       
            mSource = SOURCE.NONE;
            mSelectHelp = aSelectHelp;
		    mOnViewMyStore = aOnViewMyStore;
	    }

        /// <summary>
        /// Opens the store on a given source and keeps a link id; no my-store callback is set here.
        /// </summary>
        public StoreListState( OnShowUI_StoreListPanel aCreateScreen, SOURCE aSource, int aLink,
            OnUserInput_Empty aSelectHelp )
        {
            mLink = aLink;

            mCreatePanelDelegate = aCreateScreen;
            mSource = aSource;
            mSelectHelp = aSelectHelp;

        }

		public override void Enter()
		{
            mPanel = mCreatePanelDelegate();

		    CydeRio_Tracker.TrackScreen( Lang.SECTIONHEADER_STORE );
            mHud.SetSection( Lang.SECTIONHEADER_STORE );

		    LoadStoreItems();

            mPanel.onViewItem += StoreListPanel_OnViewItem;
            mPanel.onViewHelp += StoreListPanel_OnViewHelp;
            mPanel.onViewNewest += StoreListPanel_OnViewNewest;
            mPanel.onViewExpiring += StoreListPanel_OnViewExpiring;
            mPanel.onViewUsers += StoreListPanel_OnViewUsers;

            // The panel shows the current user and is refreshed through OnCoinsAward whenever that
            // user is awarded coins.
            mPanel.SetUserItem( mApplication.currentUser);
            mApplication.currentUser.onCoinsAward += OnCoinsAward;
		}

		public override void Exit()
		{
            // Detached from the current user, whose event would otherwise keep pointing at this
            // state after Exit.
            mApplication.currentUser.onCoinsAward -= OnCoinsAward;

            mPanel.onViewHelp -= StoreListPanel_OnViewHelp;
            mPanel.onViewItem -= StoreListPanel_OnViewItem;
            mPanel.onViewNewest -= StoreListPanel_OnViewNewest;
            mPanel.onViewUsers -= StoreListPanel_OnViewUsers;
            mPanel.onViewExpiring -= StoreListPanel_OnViewExpiring;

            mPanel = null;
            mSelectHelp = null;
        }

        protected virtual void OnCoinsAward( User aUser, int aCoins, int aType )
        {
            // Coin awards that arrive while no panel exists are ignored.
            if( mPanel != null )
            {
                mPanel.UpdateUserItem( aUser );
            }
        }


	    protected virtual void LoadStoreItems()
	    {
	    	// Each source's success callback hides the loading panel and replaces the panel's
	    	// items; failures go to OnError.
	    	ShowLoadingPanel( Lang.LOADING_STORE );

	    	switch( mSource )
	    	{
				case SOURCE.NONE:
                mServices.GetExpiringStoreItems(
					(List<StoreItem> aStoreItems ) =>
					{
						HideLoadingPanel();
						mPanel.SetStoreItems( aStoreItems );
					},
					(string aMessage) =>
					{
						OnError( aMessage );
					});
                break;

                case SOURCE.NEWEST:
                mServices.GetStoreItems(
					(List<StoreItem> aStoreItems ) =>
					{
						HideLoadingPanel();
						mPanel.SetStoreItems( aStoreItems );
					},
					(string aMessage) =>
					{
						OnError( aMessage );
					});

                break;

                case SOURCE.USER:  
                mServices.GetUsersStoreItems(
					(List<StoreItem> aStoreItems ) =>
					{
						HideLoadingPanel();
						mPanel.SetStoreItems( aStoreItems );
					},
					(string aMessage) =>
					{
						OnError( aMessage );
					});
                break;              
			}
	    }

        public virtual void StoreListPanel_OnPurchaseComplete( StoreItem aStoreItem )
        {
            // Reloading the current source lets the list show the item's new purchased state.
            LoadStoreItems();
        }

	    public virtual void StoreListPanel_OnViewUsers( )
        {
            mSource = SOURCE.USER;
            LoadStoreItems();
        }
        
	    public virtual void StoreListPanel_OnViewExpiring()
        {
            mSource = SOURCE.NONE;
            LoadStoreItems();
        }
        
	    public virtual void StoreListPanel_OnViewNewest()
        {
            mSource = SOURCE.NEWEST;
            LoadStoreItems();
        }


        public virtual void StoreListPanel_OnViewItem( StoreItem aStoreItem )
        {
            //PurchaseItem
            CydeRio_Tracker.TrackEvent( "Purchase", "View Item" , aStoreItem.Name );

		    // Items whose MinLevel is above the user's rank do nothing; otherwise an unpurchased
		    // item is bought and the list reloads on completion, while an owned item goes through
		    // PurchaseItem with no callbacks.
		    if( aStoreItem.MinLevel <= mApplication.currentUser.Rank )
		    {
				if( !aStoreItem.UserPurchased )
				{
					PurchaseItem( aStoreItem, (StoreItem aStoreItem1 ) =>
					{
						StoreListPanel_OnPurchaseComplete( aStoreItem1 );			
					}, null );
				}
				else
				{
					// Just try to claim it to get the value.
					PurchaseItem( aStoreItem, null, null );
				}
            }
            
        }

        public virtual void StoreListPanel_OnViewHelp()
        {
            CydeRio_Tracker.TrackEvent( "Purchase", "View Help", "Tap" );
	        // Opens store help at a path built from the CARD page type number and the store
	        // resource id.
	        mApplication.NavigateToUrl("/" + ((int)PageTypes.CARD).ToString() + "/" + Config.STORE_RESOURCE_ID.ToString());
        }
    }
}
