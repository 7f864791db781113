/*
 * Fills a grid with StoreItem cells built from one fixed layout. Each cell shows an icon loaded by
 * Picasso, the item's name, a subtitle with the coin cost, the minimum level and an optional
 * expiry, and a check mark when the user has already purchased the item. The tap handler is
 * attached once when a cell is inflated, and each bind refreshes the cell's position tag, so
 * storeItemSelected always resolves the current item. SetTheme runs last on every bind as a hook
 * for subclasses.
 */
using Android.App;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;

using System;
using System.Collections.Generic;
using CydeRio.Core;
using Android.Runtime;
using Square.Picasso;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Graphics.Drawables;

namespace BrateLin.Adapters
{
	public class StoreGridAdapter : BaseAdapter<StoreItem>
	{
        public delegate void StoreItemSelectedHandler(StoreItem selectedStoreItem);
        public event StoreItemSelectedHandler StoreItemSelected;


        private Activity mParentActivity;
        private List<StoreItem> mStoreItems;

		public StoreGridAdapter(Activity parentActivity, List<StoreItem> storeItems)
		{
            mParentActivity = parentActivity;
            mStoreItems = storeItems;
		}

		public override int Count
		{
			get { return mStoreItems.Count; }
		}

		public override long GetItemId(int position)
		{
			return position;
		}

        public override StoreItem this[int position]
        {
            get { return mStoreItems[position]; }
        }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            var storeItem = mStoreItems[position];

            View view = convertView;
            if (view == null)
            {
                view = mParentActivity.LayoutInflater.Inflate(Resource.Layout.cell_storeitem, parent, false);
                // Only newly inflated cells get the handler, so recycled cells are never
                // subscribed twice. The tag set below keeps their index current.
                view.Click += storeItemSelected;
            }
            view.Tag = position;

            // Picasso loads the image asynchronously and scales it to fit inside the ImageView.
            // Loading into a recycled ImageView replaces any earlier request for that view.
            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(storeItem.Icon)).Fit().CenterInside().Into(view.FindViewById<ImageView>(Resource.Id.imageViewIcon));
            view.FindViewById<TextView>(Resource.Id.textViewTitle).Text = storeItem.Name;
            // For example, NumCoins 50, MinLevel 3 and ExpiresIn "2 days" give "50 coins, level 3,
            // ends in 2 days"; a null or empty ExpiresIn drops the last part.
            view.FindViewById<TextView>(Resource.Id.textViewSubTitle).Text = storeItem.NumCoins + " coins, level " + storeItem.MinLevel
                + (string.IsNullOrEmpty(storeItem.ExpiresIn) ? "" : ", ends in " + storeItem.ExpiresIn);
            // Gone, not Invisible, so an unpurchased item's check mark takes up no space.
            view.FindViewById<ImageView>(Resource.Id.imageViewCheck).Visibility = storeItem.UserPurchased ? ViewStates.Visible : ViewStates.Gone;

            SetTheme(view);
            return view;
		}

		public void OnLoaded(ImageView imageView, Drawable loadedDrawable, String url, bool loadedFromCache)
		{
			imageView.SetImageDrawable(loadedDrawable);
		}

        /// <summary>
        /// Empty here and called after every field is set, so an override can restyle the finished
        /// cell.
        /// </summary>
        protected virtual void SetTheme(View view)
        {
        }

        void storeItemSelected(object sender, EventArgs e)
        {
            if (StoreItemSelected != null)
            {
                // The tag holds the int set in GetView, so a tag of 4 selects mStoreItems[4].
                var itemIndex = int.Parse(((View)sender).Tag.ToString());
                StoreItemSelected(mStoreItems[itemIndex]);
            }
        }
    }
}
