/*
 * Pager adapter that gives each string in a list its own fragment. The fragment type is chosen at
 * runtime and created by reflection. Each new fragment receives its string and its position
 * through IStringFragment.
 */
using Android.Widget;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Graphics;
using Android.Views;

using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using CydeRio.Core;


namespace BrateLin.Adapters
{
    public class StringFragmentAdapter : FragmentStatePagerAdapter
    {
        List<string> mContent;
        Type mFragmentClass;

        /// <summary>
        /// The list is kept by reference, so Count follows the caller's list.
        /// </summary>
        public StringFragmentAdapter(Type aFragmentClass, List<string> aFeatured, FragmentManager fm) : base(fm)
        {
            mContent = aFeatured;
            mFragmentClass = aFragmentClass;
        }

        public override Fragment GetItem(int position)
        {
            // mFragmentClass must be a Fragment with a public parameterless constructor that
            // implements IStringFragment, or creation or the cast throws.
            var frag = (Fragment)Activator.CreateInstance(mFragmentClass);
            ((IStringFragment)frag).SetString(mContent[position], position);

            return frag;
        }

        public override int Count
        {
            get
            {
                return mContent.Count;
            }
        }
    }
}
