/*
 * An activity showing store items in a grid, a coins-and-level label, and sort and help buttons
 * that each raise a matching event. SetContentView loads the layout and runs SetupUI, which looks
 * up the views by tag and wires the buttons. SetStoreItems replaces the grid adapter on the UI
 * thread and forwards its item selection to onViewItem. The user may arrive before or after the
 * views exist, so SetUserItem stores it, and both SetUserItem and SetStoreItems refresh the label,
 * which is skipped while the label or the user is null.
 */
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
        public const int COINSLABEL = 20;
        public const int EXPIRINGBUTTON = 30;
        public const int NEWESTBUTTON = 40;
        public const int USERBUTTON = 50;
        public const int HELPBUTTON = 60;

        // MARK: Fields
        protected User mUser;
        protected GridView mGridView;
        protected TextView mCoinsLabel;
        protected BrateLin.Adapters.StoreGridAdapter mAdapter;

        // MARK: Events
        public event OnUserInput_SelectStoreItem onViewItem;
        
        public event OnUserInput_Empty onViewHelp;
        public event OnUserInput_Empty onViewUsers;
        public event OnUserInput_Empty onViewNewest;
        public event OnUserInput_Empty onViewExpiring;

        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);
                // SetupUI runs in the same UI-thread action as the layout, so the tagged views
                // already exist.
                SetupUI();
            });
        }

        public override void OnBackPressed()
        {
            // Back presses go to the parent activity rather than being handled by this one.
            Parent.OnBackPressed();
        }

        protected virtual void SetupUI()
        {
            mGridView = Utils.CastedViewWithTag<GridView>(this, COLLECTIONVIEW);
            mCoinsLabel = Utils.CastedViewWithTag<TextView>(this, COINSLABEL);

            TextView lExpiring = Utils.CastedViewWithTag<TextView>(this, EXPIRINGBUTTON);
            TextView lNewest = Utils.CastedViewWithTag<TextView>(this, NEWESTBUTTON);
            TextView lUser = Utils.CastedViewWithTag<TextView>(this, USERBUTTON);
            // Button captions come from Lang, so they follow whatever strings that class supplies.
            lExpiring.Text = Lang.SORT_STORE_EXPIRING;
            lNewest.Text = Lang.SORT_STORE_ALL;
            lUser.Text = Lang.SORT_STORE_PURCHASES;
            lExpiring.Click += (sender, e) => onViewExpiring?.Invoke();
            lNewest.Click += (sender, e) => onViewNewest?.Invoke();
            lUser.Click += (sender, e) => onViewUsers?.Invoke();
            Utils.CastedViewWithTag<TextView>(this, HELPBUTTON).Click += (sender, e) => onViewHelp?.Invoke();
        }

        // MARK: Public Methods
        public void SetStoreItems(List<StoreItem> aStoreItems)
        {
            CydeRio_Tools.RunOnUIThread(() =>
			{
                // A new adapter is built on every call, so the grid shows exactly the latest list
                // and the previous adapter's handler is dropped with it.
                mAdapter = new BrateLin.Adapters.StoreGridAdapter(this, aStoreItems);
                mAdapter.StoreItemSelected += (StoreItem aItem) => onViewItem?.Invoke(aItem);
                mGridView.Adapter = mAdapter;
                // Re-applies the stored user so the label is current once the items arrive.
                UpdateUserItem(mUser);
            });
        }

        public void SetUserItem(User aUser)
        {
            mUser = aUser;
            // Updating here as well as in SetStoreItems covers both orders in which the user and
            // items can arrive.
            UpdateUserItem(aUser);
        }
        
        public void UpdateUserItem(User aUser)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                // The label is null until SetupUI has run and the user until SetUserItem is
                // called; in either case the update is skipped.
                if (mCoinsLabel != null && aUser != null)
                {
                    // For example, 120 coins and rank 3 give "120 coins, level 3".
                    mCoinsLabel.Text = aUser.Coins + " coins, level " + aUser.Rank;
                }
            });
        }
    }
}
