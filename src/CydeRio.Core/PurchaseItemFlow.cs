/*
 * Drives the purchase screen for one store item. Enter builds the panel through a delegate and
 * subscribes to it; Exit unsubscribes, destroys it and clears references. Buying calls the
 * purchase service, or for an owned item goes straight to DecideOnResource, which delivers by
 * Type: open a link, request an external URL, or download a file into the personal folder. Link
 * and external-URL delivery and cancel remove the flow; errors only report.
 */
using System;
using System.Net;


namespace CydeRio.Core
{
	public class PurchaseItemFlow : UpdateableFlow
	{
		// Create and Destroy
		//------------------------------
		protected OnShowUI_StorePurchasePanel mCreatePanel;
		protected OnHideUI_StorePurchasePanel mDestroyPanel;
		protected OnUserInput_SelectInt mOnViewResource;
		
		// Model
		//------------------------------
		protected CydeRio_App mApp;
		protected CydeRio_Services mServices;

		// View
		//------------------------------
		protected IStorePurchasePanel mPurchasePanel;

		// Data
		protected StoreItem mStoreItem;
		
		// Callback
		protected OnUserInput_SelectStoreItem mOnComplete;
		protected OnUserInput_Empty mOnCancel;

		protected WebClient mWebClient;

		public PurchaseItemFlow(StoreItem aStoreItem, OnShowUI_StorePurchasePanel aCreatePanel, OnHideUI_StorePurchasePanel aDestroyPanel, OnUserInput_SelectInt aOnViewResource, CydeRio_App aApp, CydeRio_Services aServices, OnUserInput_SelectStoreItem aOnComplete, OnUserInput_Empty aOnCancel)
		{
			mCreatePanel = aCreatePanel;
			mDestroyPanel = aDestroyPanel;	
			mOnViewResource = aOnViewResource;
			mApp = aApp;
			mServices = aServices;
			mStoreItem = aStoreItem;
			mOnComplete = aOnComplete;
			mOnCancel = aOnCancel;
		}
		
		// Setup and Tear down
		public override void Enter() 
		{
			CydeRio_Tracker.TrackScreen("Purchase Item");

			// The panel is made here, not in the constructor; Exit unhooks these four handlers
			// before destroying it.
			mPurchasePanel = mCreatePanel();
			mPurchasePanel.SetStoreItem(mStoreItem);
			mPurchasePanel.onBuyItem += OnItem_OnBuyItem;
			mPurchasePanel.onCancel += OnItem_OnCancel;
			mPurchasePanel.onGoToItem += OnItem_OnGoToItem;
			mPurchasePanel.onRequestItem += OnItem_OnRequestItem;
		}
		
		public override void Exit()
		{
			mPurchasePanel.onBuyItem -= OnItem_OnBuyItem;
			mPurchasePanel.onCancel -= OnItem_OnCancel;
			mPurchasePanel.onGoToItem -= OnItem_OnGoToItem;
			mPurchasePanel.onRequestItem -= OnItem_OnRequestItem;


			
			if(mPurchasePanel != null) mDestroyPanel(mPurchasePanel);
			
			mStoreItem = null;
			mCreatePanel = null;
			mDestroyPanel = null;
			mApp = null;
			mServices = null;
		}
		
		// Handling User Account
		//------------------------------
		public virtual void OnItem_OnBuyItem(StoreItem aItem)
		{
			// An owned item skips the purchase service and goes straight to delivery.
			if(!mStoreItem.UserPurchased){
				mApp.ShowLoadingPanel(Lang.LOADING_PURCHASINGITEM);
				mServices.PurchaseItem(aItem.Id, OnItem_OnPurchaseComplete, OnItem_OnError);
			}else{
				mApp.ShowLoadingPanel(Lang.LOADING);

				DecideOnResource();
			}
		}

		public virtual void OnItem_OnPurchaseComplete(string aMessage)
		{

			mApp.ChangeLoadingPanel(Lang.LOADING_SUCCESS);
			CydeRio_Tracker.TrackEvent("Purchase","Purchase Complete", mStoreItem.Name);

			// Marking it locally means another buy press in this flow takes the owned branch
			// instead of calling the purchase service again.
			mStoreItem.UserPurchased = true;
			mPurchasePanel.SetStoreItem(mStoreItem);

			DecideOnResource();

		}

