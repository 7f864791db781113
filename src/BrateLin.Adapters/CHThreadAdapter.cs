/*
 * Feeds a list of CHThread items to an ExpandableListView: each thread is a group, and its
 * Children are that group's rows. Both group and child rows are drawn by a BaseCell. Before
 * drawing, the adapter copies its moderator flag onto the item, so changing ModeratorEnabled only
 * affects rows bound afterwards. Every group view expands its own group, so threads are always
 * shown open. onLoadMore fires when the last thread is bound and has no children, or when the last
 * child of the last thread is bound. After Dispose the adapter's references are null and it must
 * not be used again.
 */
using System;
using Android.Views;
using Android.Widget;

using Android.App;
using System.Collections.Generic;
using CydeRio.Core;
using Android.Webkit;
using System.Collections.Concurrent;

namespace BrateLin.Adapters
{
	public class  CHThreadAdapter : BaseExpandableListAdapter  
	{ 
        /// <summary>
        /// Can fire more than once at the same end of the list, because both group and child
        /// binding raise it.
        /// </summary>
        public event OnUserInput_Empty onLoadMore;

        protected List<CHThread> mThreads;
        protected Activity mContext;
        protected BaseCell mBaseCell;
        protected ExpandableListView mView;
        /// <summary>
        /// Not stored on the threads until they are bound; GetGroupView and GetChildView copy it
        /// onto each item just before drawing.
        /// </summary>
        protected bool mModerator;

        public bool ModeratorEnabled
        {
            get { return mModerator; }
            set { mModerator = value; }
        }
        public List<CHThread> Threads
        {
            get { return mThreads;}
            set { mThreads = value;}
        }
        public CHThreadAdapter(Activity aContext, List<CHThread> aList, BaseCell aBaseCell, ExpandableListView aView, bool aModerator)
			: base()
		{           
			mContext = aContext;
            mThreads = aList;
            mBaseCell = aBaseCell;
            mView = aView;
            mModerator = aModerator;
        }

        protected override void Dispose(bool disposing)
        {
            // Once these are null, any later call to GroupCount, GetGroupView or GetChildrenCount
            // throws, so the list must drop the adapter before it is disposed.
            mThreads = null;
            mContext = null;
            mBaseCell = null;
            mView = null;
            base.Dispose(disposing);
        }
        public override int GroupCount
        {
            get { return mThreads.Count; }
        }
        
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                int resourceId = mBaseCell.GetGroupResourceId(groupPosition);
                // With a null root, the root-level layout attributes in the row XML are not turned
                // into layout params by this call.
                view = mContext.LayoutInflater.Inflate(resourceId, null);
            }
            // Set before DrawCell so the cell can read the flag while drawing this thread.
            mThreads[groupPosition].Moderator = mModerator;
            mBaseCell.DrawCell(view, mThreads[groupPosition]);

            // Expanding on every bind means a group the user collapses opens again the next time
            // its header is bound.
            mView.ExpandGroup(groupPosition);
            // For example, with 5 threads, thread 4 having no children fires here. If thread 4 has
            // 2 children, the event instead fires from GetChildView when child 1 is bound.
            if (groupPosition == mThreads.Count - 1 && mThreads[groupPosition].Children.Count == 0 && onLoadMore != null)
            {
                onLoadMore();
            }
            return view;
        }
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                int resourceId = mBaseCell.GetChildResourceId(groupPosition, childPosition);
                view = mContext.LayoutInflater.Inflate(resourceId, null);
            }
            var child = mThreads[groupPosition].Children[childPosition];
            child.Moderator = this.mModerator;
            if (isLastChild)
            {
                // Set before DrawCell so the cell can style the final child row differently.
                child.IsLast = true; 
                if (groupPosition == mThreads.Count - 1 && onLoadMore != null)
                {
                    onLoadMore();
                }
            }
            mBaseCell.DrawCell(view, child);
            return view;
        }
        public override int GetChildrenCount(int groupPosition)
        {
            return mThreads[groupPosition].Children.Count;
        }
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // The list gets no data object for a child; rows read their data from mThreads inside
            // GetChildView instead.
            return null;// don't have to override
        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            // The child id is its position within the group, so the same id repeats across groups.
            return childPosition;
        }
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;// don't have to override
        }
        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Returning false makes the list treat child rows as disabled, so any tap handling has
            // to live inside the child views themselves.
            return false;
        }
        public override bool HasStableIds
        {
            get { return true; }
        }

        public override bool IsEmpty
        {
            // Always false, so the list never shows an empty view, even with no threads.
            get { return false; }
        }

    }
}
