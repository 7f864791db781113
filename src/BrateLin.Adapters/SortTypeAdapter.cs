/*
 * Spinner adapter that shows the Lang text of each SortType in a single-TextView layout. The
 * closed spinner view uses a colour that starts as ThemeConfig.SpinnerTextColor and can be changed
 * with SetTextColor. Drop-down rows never set a colour and keep the layout's own. GetItem returns
 * the Lang string, not the SortType, so callers map selections back through the position.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget; 
using CydeRio.Core;
using System;
using System.Collections.Generic;

namespace BrateLin.Adapters
{
    public class SortTypeAdapter : BaseAdapter
 	{
        protected Activity mActivity;
        protected List<SortType> mItems;
        /// <summary>
        /// Read on every GetView, so a change affects views bound after it.
        /// </summary>
        protected Android.Graphics.Color mColor;

        public SortTypeAdapter(Activity context, List<SortType> aSortTypes)
		: base()
		{
			mActivity = context;
			mItems = aSortTypes;
            mColor = ThemeConfig.SpinnerTextColor;
		}
        public void SetTextColor(Android.Graphics.Color aColor)
        {
            // The spinner view already on screen keeps its old colour until it is bound again.
            mColor = aColor;
        }
        public override View GetView(int position, View convertView, ViewGroup parent) 
		{
			View view = convertView;
			if (view == null) // otherwise create a new one 
			{
				// A null root means the layout's root-level layout attributes are not applied by
				// this call.
				view = mActivity.LayoutInflater.Inflate(Resource.Layout.LayoutForAdapters, null);
			}
			view.FindViewById<TextView>(Resource.Id.textView1).Text = mItems[position].Lang;
			view.FindViewById<TextView>(Resource.Id.textView1).SetTextColor(mColor);
			return view;
		}

		public override View GetDropDownView(int position, View convertView, ViewGroup parent) 
		{
			View view = convertView;
			if (view == null)
			{
				view = mActivity.LayoutInflater.Inflate(Resource.Layout.LayoutForAdapters, null);
			}
			// No colour is applied here, so drop-down text uses the colour defined in the layout.
			view.FindViewById<TextView>(Resource.Id.textView1).Text = mItems[position].Lang;
			return view;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override Java.Lang.Object GetItem(int position) 
		{
			// The string is converted to a Java string for the platform, so SelectedItem gives the
			// Lang text.
			return mItems[position].Lang;
		}

		public override int Count 
		{
			get { return mItems.Count; }
		}
	}
}
