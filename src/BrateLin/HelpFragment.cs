/*
 * Shows one help image whose drawable resource id is passed in as a decimal string.
 */
using System;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;

namespace BrateLin
{
	public class HelpFragment : Fragment, IStringFragment
	{
        protected View mView;
        protected string mContent;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            mView = inflater.Inflate(Resource.Layout.fragment_help, container, false);

            // mContent must hold that id before the view is created, since it is converted with
            // Convert.ToInt32 here.
            mView.FindViewById<ImageView>(Resource.Id.helpfragment_image).SetImageResource(Convert.ToInt32( mContent));
            return mView;
        }

        /// <summary>
        /// Only stores the string; aPosition is not used.
        /// </summary>
        public void SetString(string aResource, int aPosition)
        {
            mContent = aResource;
        }
       
    }
}