		public virtual void DecideOnResource()
		{
			// Type 1 opens the link and closes the flow, 2 fetches an external URL whose reply is
			// shown on success, 3 downloads the file; any other value does nothing here.
			switch (mStoreItem.Type) {
				
				case 1:

					mApp.HideLoadingPanel(1000);
					mOnViewResource(mStoreItem.Link);
					mController.RemoveFlow(this);
					break;

				case 2:

					mApp.ChangeLoadingPanel("Sending Item");
					mServices.GetStoreExternalUrl(mStoreItem.Id, mStoreItem.Url, OnItem_OnExternalSuccess, OnItem_OnError);


					break;
				case 3:

					DownloadStoreItem();

					break;
			}
		}

		public virtual void DownloadStoreItem()
		{
			Console.WriteLine("DOWNLOADING STORE ITEM");
			mWebClient = new WebClient();
			// The handler is attached before DownloadDataAsync starts, so completion cannot be
			// missed.
			mWebClient.DownloadDataCompleted += (s, e) => {

				Console.WriteLine("in DownloadDataCompleted");
				
				if (e.Cancelled == true || e.Error != null)
				{
					Console.WriteLine("ERROR: " + e.Error.Message);
					OnItem_OnError(e.Error.Message);
					return;
				}

				var data = e.Result;
				var filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				var filename = mStoreItem.File;
				var basePath = System.IO.Path.GetFullPath(filePath);
				// The resolved path must lie inside the personal folder: the appended separator
				// makes a sibling folder sharing the prefix fail, and a name like ../x resolving
				// above it is rejected.
				var baseWithSeparator = basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + System.IO.Path.DirectorySeparatorChar;
				var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(basePath, filename ?? string.Empty));
				if (!fullPath.StartsWith(baseWithSeparator, StringComparison.Ordinal))
				{
					Console.WriteLine("ERROR: invalid file name " + filename);
					OnItem_OnError("Invalid file name " + filename);
					return;
				}
				// WriteAllBytes replaces any file of the same name; the panel then receives the
				// folder, file name and bytes.
				System.IO.File.WriteAllBytes(fullPath, data);
				
				mApp.HideLoadingPanel();
				mPurchasePanel.DownloadComplete(filePath,filename, data);

			};

Uri myUri = new Uri( @Config.S3_IMAGEBUCKET_LOCATION + Uri.EscapeUriString(mStoreItem.File));

Console.WriteLine(@Config.S3_IMAGEBUCKET_LOCATION + Uri.EscapeUriString(mStoreItem.File));
			mWebClient.DownloadDataAsync (myUri);

		}

		public virtual void OnItem_OnExternalSuccess(string aString)
		{
			mApp.ChangeLoadingPanel(aString);
			mApp.HideLoadingPanel(3000);
			// The item is saved first because RemoveFlow runs Exit, which sets mStoreItem to null
			// before mOnComplete is called.
			StoreItem item = mStoreItem;
			mController.RemoveFlow(this);

			if(mOnComplete != null) mOnComplete(item);
		}

		// Panel Handlers
		public virtual void OnItem_OnCancel(){
			// The cancel callback runs while the flow is still attached; RemoveFlow then triggers
			// Exit.
			if(mOnCancel != null) mOnCancel();
			mController.RemoveFlow(this);
		}

		public virtual void OnItem_OnGoToItem(StoreItem aStoreItem){
			CydeRio_Tracker.TrackEvent("Purchase","Go To Purchase", mStoreItem.Name);
		}

		public virtual void OnItem_OnRequestItem(StoreItem aStoreItem){
			CydeRio_Tracker.TrackEvent("Purchase","Request Item", mStoreItem.Name);
		}

		// Handle error
		public virtual void OnItem_OnError(string aReason)
		{
			// Errors show the reason and hide the loading panel but leave the flow and panel open,
			// so buy or cancel can still be pressed.
			mApp.ChangeLoadingPanel(aReason);
			mApp.HideLoadingPanel(3000);
		}

	}
}
