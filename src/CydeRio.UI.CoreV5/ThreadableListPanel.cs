/*
 * An activity that pairs a content fragment with a threaded comment list below it, building on a
 * base panel that loads, sorts, adds and deletes threads. SetContentView finds the list by tag;
 * SetOptions sets the filters and builds the sort-and-add view, the comment cell and the
 * swipe-refresh hook; SetContent then stores the content, builds the list UI, hands the content to
 * the embedded fragment and loads the first page of threads. Whenever comments are added or
 * deleted, the panel adjusts the content's response count and refreshes the adapter. A small
 * header class raises sort events and an add-comment event that first requires a login.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using CydeRio.Core;
using BrateLin.Adapters;
using BrateLin;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Net;
using Newtonsoft.Json.Linq;
using Android.Support.V4.Widget;
using Android.Text.Method;
using Android.Text;
using Android.Support.V4.App;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "myZALVALIN")]
	public class ThreadableListPanel : ThreadableListBasePanel , IContentPanel
	{
        // MARK: Constants
        public const int TABLEVIEW  = 10;
        public const int SWIPEREFRESH = 85;
		// MARK: Fields
        protected IContentPanel mContentPanel;
		protected Content mContent;
        protected ContentIterator mContentIterator;

        protected bool mForceDelete;
        protected bool mModerator;
        protected bool mShowCommentsCount;
        
        protected ThreadCell mBaseCell;
        /// <summary>
        /// Layout inflated as the list's first header in SetupUI.
        /// </summary>
        protected int mHeaderLayoutId;
        /// <summary>
        /// Id of the fragment that SetupUI looks up and uses as the content panel.
        /// </summary>
        protected int mFragmentId;

        protected View mSortCommentsView;
        protected Spinner mSortTypeSpinner;
        
        protected CHThreadAdapter mAdapter;
        /// <summary>
        /// A list that raises onScrolled; SetupUI forwards those positions to the content fragment.
        /// </summary>
        protected OnScrollChangedExpandableListView mListView;

		protected bool mShowAddCommentsBox;
		protected bool mFirstLoad;

        // MARK: Properties
        public bool ModeratorEnabled
        {
            get
            {
                return mModerator;
            }
            // Pushes the flag into an existing adapter; otherwise SetupUI passes mModerator when
            // it creates one.
            set
            {
                mModerator = value;
                if(mAdapter != null)
                {
                    mAdapter.ModeratorEnabled = mModerator;
                }
            }
        }

        public OnScrollChangedExpandableListView CommentsListView
        {
            get
            {
                return mListView;
            }
        }
        // MARK: Events
        public event OnUserInput_SelectInt onChangeSize;
		public event OnUserInput_SelectString onViewUrl;

		// MARK: Public Methods
		
		public override void SetContentView (int layoutResID)
		{
			// The layout and list lookup run together on the UI thread, so mListView exists before
			// SetupUI adds headers and the adapter.
			CydeRio_Tools.RunOnUIThread (() => 
			{
				base.SetContentView(layoutResID);
                PrepareControls();
			});
		}

        public override void ScrollToTop()
        {
            base.ScrollToTop();
            // Posting defers the scroll until the list handles its pending work; 20 is the scroll
            // duration in milliseconds.
            mListView.Post(()=>
            {
                mListView.SmoothScrollToPositionFromTop(0, 0, 20);
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Removes the handler SetOptions added, so the refresh layout stops calling into this
            // destroyed activity.
            if(mRefreshControl != null)
            {
                mRefreshControl.Refresh -= Refresh;
            }
        }

        public void SetOptions(bool aShowComments, bool aShowAddCommentsBox, int aParentThreadId, int aHeaderLayoutId, int aFragmentId, int aFilter, bool aShowCount)
        {
            // The base overload receives the parent id, filter and comments flag; the fields below
            // are then set directly as well.
            SetOptions(0, aParentThreadId, aFilter, aShowComments);
            mFragmentId = aFragmentId;
			mHeaderLayoutId = aHeaderLayoutId;
            mShowComments = aShowComments;
            mShowAddCommentsBox = aShowAddCommentsBox;
            mParentThreadId = aParentThreadId;
            mShowCommentsCount = aShowCount;
            mLoadMoreEnabled = true;
            mThreadFilter = aFilter;

           
			// Inflated without a parent so SetupUI can add it as a list header, which happens only
			// when mShowAddCommentsBox is true; UpdateCommentCount still writes into this view
			// either way.
			mSortCommentsView = this.LayoutInflater.Inflate(Resource.Layout.view_sortandcomments, null);
			mSortCommentsView.FindViewById<LinearLayout>(Resource.Id.view_sortandcomments_container).Click += (object sender, EventArgs e) =>
			{
				AddNewCommentPressed();
			};

            // One template cell whose delete, reply, edit and view-replies events are routed to
            // this panel's handlers.
            mBaseCell = new ThreadCell();
            mBaseCell.onDelete += DeleteCommentPressed;
            mBaseCell.onReply += ReplyToCommentPressed;
            mBaseCell.onEdit += EditCommentPressed;
            mBaseCell.onViewReplies += OnViewMoreRepliesPressed;

            mSortTypeSpinner = mSortCommentsView.FindViewById<Spinner>(Resource.Id.view_sortandcomments_textview_filterby_options);
            mSortTypeSpinner.Adapter = CreateSortTypeAdapter();

            // Two nested posts order the steps: the selection matching mCurrentSortType is applied
            // first, and the ItemSelected handler is attached only afterwards.
            mSortTypeSpinner.Post(()=>
            {
                mSortTypeSpinner.SetSelection(mTypes.IndexOf(mCurrentSortType));
                
                mSortTypeSpinner.Post(()=>
                {
                    mSortTypeSpinner.ItemSelected += (object sender, AdapterView.ItemSelectedEventArgs e) =>
                    {
                        // SelectedItemId is used as an index into mTypes, which relies on the
                        // adapter's item ids equalling positions.
                        int position = (int)mSortTypeSpinner.SelectedItemId;
                        OnChangeSortType(mTypes[position]);
                    };
                });
            });

            // When no refresh layout is found, pull-to-refresh is simply not wired.
            mRefreshControl = Utils.CastedViewWithTag<SwipeRefreshLayout>(this, SWIPEREFRESH);
            if(mRefreshControl != null)
            {
                mRefreshControl.Refresh += Refresh;
            }
		}

        public override void Refresh(object sender, EventArgs e)
        {
            base.Refresh(sender, e);
            // OnReturnToApp clears the swipe spinner after the base refresh runs.
            OnReturnToApp();
        }

        public override void OnReturnToApp()
        {
            base.OnReturnToApp();
            if(mRefreshControl != null)
            {
                mRefreshControl.Refreshing = false;
            }
        }

        protected override void RemoveComments()
        {
            // The flag makes the removal run once; a second call only logs.
            if(mShowComments)
            {
                mShowComments = false;
                mShowAddCommentsBox = false;

                mAddCommentView.Visibility = ViewStates.Gone;

                // The adapter gets a new empty list, so it shows no threads even though it held
                // the old list.
                mParentThreads = new List<CHThread>();
                mAdapter.Threads = mParentThreads;
                mAdapter.NotifyDataSetChanged();
            }
            else
            {
                Console.WriteLine("Already Removed!");
            }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own adapter over mTypes.
        /// </summary>
        protected virtual SortTypeAdapter CreateSortTypeAdapter()
        {
            return new SortTypeAdapter(this, mTypes);
        }

		protected virtual void PrepareControls()
		{
            mListView = Utils.CastedViewWithTag<OnScrollChangedExpandableListView>(this, TABLEVIEW);
		}

		protected override void SetupUI()
		{
            base.SetupUI();

            // Header order matters: the content header is added first and the sort-and-add view
            // second, so content sits above the comment controls.
            View commentsListHeader = LayoutInflater.Inflate(mHeaderLayoutId, mListView, false);
            mListView.AddHeaderView(commentsListHeader);

            // The fragment with mFragmentId must implement IContentPanel or this cast throws.
            mContentPanel = (IContentPanel)FragmentManager.FindFragmentById(mFragmentId);

            // Scroll positions are forwarded, on the UI thread, only when the fragment also
            // implements IScrollViewListener.
            mListView.onScrolled += ((float aScrollPosition)=>
            {
                if (mContentPanel is IScrollViewListener)
                {
                    RunOnUiThread(() =>
                    {
                        ((IScrollViewListener)mContentPanel).SetScrollPosition(aScrollPosition);
                    });
                }
            });

            if (mContentPanel is IThreadableChild)
            {
                ((IThreadableChild)mContentPanel).SetThreadableParent(this);
            }

            if (mShowAddCommentsBox)
            {
                mListView.AddHeaderView(mSortCommentsView);
            }

            // The adapter is given the base class's mParentThreads, so whenever that list is
            // replaced the new one must be reassigned to mAdapter.Threads, as the handlers below
            // do.
            mAdapter = new CHThreadAdapter(this, mParentThreads, mBaseCell, mListView, mModerator);
            mAdapter.onLoadMore += LoadMoreThreads;
            mListView.SetAdapter(mAdapter);

            UpdateCommentCount();
        }

        protected virtual void UpdateCommentCount()
        {
            if(mShowCommentsCount)
            {
				// NumResponses 7 gives "Comments (7)"; mContent must already be set, which
				// SetContent does before SetupUI calls this.
				mSortCommentsView.FindViewById<TextView>(Resource.Id.view_sortandcomments_textview_prompt).Text = "Comments (" + mContent.NumResponses + ")";
            }
            else
            {
                mSortCommentsView.FindViewById<TextView>(Resource.Id.view_sortandcomments_textview_prompt).Text = "Comments";
            }
        }
        
        protected override void OnViewMoreRepliesLoaded(List<CHThread> aThreads)
        {
            base.OnViewMoreRepliesLoaded(aThreads);
            // Hides the app's loading panel once the base handler has run, then refreshes the rows
            // so the replies appear.
            CydeRio_App.INSTANCE.HideLoadingPanel();

            mAdapter.NotifyDataSetChanged();
        }
		
		//MARK: // Protected and Virtual Methods
		public virtual void SetContent(Content aContent)
		{
			mContent = aContent;

            // The content id serves as the thread link and as the add-comment panel's draft key,
            // so each content item has its own draft key.
            mLink = mContent.Id;
            
            mAddThreadPanel.DraftKey = mLink.ToString();
            mAddThreadPanel.SetContent(aContent);

			// SetupUI must run before the fragment call and the load, since it finds mContentPanel
			// and creates mAdapter, which both of them use.
			CydeRio_Tools.RunOnUIThread(() => 
			{
                SetupUI();

                mContentPanel.SetContent(aContent);

                LoadThreads(0, false);
            }); 
		}
		
		/// <summary>
		/// Follows the single-argument overload, but passes the iterator to the fragment and leaves
		/// mAddThreadPanel's draft key and content unchanged.
		/// </summary>
		public virtual void SetContent(Content aContent, ContentIterator aIterator)
		{
			mContent = aContent;
            mContentIterator = aIterator;
            
            mLink = mContent.Id;
            
            CydeRio_Tools.RunOnUIThread(() => 
            {
                SetupUI();

                mContentPanel.SetContent(aContent, aIterator);

                LoadThreads(0, false);
            }); 
		}

		protected override void OnThreadsLoaded_ReplaceData(List<CHThread> aNewThreads)
		{
            // Re-points the adapter at the current mParentThreads before refreshing, so a replaced
            // list is picked up.
            mAdapter.Threads = mParentThreads;
            mAdapter.NotifyDataSetChanged();
		}
        
		protected override void OnCommentAdded(CHThread aThread)
        {
            // The count goes up before the base handler and UpdateCommentCount, so the label shows
            // the new total.
            mContent.NumResponses++;

            base.OnCommentAdded(aThread);
			UpdateCommentCount();
			
            mAdapter.NotifyDataSetChanged();
        }

        protected override void DeleteComment_OnDeleted(CHThread aThread)
        {
            // Subtracts the deleted comment and, unless NumChildren is -1, its children too: a
            // comment with 3 children lowers NumResponses by 4.
            mContent.NumResponses -= 1;
			
            if (aThread.NumChildren != -1) 
            {
				mContent.NumResponses -= aThread.NumChildren;
            }

            UpdateCommentCount();
            mAdapter.NotifyDataSetChanged();
        }

        protected override void OnCommentCleanup_Finished(CHThread aThread)
        {
            base.OnCommentCleanup_Finished(aThread);

            // Both thread references are cleared once cleanup finishes, and the adapter is rebound
            // to the current list.
            mParentThread = null;
            mUpdatingThread = null;
            
            mAdapter.Threads = mParentThreads;
            mAdapter.NotifyDataSetChanged();
        }
	}

    public class ThreadableListHeaderPanel
    {
        public const int ADDCOMMENTBUTTON = 10;
        public const int COMMENTSLABEL    = 20;
        public const int SEARCHOPTIONSTEXTVIEW = 30;
        protected Content mContent;
        private List<SortType> mSortTypes;

        protected bool mShowCommentsCount;

        public event OnUserInput_Empty onAddComment;
		public event OnUserInput_SelectSortType onChangeSortType;

        protected virtual void OnOptionSelected(SortType aSortType)
        {
            if(onChangeSortType != null)
            {
                onChangeSortType(aSortType);
            }
        }

        protected virtual void OnAddCommentPressed(object sender, EventArgs e)
        {
            // A logged-out user is sent to login first; the callback re-runs this method, which
            // checks login again before raising onAddComment.
            if(CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                if(onAddComment != null)
                {
                    onAddComment();
                }
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(()=>
                {
                    OnAddCommentPressed(null, null);
                });
            }
        }
    }
}
