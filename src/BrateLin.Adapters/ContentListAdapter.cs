/*
 * Binds a list of Content items to an Android list view, with layout choice and drawing delegated
 * to a BaseCell. SetData swaps in a new list and triggers a rebind. GetView tags both the row and
 * its inner LinearLayout with the position and wires taps on that LinearLayout to
 * resourceSelected, which maps the tag back to an item and raises ResourceSelected. Binding the
 * last row raises LoadMoreData so a listener can append items.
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
using Java.Lang;
using Square.Picasso;
using System;
using System.Collections.Generic;
using Console = System.Console;

namespace BrateLin.Adapters
{
    public class ContentListAdapter : BaseAdapter<Content>
    {
        public delegate void LoadMoreDataHandler();
        public event LoadMoreDataHandler LoadMoreData;
        public delegate void ContentSelectedHandler(Content aSelectedContent);
        public event ContentSelectedHandler ResourceSelected;

        protected LayoutInflater mLayoutInflator;
        protected List<Content> mContent;
        protected BaseCell mOnSetupCell;
        /// <summary>
        /// Reported as ViewTypeCount, so BaseCell.GetViewType must return values from 0 to this
        /// number minus one.
        /// </summary>
        protected int mViewTypes;

        public ContentListAdapter(LayoutInflater aLayourInflator, List<Content> resources, BaseCell aOnSetupCell)
        {
            mLayoutInflator = aLayourInflator;
            mContent = resources;

            mOnSetupCell = aOnSetupCell;
            mViewTypes = 1;
        }
        public ContentListAdapter(LayoutInflater aLayourInflator, List<Content> resources, BaseCell aOnSetupCell, int aViewTypes)
        {
            mLayoutInflator = aLayourInflator;
            mContent = resources;

            mOnSetupCell = aOnSetupCell;
            mViewTypes = aViewTypes;
        }

        /// <summary>
        /// Only the reference changes; Count, the indexer and GetView all read the new list from
        /// here on, and NotifyDataSetChanged makes the visible rows rebind against it.
        /// </summary>
        public void SetData(List<Content> aContent)
        {
            mContent = aContent;
            NotifyDataSetChanged(); ;
        }

        public override int Count
        {
            get { return mContent.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Content this[int position]
        {
            get { return mContent[position]; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var content = mContent[position];

            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                // The row layout comes from the BaseCell for this position's view type; false
                // keeps the inflater from attaching the view to parent.
                view = mLayoutInflator.Inflate(mOnSetupCell.GetResourceId(GetItemViewType(position)), parent, false);
            }
            // The row root and its inner LinearLayout both carry the position.
            view.Tag = position;
            // Each BaseCell layout needs a LinearLayout with this id, because LL is used without a
            // null check.
            LinearLayout LL = view.FindViewById<LinearLayout>(Resource.Id.veryBasicLL);
            LL.Tag = position;
            // Unsubscribing first keeps a recycled row from holding the handler twice, so one tap
            // raises one event.
            LL.Click -= resourceSelected; LL.Click += resourceSelected;
            mOnSetupCell.DrawCell(view, content);
            // For example, with 30 items, binding position 29 meets 29 + 1 == 30 and fires
            // LoadMoreData. This repeats whenever that row is bound again.
            if (position + 1 == mContent.Count && LoadMoreData != null)
            {
                LoadMoreData();
            }

            return view;
        }

        void resourceSelected(object sender, EventArgs e)
        {
            if (ResourceSelected != null)
            {
                int id = -1;
                // A missing tag becomes "" and a non-numeric tag fails to parse, so such taps are
                // ignored instead of throwing.
                if (int.TryParse(((View)sender).Tag?.ToString() ?? "", out id))
                {
                    Console.WriteLine("YO!");
                    var contentIndex = int.Parse(((View)sender).Tag.ToString());
                    ResourceSelected(mContent[contentIndex]);
                }
            }
        }

        public override int GetItemViewType(int position)
        {
            return mOnSetupCell.GetViewType(position);
        }

        public override bool IsEmpty
        {
            // Always false, so the list's empty view is never shown, even when mContent is empty.
            get { return false; }
        }

        public override int ViewTypeCount
        {
            get { return mViewTypes; }
        }

    }
}
