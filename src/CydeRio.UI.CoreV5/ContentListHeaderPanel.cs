/*
 * Drives the header of a content list screen. Once the layout is set, it finds its header views by
 * tag and sets them up for either a sort spinner or a free-text search. User choices go out
 * through the onChangeSort, onViewUrl and onLoadMore events. SetContentView must run before
 * SetOptions and SetSortOptions, because both use the views it looks up. The chosen sort is kept
 * in mLastSort and saved by index into the page state keyed by mCacheString, so mCacheString must
 * be set before SetSortOptions reads that state. Search text becomes a SEARCH SortType and goes
 * through the same OnOptionSelected path as a spinner pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Support.V4.App;

using CydeRio.Core;
using BrateLin;
using BrateLin.Activities;
using BrateLin.Adapters;

using System.Collections.Specialized;

using Newtonsoft.Json.Linq;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "myZALVALIN")]
	public class ContentListHeaderPanel : BaseActivity, IContentListPanel
	{
		/// <summary>
		/// Tag values used to find header views in the inflated layout. SEARCHSPINNER (75) is out
		/// of numeric order, and CREATEBUTTONCONTAINER and SEARCHOPTIONSCONTAINER are not looked up
		/// in this class.
		/// </summary>
		public const int CREATEBUTTONCONTAINER = 20;
		public const int DROPDOWNARROWIMAGEVIEW = 30;
		public const int SEARCHHEADERCONTAINER = 50;
		public const int SEARCHOPTIONSCONTAINER = 60;
		public const int SEARCHOPTIONSTEXTVIEW = 70;
		public const int CREATEBUTTON = 90;
		public const int SEARCHSPINNER = 75;

		/// <summary>
		/// Key for this page's state in CydeRio_Services. The saved sort index, and in subclasses
		/// the scroll position, are stored under it.
		/// </summary>
		protected string mCacheString;

		/// <summary>
		/// Most recently chosen sort. SetLastSortType uses its index in mSortOptions in place of
		/// the spinner position.
		/// </summary>
		protected SortType mLastSort;

		protected List<string> mBuckets;
		protected List<string> mTags;
		protected List<SortType> mSortOptions;

		protected bool mCanBeCreated;
		protected bool mIsSearch;
		protected bool mHideHeader;

		//platform specific views to interact with this panel
		public Spinner mSearchSpinner;
		public EditText mSearchTextView;
		public ImageView mClickableImage;
		public LinearLayout mLinearLayoutPostNew;
		public LinearLayout mHeaderContainer;

		public event OnUserInput_SelectString onViewUrl;
		public event OnUserInput_Empty onLoadMore;
		public event OnUserInput_SelectSortType onChangeSort;

		public virtual void PageReset()
		{
		}

		/// <summary>
		/// Stores the buckets, tags and page-state key. OnCreateContent needs mBuckets[0] and
		/// SearchContent joins all of mBuckets, so a null or empty bucket list fails there.
		/// </summary>
		public virtual void SetListData(List<string> aBuckets, List<string> aTags, string aPageState)
		{
			mCacheString = aPageState;
			mBuckets = aBuckets;
			mTags = aTags;

			mBuckets = aBuckets;
		}

		public override void SetContentView(int layoutResID)
		{
			// The lookups run inside the UI-thread callback after the base inflates the layout, so
			// the view fields are only filled once this callback has run.
			CydeRio_Tools.RunOnUIThread(() =>
				{
					base.SetContentView(layoutResID);

					mSearchSpinner = Utils.CastedViewWithTag<Spinner>(this, SEARCHSPINNER);
					mSearchTextView = Utils.CastedViewWithTag<EditText>(this, SEARCHOPTIONSTEXTVIEW);
					mClickableImage = Utils.CastedViewWithTag<ImageView>(this, DROPDOWNARROWIMAGEVIEW);
					mLinearLayoutPostNew = Utils.CastedViewWithTag<LinearLayout>(this, CREATEBUTTON);
					mHeaderContainer = Utils.CastedViewWithTag<LinearLayout>(this, SEARCHHEADERCONTAINER);
				});
		}

		public virtual void SetOptions(bool aHideHeader, bool aCanBeCreated, bool aIsSearch)
		{
			mHideHeader = aHideHeader;

			if(mHideHeader)
			{
				mHeaderContainer.Visibility = ViewStates.Gone;
			}
			else
			{
				mHeaderContainer.Visibility = ViewStates.Visible;
			}

			// The create button is shown only when creation is allowed; its click leads to
			// OnCreateContent.
			if (aCanBeCreated)
			{
				mLinearLayoutPostNew.Click += OnCreatePressed;
				mLinearLayoutPostNew.Visibility = ViewStates.Visible;
			}
			else
			{
				mLinearLayoutPostNew.Visibility = ViewStates.Gone;
			}

			//do search specific considerations
			if (aIsSearch)
			{
				mSearchTextView.Visibility = ViewStates.Visible;
				mSearchSpinner.Visibility = ViewStates.Gone;

				mSearchTextView.EditorAction += OnSearchPressed;
                
				mClickableImage.Clickable = true;
				mClickableImage.Enabled = true;

				mClickableImage.SetImageResource(Resource.Drawable.X);
				// Clearing hides the button, empties the list through SetContent and blanks the
				// field. It raises no sort change.
				mClickableImage.Click += delegate
				{
					mClickableImage.Visibility = ViewStates.Gone;
					SetContent(new List<Content>());
					mSearchTextView.Text = "";
				};

				mClickableImage.Visibility = ViewStates.Gone;
			}
			else
			{
				mClickableImage.Clickable = false;
				mClickableImage.Enabled = false;
				mSearchTextView.Visibility = ViewStates.Gone;
				mSearchSpinner.Visibility = ViewStates.Visible;
			}
		}

		void OnSearchPressed(object sender, TextView.EditorActionEventArgs e)
		{
			// Handled is left false, so the editor action still gets its default handling.
			e.Handled = false;
			mClickableImage.Visibility = ViewStates.Visible;
			SearchContent(mSearchTextView.Text);
		}

		protected virtual void OnCreatePressed(object sender, EventArgs e)
		{
			OnCreateContent();
		}

		/// <summary>
		/// The saved LastSource index sets both mLastSort and the spinner position. For example,
		/// with three options and LastSource 2, the third option is restored. An index outside the
		/// list throws.
		/// </summary>
		public virtual void SetSortOptions(List<SortType> aActions)
		{
			mSortOptions = aActions;
			mLastSort = aActions[CydeRio_Services.INSTANCE.GetPageState(mCacheString).LastSource];
			mSearchSpinner.Adapter = new SortTypeAdapter(this, mSortOptions);

			// Posted so the saved selection is applied after the adapter is attached. The listener
			// is added only after SetSelection.
			mSearchSpinner.Post(() =>
			{
				mSearchSpinner.SetSelection(CydeRio_Services.INSTANCE.GetPageState(mCacheString).LastSource);

				mSearchSpinner.ItemSelected += (sender, e) =>
				{
					int j = (int)mSearchSpinner.SelectedItemId;
					OnOptionSelected(mSortOptions[j]);
				};
			});
		}

		public virtual void ScrollToRefresh()
		{
		}

		/// <summary>
		/// Builds a route from the POST_NEW menu value and the first bucket, with tags comma-joined
		/// at the end. For example, buckets ["a"] and tags ["x","y"] give "/{POST_NEW}/a/x,y".
		/// </summary>
		public virtual void OnCreateContent()
		{
			if(mTags != null)
			{
				CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.POST_NEW + "/" + mBuckets[0] + "/" + String.Join(",", mTags));
			}
			else
			{
				CydeRio_App.INSTANCE.NavigateToUrl("/" + (int)MenuElements.ENMenuElement.POST_NEW + "/" + mBuckets[0]);
			}
		}

		public virtual void SetContent(List<Content> aContent)
		{
		}

		public virtual void AddToContent(List<Content> aContent)
		{
		}

		/// <summary>
		/// Records the sort before raising onChangeSort, so a later SetLastSortType saves it. With
		/// no subscriber, only the record is kept.
		/// </summary>
		protected virtual void OnOptionSelected(SortType aSortType)
		{
			mLastSort = aSortType;
			if (onChangeSort != null)
			{
				onChangeSort(aSortType);
            }
		}

		protected virtual void ViewContentUrl(Content aContent)
		{
			if (aContent == null)
			{
				return;
			}

			// The route is the VIEW_CONTENT value, the content id and the content's buckets
			// string, joined by slashes.
			ViewStringUrl("/" + (int)MenuElements.ENMenuElement.VIEW_CONTENT + "/" + aContent.Id.ToString() + "/" + aContent.BucketsToString(), null);
		}

		protected override void ViewStringUrl(String aString, NameValueCollection aParams)
		{
			// With no subscriber, nothing is navigated and the sort is not saved.
			if (onViewUrl == null) return;

			SetLastSortType();
			onViewUrl(aString);
		}

		/// <summary>
		/// The spinner position is the fallback, and mLastSort wins when it is one of mSortOptions.
		/// For example, spinner at 1 and mLastSort equal to mSortOptions[2] saves 2. A search
		/// SortType is not in the list, so the spinner index stays.
		/// </summary>
		protected virtual void SetLastSortType()
		{
			PageState pageState = CydeRio_Services.INSTANCE.GetPageState(mCacheString);
			if(mSearchSpinner != null)
			{
				pageState.LastSource = (int)mSearchSpinner.SelectedItemId;
			}
			else
			{
				pageState.LastSource = 0;
			}

			if(mLastSort != null && mSortOptions != null && mSortOptions.Contains(mLastSort))
			{
				pageState.LastSource = mSortOptions.IndexOf(mLastSort);
			}

		}

		protected virtual void LoadMore()
		{
			if (onLoadMore == null) return;

			onLoadMore();
		}

		protected virtual void SearchContent(String aSearch)
		{
			CydeRio_Tools.RunOnUIThread(() =>
			{
			});

			// Search reuses the sort flow: the text goes in Option and the buckets are
			// comma-joined, so ["a","b"] gives "a,b".
			SortType searchType = new SortType(aSearch, SortType.SOURCE_CONTENT.SEARCH, 0);
			searchType.Option = aSearch;
			searchType.Buckets = String.Join(",", mBuckets);
			OnOptionSelected(searchType);
		}
	}

}
