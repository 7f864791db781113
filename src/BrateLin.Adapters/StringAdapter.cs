/*
 * Spinner adapter that shows plain strings in a single-TextView layout. The closed spinner view
 * uses a colour that starts as ThemeConfig.SpinnerTextColor and can be replaced with SetTextColor.
 * Drop-down rows never set a colour and keep the layout's own. GetItem returns the string itself,
 * so a spinner's selected item is the displayed text.
 */
using Android.App;
using Android.Views;
using Android.Widget;

using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics; 
using CydeRio.Core;

namespace BrateLin.Adapters
{
    public class StringAdapter : BaseAdapter
    {
        protected Activity mActivity;
        protected List<string> mItems;
        /// <summary>
        /// Read on every GetView, so views bound after a change pick up the new colour.
        /// </summary>
        protected Color mColor;
        public StringAdapter(Activity context, List<string> aItems)
        : base()
        {
            mActivity = context;
            mItems = aItems;
            mColor = ThemeConfig.SpinnerTextColor;
        }
        public void SetTextColor(Color aColor)
        {
            // The spinner view already shown keeps its old colour until the spinner binds it
            // again.
            mColor = aColor;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // otherwise create a new one 
            {
                // With a null root, the root-level layout attributes of LayoutForAdapters are not
                // applied by this call.
                view = mActivity.LayoutInflater.Inflate(Resource.Layout.LayoutForAdapters, null);
            }
            view.FindViewById<TextView>(Resource.Id.textView1).Text = mItems[position];
            // Applied on every bind, so a recycled view always takes the current colour.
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
            // No colour is set here, so drop-down text uses the layout's default.
            view.FindViewById<TextView>(Resource.Id.textView1).Text = mItems[position];
            return view;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // The C# string is converted to a Java string for the platform.
            return mItems[position];
        }

        public override int Count
        {
            get { return mItems.Count; }
        }
    }
}
