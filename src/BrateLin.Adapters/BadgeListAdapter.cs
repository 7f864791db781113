/*
 * Binds a list of Badge objects to an Android list view and hands layout choice and drawing to a
 * BaseCell. GetView reuses or inflates a row and lets the BaseCell draw it. It then tags the row's
 * inner LinearLayout with its position and routes taps on that LinearLayout to resourceSelected,
 * which turns the tag back into a badge and raises ResourceSelected. Binding the last row raises
 * LoadMoreData so a listener can append items. The list is held by reference, so the caller's
 * later changes to it are what Count and GetView read.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using System;
using System.Collections.Generic;

namespace BrateLin.Adapters
{
    public class BadgeListAdapter : BaseAdapter<Badge>
    {
        public delegate void LoadMoreDataHandler();
        /// <summary>
        /// Raised every time the final row is bound. Scrolling back to the end can raise it again
        /// before new data arrives, so handlers need to tolerate repeat calls.
        /// </summary>
        public event LoadMoreDataHandler LoadMoreData;
        public delegate void BadgeSelectedHandler(Badge aSelectedContent);
        public event BadgeSelectedHandler ResourceSelected;

        protected LayoutInflater mLayoutInflator;
        protected List<Badge> mBadges;
        protected BaseCell mOnSetupCell;
        /// <summary>
        /// Reported to the list as ViewTypeCount. Android requires GetItemViewType to return values
        /// from 0 to this number minus one for row recycling to work.
        /// </summary>
        protected int mViewTypes;

        public BadgeListAdapter(LayoutInflater aLayourInflator, List<Badge> resources, BaseCell aOnSetupCell)
        {
            mLayoutInflator = aLayourInflator;
            mBadges = resources;

            mOnSetupCell = aOnSetupCell;
            // Without an explicit count, every row is treated as one view type, so
            // BaseCell.GetViewType must return 0.
            mViewTypes = 1;
        }
        public BadgeListAdapter(LayoutInflater aLayourInflator, List<Badge> resources, BaseCell aOnSetupCell, int aViewTypes)
        {
            mLayoutInflator = aLayourInflator;
            mBadges = resources;

            mOnSetupCell = aOnSetupCell;
            mViewTypes = aViewTypes;
        }

        public override int Count
        {
            get { return mBadges.Count; }
        }

        public override long GetItemId(int position)
        {
            // The id is simply the position, so it changes whenever items are inserted or removed
            // ahead of it.
            return position;
        }

        public override Badge this[int position]
        {
            get { return mBadges[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var resource = mBadges[position];

            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                // The layout id comes from the BaseCell for this position's view type. Passing
                // parent with false applies the parent's layout params without attaching the view.
                view = mLayoutInflator.Inflate(mOnSetupCell.GetResourceId(GetItemViewType(position)), parent, false);
            }

            // Every layout the BaseCell returns must contain a LinearLayout with this id, because
            // the calls below dereference LL without a null check.
            LinearLayout LL = view.FindViewById<LinearLayout>(Resource.Id.veryBasicLL);

            mOnSetupCell.DrawCell(view, resource);
            // The position is stored on the view because recycled views move between positions;
            // resourceSelected reads the tag at tap time, not at bind time.
            LL.Tag = position;
            // Removing the handler before adding it keeps a recycled view from holding it twice,
            // so one tap raises one ResourceSelected.
            LL.Click -= resourceSelected; LL.Click += resourceSelected;
            // For example, with 20 badges, binding position 19 gives 19 + 1 == 20 and fires
            // LoadMoreData.
            if (position + 1 == mBadges.Count && LoadMoreData != null)
            {
                LoadMoreData();
            }

            return view;
        }

        void resourceSelected(object sender, EventArgs e)
        {
            if (ResourceSelected != null)
            {
                // The tag holds the int set in GetView; a round trip through its string form
                // recovers the index, so tag 3 selects mBadges[3].
                var contentIndex = int.Parse(((View)sender).Tag.ToString());
                ResourceSelected(mBadges[contentIndex]);
            }
        }

        public override int GetItemViewType(int position)
        {
            return mOnSetupCell.GetViewType(position);
        }

        public override bool IsEmpty
        {
            // Always false, so the AdapterView never shows its empty view, even when there are no
            // badges.
            get { return false; }
        }

        public override int ViewTypeCount
        {
            get { return mViewTypes; }
        }

    }
}
