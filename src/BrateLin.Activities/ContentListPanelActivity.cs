/*
 * Hosts a scrollable content list with a bar above it that shows either a sort-option spinner or a
 * search box, plus an optional "post new" row. The caller sets it up in order: SetListData, then
 * SetOptions and SetSortOptions. It then supplies data through SetContent, which replaces the list
 * and builds a fresh adapter, or AddToContent, which builds the adapter on the first page and
 * appends later pages. User actions come back out as events: onChangeSort when a sort option is
 * picked or a search is submitted, onLoadMore when the adapter asks for more rows, and onViewUrl
 * when an item is tapped. mPageState is fetched by key in SetListData and keeps the last spinner
 * position and scroll row across instances.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using BrateLin.Adapters;

namespace BrateLin.Activities
{
    /// <summary>
    /// Registered with Android as an activity. It also implements the list-panel interface whose
    /// events the caller subscribes to.
    /// </summary>
    [Activity(Label = "galnoNix")]
    public class ContentListPanelActivity : Activity, IContentListPanel
    {
        protected ListView mListViewResources;
        /// <summary>
        /// Sort options behind the spinner. OnOptionSelected indexes this list by the selected item
        /// id, so its order must match the spinner adapter's items.
        /// </summary>
        protected List<SortType> mOptionsList;
        /// <summary>
        /// Items behind the current adapter. It is null until the first AddToContent or SetContent,
        /// and that null is what tells AddToContent to build a new adapter instead of appending.
        /// </summary>
        protected List<Content> mContent;
        /// <summary>
        /// Bucket names from SetListData. They are comma-joined for search queries, and the first
        /// one goes into the post-new path.
        /// </summary>
        protected List<string> mBuckets;
        protected List<string> mTags;
        /// <summary>
        /// Stops a second page request while one is pending. adapater_LoadMoreData sets it; a
        /// non-empty page or SetContent clears it.
        /// </summary>
        protected bool mLoadingData;
        protected Spinner mSearchSpinner;
        /// <summary>
        /// Per-page state fetched by key in SetListData. It holds the spinner position and first
        /// visible row that a later visit restores.
        /// </summary>
        protected PageState mPageState = null;
        protected BaseCell mBaseCell = null;
        protected EditText mSearchTextView;
        protected TextView mNoResultsTextView;
        protected Content mLastPress = null;
        protected ImageView mClickableImage;
        protected LinearLayout mLinearLayoutPostNew;

        /// <summary>
        /// Raised with a navigation path when a list item is tapped.
        /// </summary>
        public event OnUserInput_SelectString onViewUrl;
        /// <summary>
        /// Raised when the adapter asks for more data and the paging conditions in
        /// adapater_LoadMoreData hold.
        /// </summary>
        public event OnUserInput_Empty onLoadMore;
        /// <summary>
        /// Raised with the chosen SortType, from either the spinner or a submitted search.
        /// </summary>
        public event OnUserInput_SelectSortType onChangeSort;

        // ===============================================================================================
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Don't let the super save the data
        }
        // ===============================================================================================
        public virtual void PageReset()
        {
        }
        // ===============================================================================================
        public virtual void ScrollToRefresh()
        {
        }
        // ===============================================================================================
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LayoutContentList);

            mListViewResources = FindViewById<ListView>(Resource.Id.listViewResources);

            mSearchSpinner = FindViewById<Spinner>(Resource.Id.spinnerContentListSort);
            mSearchTextView = FindViewById<EditText>(Resource.Id.editTextFindText);
            mNoResultsTextView = FindViewById<TextView>(Resource.Id.textViewContentListNoResults);
            mClickableImage = FindViewById<ImageView>(Resource.Id.imageViewClickable);

            mLinearLayoutPostNew = FindViewById<LinearLayout>(Resource.Id.linearLayoutPostNew);

            // The no-results label stays hidden until SetContent receives an empty list.
            mNoResultsTextView.Visibility = ViewStates.Gone;
        }
        // ===============================================================================================
        protected override void OnDestroy()
        {
            // Saves the spinner position and first visible row into the shared page state, so
            // SetSortOptions and RestoreScroll can restore them on the next visit. This relies on
            // mPageState having been set by SetListData.
            mPageState.LastSource = (int)mSearchSpinner.SelectedItemId;
            mPageState.LastScroll = mListViewResources.FirstVisiblePosition;

            // Detaching the adapter drops the list's reference to it and to the content it holds.
            if (mListViewResources != null && mListViewResources.Adapter != null)
            {
                mListViewResources.Adapter = null;
            }

            mListViewResources = null;

            // Removes the handlers attached in SetOptions and SetSortOptions, so the views stop
            // calling into this activity once it is destroyed.
            mLinearLayoutPostNew.Click -= OnCreateContent;
            if (mSearchSpinner != null)
            {
                mSearchSpinner.ItemSelected -= OnOptionSelected;
            }

            // Clearing the fields lets the views and data be collected after destruction.
            mSearchSpinner = null;
            mPageState = null;
            mBaseCell = null;
            mSearchTextView = null;
            mNoResultsTextView = null;
            mLastPress = null;
            mClickableImage = null;
            mOptionsList = null;
            mContent = null;
            mBuckets = null;
            mTags = null;

            base.OnDestroy();
        }
        // ===============================================================================================
        public virtual void SetDividerHeight(int aHeight)
        {
            mListViewResources.DividerHeight = aHeight;
        }
        // ===============================================================================================
        public virtual void SetOptions(bool aCanBeCreated, bool aIsSearch)
        {
            // A creatable list shows the post-new row and sends its click to OnCreateContent;
            // otherwise the row is removed from the layout.
            if (aCanBeCreated)
            {
                mLinearLayoutPostNew.Click += OnCreateContent;
                mLinearLayoutPostNew.Visibility = ViewStates.Visible;
            }
            else
            {
                mLinearLayoutPostNew.Visibility = ViewStates.Gone;
            }

            // Search mode swaps the sort spinner for the text box; sort mode does the reverse.
            if (aIsSearch)
            {
                FindViewById<EditText>(Resource.Id.editTextFindText).Visibility = ViewStates.Visible;
                FindViewById<Spinner>(Resource.Id.spinnerContentListSort).Visibility = ViewStates.Gone;

                // Submitting the keyboard action runs the search in HandleEditorAction.
                mSearchTextView.EditorAction += HandleEditorAction;

                mClickableImage.Clickable = true;
                mClickableImage.Enabled = true;
                mClickableImage.SetImageResource(Resource.Drawable.x_remove_20);
                // Clear button: it hides itself, empties the list through SetContent (which shows
                // the no-results label), then clears the query text.
                mClickableImage.Click += (object sender, EventArgs e) =>
                {
                    mClickableImage.Visibility = ViewStates.Gone;
                    SetContent(new List<Content>());
                    mSearchTextView.Text = "";
                };

                // Kept hidden until HandleEditorAction shows it after a search.
                mClickableImage.Visibility = ViewStates.Gone;
            }
            else
            {
                // In sort mode the image does not react to taps.
                mClickableImage.Clickable = false;
                mClickableImage.Enabled = false;
                FindViewById<EditText>(Resource.Id.editTextFindText).Visibility = ViewStates.Gone;
                FindViewById<Spinner>(Resource.Id.spinnerContentListSort).Visibility = ViewStates.Visible;
            }
        }
        // ===============================================================================================
        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Handled is left false, so the editor's default handling of the action still runs.
            e.Handled = false;

            // Wraps the query text as a SEARCH SortType. The text is also set as Option, and the
            // buckets are comma-joined, for example ["A","B"] becomes "A,B".
            SortType sortType = new SortType(mSearchTextView.Text, SortType.SOURCE_CONTENT.SEARCH, 0);
            sortType.Option = mSearchTextView.Text;
            sortType.Buckets = string.Join(",", mBuckets);

            // Passes the query to the onChangeSort subscriber.
            onChangeSort(sortType);

            // Shows the clear button once a search has been submitted.
            mClickableImage.Visibility = ViewStates.Visible;
        }
        // ===============================================================================================
        public virtual void OnCreateContent(object sender, EventArgs e)
        {
            // Navigates to "/<POST_NEW value>/<first bucket>". Only mBuckets[0] is used, so the
            // list needs at least one entry.
            CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.POST_NEW + "/" + mBuckets[0]);
        }
        // ===============================================================================================
        public virtual void SetListData(List<string> aBuckets, List<string> aTags, string aPageState, BaseCell aBaseCell)
        {
            // Looked up by key, so state saved by an earlier instance of the same page is reused.
            // SetSortOptions, RestoreScroll and OnDestroy all read it.
            mPageState = CydeRio_Services.INSTANCE.GetPageState(aPageState);
            mBaseCell = aBaseCell;
            mBuckets = aBuckets;
            mTags = aTags;
        }
        // ===============================================================================================
        public void SetSortOptions(List<SortType> aSortTypes)
        {
            // The new adapter and selection are applied on the UI thread.
            this.RunOnUiThread(() =>
            {
                mOptionsList = aSortTypes;
                mSearchSpinner.Adapter = new SortTypeAdapter(this, mOptionsList);

                // Posting runs this after the spinner has taken the new adapter. The saved
                // position is selected first, and OnOptionSelected is attached only afterwards.
                mSearchSpinner.Post(() =>
                {
                    mSearchSpinner.SetSelection(mPageState.LastSource);
                    mSearchSpinner.ItemSelected += OnOptionSelected;
                });
            });
        }
        // ===============================================================================================
        protected virtual void OnOptionSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The selected item id is used directly as the index into mOptionsList, so this relies
            // on the adapter's ids matching positions.
            int selected = (int)mSearchSpinner.SelectedItemId;
            if (onChangeSort != null)
            {
                onChangeSort(mOptionsList[selected]);
            }
        }
        // ===============================================================================================
        protected virtual void RestoreScroll()
        {
            this.RunOnUiThread(() =>
            {
                // Posting to the list runs the scroll after the new adapter has been laid out. It
                // smooth-scrolls over 100 ms to the saved first visible row, with zero offset from
                // the top.
                mListViewResources.Post(() =>
                {
                    mListViewResources.SmoothScrollToPositionFromTop((int)mPageState.LastScroll, 0, 100);
                });
            });
        }
        // ===============================================================================================
        protected void HeaderizeContentList(List<Content> aContent)
        {
            // Sets IncludeHeader on the first item of each run of equal first-bucket names. For
            // example, first buckets A,A,B,A give headers on items 0, 2 and 3. Flags are only ever
            // set, never cleared. Every caller passes mContent, so the loop bound and the indexed
            // list are the same.
            string bucketName = "";

            for (int i = 0; i < aContent.Count; i++)
            {
                Content content = mContent[i];
                if (content.Buckets[0].Name != bucketName)
                {
                    content.IncludeHeader = true;
                    bucketName = content.Buckets[0].Name;
                }
            }
        }
        // ===============================================================================================
        public void AddToContent(List<Content> aContent)
        {
            // Only a non-empty page clears the loading flag. After an empty page the flag stays
            // set, so adapater_LoadMoreData asks for nothing more.
            if (aContent.Count > 0)
            {
                mLoadingData = false;
            }

            // The first page becomes the backing list and gets a new adapter. Later pages are
            // appended to it in place and the existing adapter is notified.
            if (mContent == null)
            {
                mContent = aContent;
                HeaderizeContentList(mContent);

                this.RunOnUiThread(() =>
                {
                    ContentListAdapter listAdpater = new ContentListAdapter(LayoutInflater, mContent, mBaseCell);

                    // Routes adapter events to the tap and paging handlers in this class.
                    listAdpater.ResourceSelected += new ContentListAdapter.ContentSelectedHandler(adapater_ResourceSelected);
                    listAdpater.LoadMoreData += new ContentListAdapter.LoadMoreDataHandler(adapater_LoadMoreData);
                    mListViewResources.Adapter = listAdpater;

                    // Scroll is restored only when the adapter is first built, not on appends.
                    RestoreScroll();
                });
            }
            else
            {
                // Appending and re-marking headers on the UI thread keeps the list from changing
                // while the ListView reads it.
                this.RunOnUiThread(() =>
                {
                    mContent.AddRange(aContent);
                    HeaderizeContentList(mContent);
                    ((ContentListAdapter)mListViewResources.Adapter).NotifyDataSetChanged();
                });
            }
        }
        // ===============================================================================================
        public void SetContent(List<Content> aResourceList)
        {
            // Replaces the whole list and resets paging. A new adapter is always built, and the
            // saved scroll is restored.
            mContent = aResourceList;
            mLoadingData = false;
            HeaderizeContentList(mContent);

            this.RunOnUiThread(() =>
            {
                // An empty list shows the no-results label; any other list hides it.
                if (aResourceList.Count == 0)
                {
                    mNoResultsTextView.Visibility = ViewStates.Visible;
                }
                else
                {
                    mNoResultsTextView.Visibility = ViewStates.Gone;
                }

                ContentListAdapter listAdpater = new ContentListAdapter(LayoutInflater, mContent, mBaseCell);

                listAdpater.ResourceSelected += new ContentListAdapter.ContentSelectedHandler(adapater_ResourceSelected);
                listAdpater.LoadMoreData += new ContentListAdapter.LoadMoreDataHandler(adapater_LoadMoreData);
                mListViewResources.Adapter = listAdpater;
                RestoreScroll();
            });
        }
        // ===============================================================================================
        private void adapater_ResourceSelected(Content aContent)
        {
            // Chooses the navigation path by the item's first bucket name.
            switch (aContent.Buckets[0].Name)
            {
                case "Tracks":
                    // A "Tracks" item with an iterator_id other than null or "-1" opens the
                    // iterator view; otherwise it falls through to the content view.
                    if (aContent.RawData["iterator_id"] != null && (string)aContent.RawData["iterator_id"] != "-1")
                    {
                        onViewUrl("/" + (int)MenuElements.ENMenuElement.VIEW_ITERATOR + "/" + (string)aContent.RawData["iterator_id"]);
                    }
                    else
                    {
                        // Content path format: "/<VIEW_CONTENT value>/<Id>/<buckets string>".
                        onViewUrl("/" + (int)MenuElements.ENMenuElement.VIEW_CONTENT + "/" + aContent.Id + "/" + aContent.BucketsToString());
                    }
                    break;

                default:
                    onViewUrl("/" + (int)MenuElements.ENMenuElement.VIEW_CONTENT + "/" + aContent.Id + "/" + aContent.BucketsToString());
                    break;
            }
        }
        // ===============================================================================================
        private void adapater_LoadMoreData()
        {
            // Requests another page only if none is pending, a list is loaded with more than 30
            // items, and someone is subscribed. For example, 30 items make no request and 31 items
            // make one.
            if (mLoadingData == false && mContent != null && mContent.Count > 30 && onLoadMore != null)
            {
                mLoadingData = true;
                onLoadMore();
            }
        }
        // ===============================================================================================
        public override void OnBackPressed()
        {
            // Back presses go to the parent activity that hosts this one.
            Parent.OnBackPressed();
        }
        // ===============================================================================================
        public virtual void HideSortOptions()
        {
            // Hides the whole options bar, including both the search box and the sort spinner.
            FindViewById<LinearLayout>(Resource.Id.linearLayoutContentListOptions).Visibility = ViewStates.Gone;
        }
    }
}
