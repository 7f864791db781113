/*
 * An activity that shows one store item: its icon, name, HTML description, a price or purchased
 * label, and a Buy or Claim button. SetContentView loads the layout and wires the purchase and
 * cancel buttons to onBuyItem and onCancel. SetStoreItem then stores the item and fills the views
 * on the UI thread. DownloadComplete overwrites the option label with the saved file's name.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using BrateLin;
using Square.Picasso;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class StoreItemPanel : Activity, IStorePurchasePanel
    {
        // MARK: Constants
        public const int CANCELBUTTON 		= 10;
        public const int DESCRIPTIONWEBVIEW = 20;
        public const int ITEMIMAGEVIEW 		= 30;
        public const int ITEMNAME 			= 40;
        public const int ITEMOPTION 		= 50;
        public const int PURCHASEBUTTON 	= 60;
        public const int STOREVIEW 			= 70;

        // MARK: Fields
        protected StoreItem mStoreItem;
        protected User mUserItem;

        // MARK: Events
        public event OnUserInput_SelectStoreItem onBuyItem;
        public event OnUserInput_SelectStoreItem onGoToItem;
        public event OnUserInput_SelectStoreItem onRequestItem;
        public event OnUserInput_Empty onCancel;

        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);
                // The lambda reads mStoreItem when tapped, not when wired, so it reports whichever
                // item SetStoreItem stored last.
                Utils.CastedViewWithTag<TextView>(this, PURCHASEBUTTON).Click += (sender, e) => onBuyItem?.Invoke(mStoreItem);
                Utils.CastedViewWithTag<TextView>(this, CANCELBUTTON).Click += (sender, e) => onCancel?.Invoke();
            });
        }

		//MARK://Protected and Virtual Methods
		protected virtual void SetupUI()
        {
            // Picasso loads the icon in the background; Fit with CenterInside scales it to the
            // view's size without cropping.
            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(mStoreItem.Icon)).Fit().CenterInside().Into(Utils.CastedViewWithTag<ImageView>(this, ITEMIMAGEVIEW));
            Utils.CastedViewWithTag<TextView>(this, ITEMNAME).Text = mStoreItem.Name;
            // The asset folder is used as the base URL, so relative references in the description
            // resolve against app assets; a null description renders as an empty page.
            Utils.CastedViewWithTag<Android.Webkit.WebView>(this, DESCRIPTIONWEBVIEW).LoadDataWithBaseURL("file:///android_asset/", mStoreItem.Description ?? "", "text/html", "UTF-8", null);
            // A purchased item shows SubTextPurchased, or "Purchased" when that is null; otherwise
            // the price, so NumCoins 50 gives "50 coins".
            Utils.CastedViewWithTag<TextView>(this, ITEMOPTION).Text = mStoreItem.UserPurchased ? (mStoreItem.SubTextPurchased ?? "Purchased") : mStoreItem.NumCoins + " coins";
            Utils.CastedViewWithTag<TextView>(this, PURCHASEBUTTON).Text = mStoreItem.UserPurchased ? "Claim" : "Buy";
        }
        
        public void SetUserItem(User aUser)
        {
            mUserItem = aUser;
        }

        public void SetStoreItem(StoreItem aStoreItem)
        {
            mStoreItem = aStoreItem;

			// mStoreItem is set before the action is queued, so SetupUI reads the new item.
			CydeRio_Tools.RunOnUIThread(() =>
			 {
				 SetupUI();
			 });
        }
		
        public void DownloadComplete(string aPath, string aFile, byte[] aBytes)
        {
			CydeRio_Tools.RunOnUIThread(() =>
			{
				// Replaces the price or purchased text with "Saved " plus the file name, e.g.
				// "Saved " + "a.png" gives "Saved a.png".
				Utils.CastedViewWithTag<TextView>(this, ITEMOPTION).Text = "Saved " + aFile;
			});
        }
    }
}
