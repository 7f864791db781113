/*
 * Pager adapter that creates one fragment per Content item, with the fragment type supplied at
 * runtime. SetData must run before the pager asks for Count or pages, because mContent is null
 * until then. GetItem creates the fragment by reflection, casts it to IContentFragment and passes
 * it its content and the select callback. TheFragment returns whichever fragment GetItem made most
 * recently. Both DestroyItem overloads catch any exception from the base teardown, write it to the
 * console and carry on.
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
    public class SliderFragmentAdapter : FragmentStatePagerAdapter
    {
        List<Content> mContent;
        OnUserInput_SelectContent mOnSelectResource;
        Type mFragmentClass;


        /// <summary>
        /// Overwritten by each GetItem call. Because the pager also builds pages next to the one on
        /// screen, this is not necessarily the visible fragment.
        /// </summary>
        Fragment mFragment;

        public Fragment TheFragment
        {
            get { return mFragment; }
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        protected SliderFragmentAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SliderFragmentAdapter(FragmentManager fm) : base(fm)
        {
        }

        public void SetData(Type aFragmentClass, List<Content> aFeatured, OnUserInput_SelectContent aOnSelectResource)
        {
            mContent = aFeatured;
            mOnSelectResource = aOnSelectResource;
            mFragmentClass = aFragmentClass;
        }

        public override Fragment GetItem(int position)
        {
            // mFragmentClass must be a Fragment with a public parameterless constructor that
            // implements IContentFragment; otherwise creation or the cast throws.
            mFragment = (Fragment)Activator.CreateInstance(mFragmentClass);
            ((IContentFragment)mFragment).SetContent(mContent[position], mOnSelectResource);

            return mFragment;
        }

        public override void DestroyItem(View container, int position, Java.Lang.Object @object)
        {
            try
            {
                // Any exception from the base teardown is logged with its details and swallowed,
                // so the pager keeps running.
                base.DestroyItem(container, position, @object);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fragment bogeys!" + ex.ToString());
            }
        }
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            try
            {
                base.DestroyItem(container, position, @object);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Fragment bogeys!" + ex.ToString());
            }
        }
        /// <summary>
        /// Follows whatever list SetData last supplied, so it throws if it is read before SetData.
        /// </summary>
        public override int Count
        {
            get
            {
                return mContent.Count;
            }
        }
    }


}
