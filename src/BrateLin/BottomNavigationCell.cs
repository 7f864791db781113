/*
 * Drives a five-tab bottom bar, a live banner and an album-artwork area inside a given view.
 * SetupUI runs on the UI thread from the constructor. It finds the views, wraps each tab in an
 * ImageNavButton and hides the live banner. A tab press reaches OnNavButtonPressed through the
 * OnNavClicked delegate, which turns the button's list index into a navigation URL. SetPage maps
 * the first bucket of a page back to a highlighted tab, and SelectButton leaves at most one tab
 * highlighted. Every view field stays null until SetupUI has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Square.Picasso;
using System.Web;

namespace BrateLin
{
	public class BottomNavigationCell
    {
        /// <summary>
        /// Pairs a tab's container, icon and label with its normal and highlighted drawables;
        /// Select switches both the label colour and the icon between the two states.
        /// </summary>
        public class ImageNavButton
        {
            public TextView mTextView;
            public ImageView mImage;
            public LinearLayout mContainer;
            protected bool mSelected;

            /// <summary>
            /// Label colours applied by Select; they are public static fields, so changing one
            /// affects every button drawn afterwards.
            /// </summary>
            public static Android.Graphics.Color SELECTEDCOLOR = Android.Graphics.Color.Rgb(33, 189, 250);
            public static Android.Graphics.Color STANDARDCOLOR = Android.Graphics.Color.Rgb(114, 114, 114);

            protected int mSelectedResourceId;
            protected int mStandardResourceId;

            public void Select(bool aSelect)
            {
                if (aSelect == true)
                {
                    mTextView.SetTextColor(SELECTEDCOLOR);
                    mImage.SetImageResource(mSelectedResourceId);
                }
                else
                {
                    mTextView.SetTextColor(STANDARDCOLOR);
                    mImage.SetImageResource(mStandardResourceId);
                }
            }

            /// <summary>
            /// The click handler passes this button back through aClick, so the receiver identifies
            /// the tab by reference, as OnNavButtonPressed does with IndexOf. The label font is set
            /// once here.
            /// </summary>
            public ImageNavButton(LinearLayout aContainer, ImageView aImage, TextView aTextView, int aStandardImage, int aSelectedImage, OnNavClicked aClick)
            {
                mTextView = aTextView;
                mImage = aImage;
                mContainer = aContainer;
                mSelectedResourceId = aSelectedImage;
                mStandardResourceId = aStandardImage;
                mContainer.Click += (sender, e) =>
                {
                    aClick(this);
                };


                mTextView.Typeface = ProjectMainActivity.FONT_REGULAR;
            }
        }

        /// <summary>
        /// Callback type that an ImageNavButton raises when its container is clicked.
        /// </summary>
        public delegate void OnNavClicked(ImageNavButton button);



        protected View mView;
        protected ProjectMainActivity mActivity;

        protected TextView mLiveTextView;
        protected LinearLayout mLiveContainerView;
        protected Content mLiveContent;

        protected RelativeLayout mRelativeLayoutPlayer;
        protected ImageView mAlbumArtwork;

        /// <summary>
        /// Tabs in the fixed order A to E; OnNavButtonPressed and SetPage rely on indexes 0 to 4
        /// matching that order.
        /// </summary>
        protected List<ImageNavButton> navButtons;

        /// <summary>
        /// View tags used to find the tab views: tab n (1 to 5, for A to E) has container tag n*10,
        /// icon tag n*10+5 and label tag n*10+2, so tab C is 30, 35 and 32.
        /// </summary>
        public const int BUTTONA = 10;
        public const int BUTTONB = 20;
        public const int BUTTONC = 30;
        public const int BUTTOND = 40;
        public const int BUTTONE = 50;
        public const int IMGA = 15;
        public const int IMGB = 25;
        public const int IMGC = 35;
        public const int IMGD = 45;
        public const int IMGE = 55;
        public const int TEXTVIEWA = 12;
        public const int TEXTVIEWB = 22;
        public const int TEXTVIEWC = 32;
        public const int TEXTVIEWD = 42;
        public const int TEXTVIEWE = 52;

        /// <summary>
        /// Setup is posted to the UI thread, so if this constructor runs on another thread the view
        /// fields stay null until the posted action has run; callers that touch the views right
        /// away depend on that order. The live banner starts hidden.
        /// </summary>
        public BottomNavigationCell(View aView, ProjectMainActivity aActivity) : base()
        {
            mView = aView;
            mActivity = aActivity;

            mActivity.RunOnUiThread(() =>
            {
                SetupUI();
                SetLiveEnabled(false);
            });

        }

        /// <summary>
        /// The URL is path-encoded first so characters such as spaces are escaped before Picasso
        /// loads it. The image is fitted, centred inside the view and passed through a
        /// RoundedCornersTransformation built with 5, then the view's background is made
        /// transparent.
        /// </summary>
        public void OnAlbumArtworkUpdated(string aUrl)
        {
            aUrl = HttpUtility.UrlPathEncode(aUrl);

            RoundedCornersTransformation rounded = new RoundedCornersTransformation(5);
            Picasso.With(MainActivity.INSTANCE.BaseContext).Load(aUrl).Transform(rounded).Fit().CenterInside().Into(mAlbumArtwork);
            mAlbumArtwork.SetBackgroundColor(Android.Graphics.Color.Transparent);
        }

        /// <summary>
        /// Showing the banner requires c, because its StringOption1 becomes the banner text and it
        /// is kept as mLiveContent for OnLiveClicked. Hiding uses Gone and leaves mLiveContent as
        /// it was.
        /// </summary>
        public void SetLiveEnabled(bool aLive, Content c = null)
        {
            if (aLive == true)
            {
                mLiveContent = c;
                mLiveContainerView.Visibility = ViewStates.Visible;
                mLiveTextView.Text = c.StringOption1;

            }
            else
            {
                mLiveContainerView.Visibility = ViewStates.Gone;

            }
        }
     

        /// <summary>
        /// Must run before any other member that touches views or navButtons. The live banner opens
        /// the URL in mLiveContent and the player area shows the radio player. Each tab's three
        /// views are looked up by tag and wrapped with that tab's normal and highlighted drawables.
        /// </summary>
        protected void SetupUI()
        {
            mLiveTextView = mView.FindViewById<TextView>(Resource.Id.radioplayerview_live_tv);
            mLiveContainerView = mView.FindViewById<LinearLayout>(Resource.Id.radioplayerview_live_container);
            mLiveContainerView.Click += OnLiveClicked;
            mLiveTextView.Typeface = ProjectMainActivity.FONT_SEMIBOLD;

            mAlbumArtwork = mView.FindViewById<ImageView>(Resource.Id.radioplayerview_albumArtwork_img);
            mRelativeLayoutPlayer = mView.FindViewById<RelativeLayout>(Resource.Id.radioplayerview_player_rl);
            mRelativeLayoutPlayer.Click += (sender, e) =>
            {
                ProjectMainActivity.PINSTANCE.ShowRadioPlayer();
            };

            LinearLayout lButtonA = Utils.CastedViewWithTag<LinearLayout>(mView, BUTTONA);
            LinearLayout lButtonB = Utils.CastedViewWithTag<LinearLayout>(mView, BUTTONB);
            LinearLayout lButtonC = Utils.CastedViewWithTag<LinearLayout>(mView, BUTTONC);
            LinearLayout lButtonD = Utils.CastedViewWithTag<LinearLayout>(mView, BUTTOND);
            LinearLayout lButtonE = Utils.CastedViewWithTag<LinearLayout>(mView, BUTTONE);

            ImageView lImgA = Utils.CastedViewWithTag<ImageView>(mView, IMGA);
            ImageView lImgB = Utils.CastedViewWithTag<ImageView>(mView, IMGB);
            ImageView lImgC = Utils.CastedViewWithTag<ImageView>(mView, IMGC);
            ImageView lImgD = Utils.CastedViewWithTag<ImageView>(mView, IMGD);
            ImageView lImgE = Utils.CastedViewWithTag<ImageView>(mView, IMGE);

            TextView lTextViewA = Utils.CastedViewWithTag<TextView>(mView, TEXTVIEWA);
            TextView lTextViewB = Utils.CastedViewWithTag<TextView>(mView, TEXTVIEWB);
            TextView lTextViewC = Utils.CastedViewWithTag<TextView>(mView, TEXTVIEWC);
            TextView lTextViewD = Utils.CastedViewWithTag<TextView>(mView, TEXTVIEWD);
            TextView lTextViewE = Utils.CastedViewWithTag<TextView>(mView, TEXTVIEWE);

            // The order of these Add calls fixes the indexes 0 to 4 used by OnNavButtonPressed and
            // SetPage.
            navButtons = new List<ImageNavButton>();
            navButtons.Add(new ImageNavButton(lButtonA, lImgA, lTextViewA, Resource.Drawable.initiativeslist_tabs_challenge, Resource.Drawable.initiativeslist_tabs_challenge_aqua, new OnNavClicked(OnNavButtonPressed)));
            navButtons.Add(new ImageNavButton(lButtonB, lImgB, lTextViewB, Resource.Drawable.initiativeslist_tabs_community, Resource.Drawable.initiativeslist_tabs_community_aqua, new OnNavClicked(OnNavButtonPressed)));
            navButtons.Add(new ImageNavButton(lButtonC, lImgC, lTextViewC, Resource.Drawable.initiativeslist_tabs_events, Resource.Drawable.initiativeslist_tabs_events_aqua, new OnNavClicked(OnNavButtonPressed)));
            navButtons.Add(new ImageNavButton(lButtonD, lImgD, lTextViewD, Resource.Drawable.initiativeslist_tabs_help, Resource.Drawable.initiativeslist_tabs_help_aqua, new OnNavClicked(OnNavButtonPressed)));
            navButtons.Add(new ImageNavButton(lButtonE, lImgE, lTextViewE, Resource.Drawable.initiativeslist_tabs_search, Resource.Drawable.initiativeslist_tabs_search_aqua, new OnNavClicked(OnNavButtonPressed)));


        }

        public void SetCurrentPage(Content aContent)
        {

        }

        public void SetPage()
        {

        }


        /// <summary>
        /// Highlights the tab for the page whose buckets are given, on the UI thread.
        /// </summary>
        public void SetPage(List<string> aBuckets)
        {
            mActivity.RunOnUiThread(() =>
            {
                // A null list highlights the first tab.
                if (aBuckets == null)
                {
                    SelectButton(navButtons[0], true);
                    return;
                }

                // An empty list keeps the current highlight.
                if (aBuckets.Count == 0)
                {
                    return;
                }
                // "Partners" has no tab, so passing null to SelectButton clears every highlight.
                // "Tracks" and "TracksChildren" both map to the third tab. Unknown bucket names
                // leave the highlight unchanged.
                switch (aBuckets[0])
                {
                    case "Partners":
                        SelectButton(null, false);
                        break;
                    case "Resources":
                        SelectButton(navButtons[1], true);
                        break;
                    case "Tracks":
                    case "TracksChildren":
                        SelectButton(navButtons[2], true);
                        break;
                    case "ShareWall":
                        SelectButton(navButtons[3], true);
                        break;
                    case "Meditate":
                        SelectButton(navButtons[4], true);
                        break;
                    default:
                        break;
                }
            });
        }


        /// <summary>
        /// Sets aButton to aBool and every other tab to not selected, so at most one tab ends up
        /// highlighted; passing null, or false, clears them all.
        /// </summary>
        public void SelectButton(ImageNavButton aButton, bool aBool)
        {
            foreach (ImageNavButton btn in navButtons)
            {
                if (btn == aButton)
                {
                    btn.Select(aBool);
                }
                else
                {
                    btn.Select(false);
                }
            }
        }

        /// <summary>
        /// Turns the pressed tab's list index into a route of the form "/" + page type number + "/"
        /// + name, except the first tab, which opens Config.APP_OPENURL. Only the fifth tab also
        /// highlights itself here. A button not in the list gives -1 and does nothing.
        /// </summary>
        protected void OnNavButtonPressed(ImageNavButton button)
        {
            switch (navButtons.IndexOf(button))
            {
                case 0:
                    CydeRio_App.INSTANCE.NavigateToUrl(Config.APP_OPENURL);
                    break;
                case 1:
                    CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)PageTypes.LIST + "/Resources");
                    break;
                case 2:
                    CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)PageTypes.LIST + "/Tracks");
                    break;
                case 3:
                    CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)PageTypes.LIST + "/ShareWall");
                    break;
                case 4:
                    CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)PageTypes.MEDITATE + "/Meditate");
                    SelectButton(navButtons[4], true);
                    break;
            }
        }

        /// <summary>
        /// Opens the URL held in StringOption2 of the content last passed to SetLiveEnabled(true);
        /// the banner is only visible, and so clickable, after that call.
        /// </summary>
        protected void OnLiveClicked(object sender, EventArgs e)
        {
            CydeRio_App.INSTANCE.NavigateToUrl(mLiveContent.StringOption2);
        }

    }
}
