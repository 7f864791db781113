/*
 * Spinner adapter that shows the Lang text of each SortType in a single-TextView layout. The
 * closed view's text colour is read from ThemeConfig.SpinnerTextColor on every bind, so a theme
 * change shows up on the next bind. Drop-down rows keep the layout's own colour. GetItem returns
 * the Lang string rather than the SortType.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using CydeRio.Core;

using System;
using System.Collections.Generic;

namespace BrateLin.Adapters
{
    public class SpinnerAdapter : BaseAdapter
 	{
        protected Activity mActivity;
        protected List<SortType> mSortTypes;
		public SpinnerAdapter(Activity context, List<SortType> aSortTypes)
		: base()
		{
			mActivity = context;
			mSortTypes = aSortTypes;
		}

		public override View GetView(int position, View convertView, ViewGroup parent) 
		{
			View view = convertView;
			if (view == null)
			{
				// A null root means the root-level layout attributes in LayoutForAdapters are not
				// applied by this call.
				view = mActivity.LayoutInflater.Inflate(Resource.Layout.LayoutForAdapters, null);
			}
			view.FindViewById<TextView>(Resource.Id.textView1).Text = mSortTypes[position].Lang;
			// Reading the colour here, instead of caching it, picks up the current theme value
			// whenever the view is bound.
			view.FindViewById<TextView>(Resource.Id.textView1).SetTextColor(ThemeConfig.SpinnerTextColor);
			return view;
		}

		public override View GetDropDownView(int position, View convertView, ViewGroup parent) 
		{
			View view = convertView;
			if (view == null)
			{
				view = mActivity.LayoutInflater.Inflate(Resource.Layout.LayoutForAdapters, null);
			}
			// No colour is set for drop-down rows, so they use the layout's default text colour.
			view.FindViewById<TextView>(Resource.Id.textView1).Text = mSortTypes[position].Lang;
			return view;
		}

		public override long GetItemId(int position)
		{
			return position;
		}

		public override Java.Lang.Object GetItem(int position) 
		{
			// Callers reading SelectedItem get the Lang text; the SortType itself is reached
			// through the position.
			return mSortTypes[position].Lang;
		}

		public override int Count 
		{
            get { return mSortTypes.Count; }
		}
	}
}
