/*
 * Binds a list of UserList objects to an Android list view and delegates layout choice and drawing
 * to a BaseCell. GetView reuses or inflates a row and lets the BaseCell draw it. It then stores
 * the row's position on its inner LinearLayout and sends taps on that LinearLayout to
 * resourceSelected, which maps the position back to an item and raises ResourceSelected. Binding
 * the last row raises LoadMoreData so a listener can append more lists. The list is held by
 * reference, so the caller's later changes are what Count and GetView read.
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
    public class UserListsAdapter : BaseAdapter<UserList>
    {
        public delegate void LoadMoreDataHandler();
        /// <summary>
        /// Raised every time the final row is bound. Scrolling back to the end can raise it again
        /// before new data arrives, so handlers need to tolerate repeat calls.
        /// </summary>
        public event LoadMoreDataHandler LoadMoreData;
        public delegate void UserSelectHandler(UserList aSelectedContent);
        public event UserSelectHandler ResourceSelected;

        protected LayoutInflater mLayoutInflator;
        protected List<UserList> mUsers;
        protected BaseCell mOnSetupCell;
        /// <summary>
        /// Reported as ViewTypeCount. Android requires GetItemViewType to return values from 0 to
        /// this number minus one for row recycling to work.
        /// </summary>
        protected int mViewTypes;

        public UserListsAdapter(LayoutInflater aLayourInflator, List<UserList> resources, BaseCell aOnSetupCell)
        {
            mLayoutInflator = aLayourInflator;
            mUsers = resources;

            mOnSetupCell = aOnSetupCell;
            // Without an explicit count, all rows are one view type, so BaseCell.GetViewType must
            // return 0.
            mViewTypes = 1;
        }
        public UserListsAdapter(LayoutInflater aLayourInflator, List<UserList> resources, BaseCell aOnSetupCell, int aViewTypes)
        {
            mLayoutInflator = aLayourInflator;
            mUsers = resources;

            mOnSetupCell = aOnSetupCell;
            mViewTypes = aViewTypes;
        }

        public override int Count
        {
            get { return mUsers.Count; }
        }

        public override long GetItemId(int position)
        {
            // The id is the position, so it changes whenever items are inserted or removed ahead
            // of it.
            return position;
        }

        public override UserList this[int position]
        {
            get { return mUsers[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var resource = mUsers[position];

            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                // The layout id comes from the BaseCell for this position's view type. Passing
                // false lets parent supply layout params without attaching the view.
                view = mLayoutInflator.Inflate(mOnSetupCell.GetResourceId(GetItemViewType(position)), parent, false);
            }

            // Each BaseCell layout must contain a LinearLayout with this id, since LL is
            // dereferenced without a null check.
            LinearLayout LL = view.FindViewById<LinearLayout>(Resource.Id.veryBasicLL);

            mOnSetupCell.DrawCell(view, resource);
            // The position is kept on the view because recycled rows change position;
            // resourceSelected reads it when the tap happens.
            LL.Tag = position;
            // Unsubscribing first keeps a recycled row from holding the handler twice, so each tap
            // raises ResourceSelected once.
            LL.Click -= resourceSelected; LL.Click += resourceSelected;
            // For example, with 15 lists, binding position 14 gives 14 + 1 == 15 and fires
            // LoadMoreData.
            if (position + 1 == mUsers.Count && LoadMoreData != null)
            {
                LoadMoreData();
            }

            return view;
        }

        void resourceSelected(object sender, EventArgs e)
        {
            if (ResourceSelected != null)
            {
                // Recovers the int stored in GetView, so a tag of 2 selects mUsers[2].
                var contentIndex = int.Parse(((View)sender).Tag.ToString());
                ResourceSelected(mUsers[contentIndex]);
            }
        }

        public override int GetItemViewType(int position)
        {
            return mOnSetupCell.GetViewType(position);
        }

        public override bool IsEmpty
        {
            // Always false, so the list's empty view is never shown, even when there are no items.
            get { return false; }
        }

        public override int ViewTypeCount
        {
            get { return mViewTypes; }
        }

    }
}
