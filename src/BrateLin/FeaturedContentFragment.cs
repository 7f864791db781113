/*
 * Shows one featured content item as an image with its name and description, and reports taps
 * through a callback. SetContent may come before or after the view exists. Whichever of SetContent
 * and OnCreateView runs second, with both content and view present, loads the image and fills the
 * text.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;

namespace BrateLin
{
	public class FeaturedContentFragment : Fragment, IContentFragment
	{
        protected View mView;

        protected Content mContent;
        protected OnUserInput_SelectContent mOnSelectContent;

        protected ImageView mMarkerView;
        protected LinearLayout mLine;
        protected LinearLayout mCampaignContainer;



        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            mView = inflater.Inflate(Resource.Layout.fragment_featuredcontent, container, false);

            if (mContent != null)
            {
                Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(mContent.Image)).Fit().CenterInside().Into(mView.FindViewById<ImageView>(Resource.Id.featuredcontentfragment_image));
            }

            // The tap passes the current mContent, so a later SetContent changes what is reported;
            // without a callback the tap does nothing.
            mView.Click += (sender, e) => 
            {
                mOnSelectContent?.Invoke(mContent); 
            
            };

            if (mContent != null)
            {
                SetupUI();
            }

            return mView;
        }

        public void SetupUI()
        {
            mView.FindViewById<TextView>(Resource.Id.featuredcontentfragment_name).Text = mContent.Name;
            mView.FindViewById<TextView>(Resource.Id.featuredcontentfragment_description).Text = mContent.SocialDescription;
        }

        /// <summary>
        /// Stores the content and callback. If the view already exists it is refreshed at once, so
        /// aResource must not be null then.
        /// </summary>
        public void SetContent(Content aResource, OnUserInput_SelectContent aOnSelectContent)
        {
            mContent = aResource;
            mOnSelectContent = aOnSelectContent;

            if (mView != null)
            {
                Picasso.With(MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(mContent.Image)).Fit().CenterInside().Into(mView.FindViewById<ImageView>(Resource.Id.featuredcontentfragment_image));
                SetupUI();
            }
        }

        /// <summary>
        /// Returns the content last given to SetContent, or null before that.
        /// </summary>
        public Content GetResource()
        {
            return mContent;
        }

    }
}
