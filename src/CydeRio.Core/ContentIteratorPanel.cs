/*
 * Shows a content iterator as a list of its linked content's children, with a title, a subtitle
 * and a bar that animates to how far through the iterator the user has got. SetContentView
 * inflates the layout on the UI thread and then finds the tagged views through PrepareControls.
 * SetContentIterator stores the iterator, in the instance field and in the static ITERATOR, and
 * builds the UI through SetupUI. SetOptions has to supply the cell template before that, because
 * SetupUI hands it to the list adapter. Picking a child raises onViewUrl only when the child's
 * ChildId is at or before the iterator's Position.
 */
using System;
using Android.Support.V4.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using RestSharp;
using Java.IO;
using BrateLin;
using BrateLin.Adapters;
using Android.Runtime;
using Android.Graphics;
using Android.Animation;
using Android.Views.Animations;


namespace CydeRio.Core
{
    [Android.App.Activity(Label = "myZALVALIN")]
    public partial class ContentIteratorPanel : Android.App.Activity, IContentIteratorPanel
    {
        public event OnUserInput_SelectString onViewUrl;
        public event OnUserInput_Empty onLoadMore;
        public event OnUserInput_SelectSortType onChangeSort;


        /// <summary>
        /// Tag values that PrepareControls passes to Utils.CastedViewWithTag to find each view in
        /// the inflated layout.
        /// </summary>
        public const int NAMETEXT = 10;
        public const int SUBTEXT = 20;
        public const int PROGRESSBAR = 30;
        public const int PROGRESSCONTAINER = 40;

        public const int TABLEVIEW = 50;


        public const int SETTINGSBUTTON = 60;

        /// <summary>
        /// Assigned together with mContentIterator in SetContentIterator, so it holds the iterator
        /// set most recently on any instance.
        /// </summary>
        public static ContentIterator ITERATOR;
        protected ContentIterator mContentIterator;

        public static bool SHOW_ALARM = false;
        protected ListView mListViewResources;

        protected TextView mTextViewTitle;
        protected TextView mTextViewSubTitle;

        protected LinearLayout mSettingsButton;
        protected LinearLayout mProgressBar;
        protected LinearLayout mProgressContainer;
        protected BaseCell mBaseCell;







        /// <summary>
        /// PrepareControls runs after base.SetContentView because the tagged views only exist once
        /// the layout is inflated.
        /// </summary>
        public override void SetContentView(int layoutResID)
        {
            CydeRio_Tools.RunOnUIThread(() =>
            {
                base.SetContentView(layoutResID);

                PrepareControls();

            });
        }

        /// <summary>
        /// Nothing is written to the bundle, and the base implementation is not called.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            
        }



        public void SetOptions(BaseCell aBaseCell)
        {

            mBaseCell = aBaseCell;

        }


        protected virtual void PrepareControls()
        {
            mListViewResources = Utils.CastedViewWithTag<ListView>(this, TABLEVIEW);
            mTextViewTitle = Utils.CastedViewWithTag<TextView>(this, NAMETEXT);
            mTextViewSubTitle = Utils.CastedViewWithTag<TextView>(this, SUBTEXT);

            mSettingsButton = Utils.CastedViewWithTag<LinearLayout>(this, SETTINGSBUTTON);
            mProgressBar = Utils.CastedViewWithTag<LinearLayout>(this, PROGRESSBAR);
            mProgressContainer = Utils.CastedViewWithTag<LinearLayout>(this, PROGRESSCONTAINER);
        }

        protected virtual void SetupUI()
        {

            CydeRio_Tools.RunOnUIThread(() =>
            {

                mTextViewTitle.Text = mContentIterator.LinkedContent.Name;
                mTextViewSubTitle.Text = mContentIterator.LinkedContent.SocialDescription;


                mSettingsButton.Click += OnViewSettings;


                // Fraction of the iterator already reached. For example, Position 3 of Total 12
                // gives 0.25, so the bar grows to a quarter of its width.
                float progress = (float)mContentIterator.Position / (float)mContentIterator.Total;

                // A pivot of 0 makes the scale grow from the left edge, and starting at scale 0
                // hides the bar until the 500 ms animation runs.
                mProgressBar.PivotX = 0;
                mProgressBar.ScaleX = 0;

                ObjectAnimator anim1 = ObjectAnimator.
                OfFloat(mProgressBar, "scaleX", 0f, progress);
                anim1.SetDuration(500);
                anim1.Start();




                ContentListAdapter adapter = new ContentListAdapter(LayoutInflater, mContentIterator.LinkedContent.Children, mBaseCell, 2);
                adapter.ResourceSelected += adapater_ResourceSelected;


                mListViewResources.Adapter = adapter;
                // Post runs the scroll after the list has taken the new adapter, so it brings the
                // current position to the top over 150 ms.
                mListViewResources.Post(() =>
                {
                    mListViewResources.SmoothScrollToPositionFromTop(mContentIterator.Position, 0, 150);
                });


            });

        }



        void adapater_ResourceSelected(Content selectedResource)
        {
            // Children after the current position are ignored. With Position 4, a child with
            // ChildId 5 does nothing, while ChildId 4 raises onViewUrl with "/{ITERATOR_CHILD
            // value}/{iterator Id}/4".
            if (selectedResource.ChildId <= mContentIterator.Position){
                
                if (onViewUrl != null)
                {
                    onViewUrl(("/" + (int)PageTypes.ITERATOR_CHILD + "/" + mContentIterator.Id + "/" + selectedResource.ChildId));
                }

            }
        }

        public override void OnBackPressed()
        {
        
            // Back is handed to the parent activity rather than finishing this one.
            this.Parent.OnBackPressed();

        }


        /// <summary>
        /// Empty hook for subclasses, wired to the settings button in SetupUI.
        /// </summary>
        protected virtual void OnViewSettings(object sender, EventArgs e)
        {

        }



        public virtual void SetContentIterator(ContentIterator aContent)
        {


            ITERATOR = mContentIterator = aContent;


            CydeRio_Tools.RunOnUIThread(() =>
            {

                SetupUI();

            });

        }



    }
}
