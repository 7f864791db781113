using System.Collections.Generic;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.App;
using CydeRio.Core;
using BrateLin;

namespace CydeRio.UI.CoreV5
{
    [Activity(Label = "myZALVALIN")]
    public class StoreListPanel : Activity, IStoreListPanel
    {
        // MARK: Constants
        public const int COLLECTIONVIEW = 10;

        // MARK: Fields
        protected User mUser;

        // MARK: Events
        public event OnUserInput_SelectStoreItem onViewItem;
        
        public event OnUserInput_Emtpy onViewHelp;
        public event OnUserInput_Emtpy onViewUsers;
        public event OnUserInput_Emtpy onViewNewest;
        public event OnUserInput_Emtpy onViewExpiring;

        // MARK: Public Methods
        public void SetStoreItems(List<StoreItem> aStoreItems)
        {
            CydeRio_Tools.RunOnUIThread(() =>
			{
            });
        }

        public void SetUserItem(User aUser)
        {
            mUser = aUser;
        }
        
        public void UpdateUserItem(User aUser)
        {
        }
    }
}
