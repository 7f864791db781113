/*
 * Lists Content items in a ListView inside an optional pull-to-refresh layout, paging in more
 * items as the adapter asks. SetContent replaces the list and builds a new adapter. AddToContent
 * appends a page and refreshes the existing adapter. The mLoadingData flag lets only one LoadMore
 * run at a time, and it is cleared when data arrives or the sort changes. Pressing an item saves
 * the scroll position into the page state under mCacheString, and RestoreScroll reads it back
 * after each new adapter.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using CydeRio.Core;
using BrateLin.Adapters;
using BrateLin;
using System.Collections.Generic;
using Android.Content;
using BrateLin.Activities;
using Android.Graphics;
using Android.Support.V4.Widget;
using Android.Views.InputMethods;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "galnoNix")]
	public class ContentListPanel : ContentListHeaderPanel
	{
		protected int mSpacing;
		protected User mUser;
		protected List<Content> mContent;
		protected string[] mKeys;
		protected Dictionary<string, List<Content>> mIndexedContent;
		protected Content mLastPress;
		protected bool mShowSeperator;

		protected bool mLoadingData;

		/// <summary>
		/// Overridden with an empty body, so the base method is not called and nothing is written
		/// to outState.
		/// </summary>
		protected override void OnSaveInstanceState(Bundle outState)
		{
		}

		public const int TABLEVIEW = 80;
		public const int NORESULTSTEXT = 40;
		public const int SWIPEREFRESH = 85;

		public ListView mListViewResources;

		public BaseCell mBaseCell;

		public TextView mNoResultsTextView;

		/// <summary>
		/// Stores the cell template used by CreateAdapter, then hands the paging options to the
		/// base class.
		/// </summary>
		public virtual void SetListData(BaseCell aBaseCell, List<string> aBuckets, List<string> aTags, string aPageState)
		{
			mBaseCell = aBaseCell;
			base.SetListData(aBuckets, aTags, aPageState);
		}

		public virtual void SetDividerHeight(int aHeight)
		{
			mListViewResources.DividerHeight = aHeight;
		}

		public override void ScrollToTop()
		{
			base.ScrollToTop();
			RunOnUiThread(() =>
			{
				// Post defers the selection until the list has processed its pending layout.
				mListViewResources.Post(() =>
				{
					mListViewResources.SetSelection(0);
				});
			});
		}

		protected float mMultiplier = 1.0F;

		public override void SetContentView(int layoutResID)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				base.SetContentView(layoutResID);

				mListViewResources = Utils.CastedViewWithTag<ListView>(this, TABLEVIEW);
				mNoResultsTextView = Utils.CastedViewWithTag<TextView>(this, NORESULTSTEXT);
				mRefreshControl = Utils.CastedViewWithTag<SwipeRefreshLayout>(this, SWIPEREFRESH);

				// The no-results text and the refresh layout are optional. The list view is not
				// optional.
				if (mNoResultsTextView != null)
				{
					mNoResultsTextView.Visibility = ViewStates.Gone;
				}

				if (mRefreshControl != null)
				{
					mRefreshControl.Refresh += Refresh;
				}

			});
		}

		protected void HeaderizeContentList(List<Content> aContent)
		{
			string previousBucketName = "";
			// Flags an item with IncludeHeader when its first bucket's name differs from the
			// previous item's, so each run of items in one bucket gets one header. Each item needs
			// at least one bucket.
			for (int i = 0; i < aContent.Count; i++)
			{
				Content resource = mContent[i];
				if (resource.Buckets[0].Name != previousBucketName)
				{
					resource.IncludeHeader = true;
					previousBucketName = resource.Buckets[0].Name;
				}
			}
		}

		private void OnLoadMore()
		{
			// Paging is allowed when the list holds a full page for the last sort, for example 20
			// items with NumPerPage 20. With no sort, it needs more than 30 items: 31 pages, 30
			// does not.
			if (!mLoadingData)
			{
				if (mContent != null)
				{
					if (mLastSort != null && mContent.Count >= mLastSort.NumPerPage)
					{
						mLoadingData = true;
						LoadMore();
						return;
					}

					if (mContent.Count > 30)
					{
						mLoadingData = true;
						LoadMore();
					}
				}
			}
		}

		protected virtual void RestoreScroll()
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
				mListViewResources.Post(() =>
				{
					int offsetFromTop = (int)CydeRio_Services.INSTANCE.GetPageState(mCacheString).LastScrollOffset;
					// Restores the first visible position with its pixel offset. A saved position
					// 12 with a Top of -35 puts item 12 back 35 px above the top edge.
					mListViewResources.SetSelectionFromTop((int)CydeRio_Services.INSTANCE.GetPageState(mCacheString).LastScroll, offsetFromTop);
				});
			});
		}

		protected ContentListAdapter CreateAdapter()
		{
            ContentListAdapter adapter = new ContentListAdapter(this.LayoutInflater, mContent, mBaseCell);
			adapter.ResourceSelected += OnItemPressed;
			adapter.LoadMoreData += OnLoadMore;
			return adapter;
		}

		protected override void OnOptionSelected(SortType aSortType)
		{
			// Clearing the flag lets paging start again under the newly chosen sort.
			mLoadingData = false;
			base.OnOptionSelected(aSortType);
		}

		protected virtual void OnItemPressed(Content aContent)
		{
			int firstVisibleListViewPosition = mListViewResources.FirstVisiblePosition;
            // Saves the first child's Top so a partly scrolled row is restored exactly, not just
            // snapped to its row.
            View subView = mListViewResources.GetChildAt(0);

			CydeRio_Services.INSTANCE.GetPageState(mCacheString).LastScroll = firstVisibleListViewPosition;
			if (subView != null)
			{
				CydeRio_Services.INSTANCE.GetPageState(mCacheString).LastScrollOffset = subView.Top;
			}

			ItemPressed(aContent);
		}

		public override void Refresh(object sender, EventArgs e)
		{
			// Pull-to-refresh re-runs the last sort, which also resets mLoadingData.
			OnOptionSelected(mLastSort);
		}

		protected virtual void ItemPressed(Content aContent)
		{
			ViewContentUrl(aContent);
		}

		public override void SetContent(List<Content> aContent)
		{
			// An empty page leaves mLoadingData set, so OnLoadMore stops asking for more until a
			// new sort is chosen.
			if (aContent.Count > 0)
			{
				mLoadingData = false;
			}

			mContent = aContent;
			mIndexedContent = new Dictionary<string, List<Content>>();
			CydeRio_Tools.RunOnUIThread(() =>
			{
				if (mRefreshControl != null)
				{
					// Stops the refresh spinner once data has arrived.
					mRefreshControl.Refreshing = false;
				}

				HeaderizeContentList(mContent);
				if (mContent.Count == 0 && mNoResultsTextView != null)
				{
					mNoResultsTextView.Visibility = ViewStates.Visible;
				}
				else if (mNoResultsTextView != null)
				{
					mNoResultsTextView.Visibility = ViewStates.Gone;
				}

				mListViewResources.Adapter = CreateAdapter();
				RestoreScroll();
			});
		}

		public override void AddToContent(List<Content> aContent)
		{
			if (aContent.Count > 0)
			{
				mLoadingData = false;
			}

			if (mContent == null)
			{
				mContent = aContent;
			}
			else
			{
				mContent.AddRange(aContent);
			}

			if (mIndexedContent == null)
			{
				mIndexedContent = new Dictionary<string, List<Content>>();
			}

			CydeRio_Tools.RunOnUIThread(() =>
			{
				if (mRefreshControl != null)
				{
					mRefreshControl.Refreshing = false;
				}

				HeaderizeContentList(mContent);

				// The first batch creates the adapter and restores the scroll. Later batches only
				// tell the existing adapter that its data changed.
				if (mListViewResources.Adapter == null)
				{
					mListViewResources.Adapter = CreateAdapter();
					RestoreScroll();
				}
				else
				{
					((ContentListAdapter)mListViewResources.Adapter).NotifyDataSetChanged();
				}
			});
		}
	}
}
