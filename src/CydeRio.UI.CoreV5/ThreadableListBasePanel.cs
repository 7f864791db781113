/*
 * An Android activity base class that shows the comment threads for one link and runs every
 * comment action through one shared AddThreadPanel. SetOptions must be called first: it stores the
 * link, parent id and filter, builds the add-comment view and panel, and picks the starting sort
 * type. LoadThreads picks a service call by sort type, and the results reach OnThreadsLoaded,
 * which appends them to mParentThreads and passes the new page to an overridable hook. Add, reply
 * and edit set mParentThread or mUpdatingThread, show the panel with a submit callback, and
 * OnCommentCleanup clears that state once the server answers.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Media;
using Java.IO;
using Java.Util;
using Android.Graphics;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.IO;
using Android.Graphics.Drawables;
using BrateLin;
using BrateLin.Activities;
using Plugin.Vibrate;
using Plugin.Vibrate.Abstractions;


namespace CydeRio.UI.CoreV5
{
	[Activity (Label = "myZALVALIN")]
	public class ThreadableListBasePanel : ShareableActivity
	{
		/// <summary>
		/// Set by AddCustomThread and called from OnCustomThreadAdded when the panel raises
		/// onAddCHThread.
		/// </summary>
		OnUserInput_SelectCHThread mCustomOnAddThread;
		protected CydeRio.Core.SortType mCurrentSortType = null;
		protected int mThreadFilter = 0;
		/// <summary>
		/// Page last requested; LoadThreads sets it and OnThreadsError steps it back so the failed
		/// page is requested again.
		/// </summary>
		protected int mPageNum = 0;
		/// <summary>
		/// -1 means the list is not tied to one parent; any other value makes SetOptions use a
		/// PARENT sort type.
		/// </summary>
		protected int mParentThreadId = -1;
		protected bool mLoadMoreEnabled = false;
		protected bool mShowComments = false;
		/// <summary>
		/// Blocks LoadMoreThreads. It is set when a load starts and cleared on error. After a load
		/// it is cleared only if the page held 50 or more threads, so a short page ends paging.
		/// </summary>
		protected bool mIsLoadingData = false;

		/// <summary>
		/// Thread a new comment is attached to; null means top-level. OnSubmitNewComment sends its
		/// Id as the parent id.
		/// </summary>
		protected CydeRio.Core.CHThread mParentThread = null;
		/// <summary>
		/// Thread being edited; OnSubmitCommentUpdate writes the edited fields onto it.
		/// </summary>
		protected CydeRio.Core.CHThread mUpdatingThread = null;
		/// <summary>
		/// All threads loaded so far across pages; replaced with an empty list whenever loading
		/// restarts at page 0.
		/// </summary>
		protected List<CydeRio.Core.CHThread> mParentThreads = null;

		protected List<CydeRio.Core.SortType> mTypes;

		protected int mLink;
		/// <summary>
		/// The comment the user tapped Reply on, which may be a child rather than the parent used
		/// for the reply.
		/// </summary>
		protected CydeRio.Core.CHThread mParentThread_Reference = null;

		protected View mAddCommentView = null;
		OnUserInput_SelectString mOnAddCommentDelegate;

        protected AddThreadPanel mAddThreadPanel;

        protected virtual void SetupUI() {

        }

        public AddThreadPanel AddThreadPanel {
            get {
                return mAddThreadPanel;
            }
        }

        /// <summary>
        /// Fills the main activity's shared addThreadsContainer (-1 is match-parent in both
        /// directions) and then builds the panel. Because SetOptions calls this, the panel only
        /// exists after SetOptions.
        /// </summary>
        protected virtual void CreateAddCommentView() {
            mAddCommentView = LayoutInflater.Inflate (Resource.Layout.add_thread_panel, null);
            ProjectMainActivity.PINSTANCE.addThreadsContainer.AddView (mAddCommentView, new RelativeLayout.LayoutParams(-1, -1));
            mAddCommentView.RequestLayout();

            CreateThreadController();
        }

        protected virtual void CreateThreadController() {
            mAddThreadPanel = new AddThreadPanel(mAddCommentView, this);
            // Drafts are keyed by link; AddNewCommentPressed prefixes this key with "draft_".
            mAddThreadPanel.DraftKey = mLink.ToString();
        }

		/// <summary>
		/// Must run before any method that uses mAddThreadPanel or mParentThreads, since both are
		/// created here.
		/// </summary>
		public void SetOptions(int aLink, int aParentThreadId, int aFilter, bool aShowComments) {
			mThreadFilter = aFilter;
			mParentThreadId = aParentThreadId;
			mLoadMoreEnabled = true;
			mLink = aLink;
			mShowComments = aShowComments;
			mParentThreads = new List<CydeRio.Core.CHThread>();
			CreateAddCommentView();

			mTypes = CreateSortTypes ();
			// With parent id -1 the first entry of CreateSortTypes ("All Comments") is used. With
			// any other id, a PARENT sort type is built that carries the parent id.
			if(mParentThreadId == -1) {
				mCurrentSortType = mTypes[0];
			} else {
				mCurrentSortType = new CydeRio.Core.SortType("My Comment", CydeRio.Core.SortType.SOURCE_COMMENTS.PARENT, mParentThreadId);
			}

			HideAddCommentBox ();
		}

		/// <summary>
		/// The view lives in a container reached through the main activity's static instance, so it
		/// is removed explicitly here, after the cancel handler is detached and the panel
		/// destroyed.
		/// </summary>
		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			HideAddCommentBox ();

            // View and panel are created together in CreateAddCommentView, so checking the view
            // also covers the panel.
            if(mAddCommentView != null) {
                mAddThreadPanel.onCancelledAddThread -= OnCancelledAddNewThread;
                mAddThreadPanel.Destroy();
                ProjectMainActivity.PINSTANCE.addThreadsContainer.RemoveView(mAddCommentView);
            }

            mParentThread_Reference = null;
            mAddCommentView = null;
			mOnAddCommentDelegate = null;
		}


		public virtual void HideAddCommentBox()
		{
            if(mAddThreadPanel != null) {
                mAddThreadPanel.Hide();
            }
		}

		/// <summary>
		/// Subscribes to cancellation so OnCancelledAddNewThread can detach the handlers when the
		/// user backs out.
		/// </summary>
		public virtual void ShowAddCommentBox(CydeRio.Core.CHThread aThread, string aReason, OnUserInput_SelectCHThread aOnComplete)
		{
            mAddThreadPanel.Show(aThread, aReason, aOnComplete);
            mAddThreadPanel.onCancelledAddThread += OnCancelledAddNewThread;
		}

		/// <summary>
		/// When logged in, any saved draft is restored and removed from AppData so it is used once;
		/// for example, link 17 reads "draft_17". mParentThread is cleared so the comment is
		/// top-level. When logged out, the method runs again after login.
		/// </summary>
		protected virtual void AddNewCommentPressed() {
			if(CydeRio.Core.CydeRio_App.INSTANCE.currentUser.IsLoggedIn()) {
                if(mAddThreadPanel.DraftKey == null) {
                    mAddThreadPanel.DraftKey = "draft";
                }
                string lDraftKey = "draft_" + mAddThreadPanel.DraftKey;
                CydeRio.Core.CHThread lThread = new CydeRio.Core.CHThread();
                if (CydeRio.Core.CydeRio_App.INSTANCE.currentUser.AppData[lDraftKey] != null) {
                    lThread.Description = (String)CydeRio.Core.CydeRio_App.INSTANCE.currentUser.AppData[lDraftKey];
                    CydeRio.Core.CydeRio_App.INSTANCE.currentUser.AppData.Remove(lDraftKey);
                }
                mParentThread = null;
                ShowAddCommentBox(lThread, "Add", OnSubmitNewComment);
            } else {
                CydeRio.Core.CydeRio_App.INSTANCE.RequireLogin (() => {
                    AddNewCommentPressed();
                });
            }
		}

		/// <summary>
		/// Only the "Yes" button reaches DeleteComment; "Not Now" just closes the dialog.
		/// </summary>
		protected virtual void DeleteCommentPressed(CydeRio.Core.CHThread aThread) {		
            new AlertDialog.Builder(this)
                .SetTitle("Delete Comment")
                .SetMessage("Are you sure you want to delete this comment?")
                .SetPositiveButton("Yes", (zsender, args) => {
                    DeleteComment(aThread);
                })
                .SetNegativeButton("Not Now", (zsender, args) => {
                })
                .Create()
                .Show();


		}

		/// <summary>
		/// Replies are kept one level deep. If the tapped comment is a child, its parent is looked
		/// up among the loaded threads. For example, replying to comment 9 whose Parent is 3
		/// attaches the reply to thread 3. If that parent is not loaded, the tapped comment is
		/// used.
		/// </summary>
		protected virtual void ReplyToCommentPressed(CydeRio.Core.CHThread aThread) {
			mParentThread_Reference = aThread;

			CydeRio.Core.CHThread lParentThread = aThread;
			if (aThread.Parent != 0) {
				for (int i = 0; i < mParentThreads.Count; i++) {
					if (aThread.Parent == mParentThreads[i].Id) {
						lParentThread = mParentThreads[i];
						break;
					}
				}
			}
			mParentThread = lParentThread;

			CydeRio.Core.CHThread lNewComment = new CydeRio.Core.CHThread();
			lNewComment.Parent = this.mParentThread.Id;
			ShowAddCommentBox(lNewComment, "Reply", OnSubmitNewComment);
		}


		/// <summary>
		/// The existing thread itself is handed to the panel, and its submit goes to
		/// OnSubmitCommentUpdate.
		/// </summary>
		protected virtual void EditCommentPressed(CydeRio.Core.CHThread aThread) {
			mUpdatingThread = aThread;
			ShowAddCommentBox(aThread, "Save", OnSubmitCommentUpdate);
		}

		protected override async void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);
		}

        /// <summary>
        /// Removes the handlers that AddCustomThread and ShowAddCommentBox attached.
        /// </summary>
        protected virtual void OnCancelledAddNewThread() {
            mAddThreadPanel.onAddCHThread -= OnCustomThreadAdded;
            mAddThreadPanel.onCancelledAddThread -= OnCancelledAddNewThread;
		}

		protected virtual void RemoveComments() {

		}


		/// <summary>
		/// Null text opens the panel with a null thread. The panel's own completion only hides it;
		/// the entered thread reaches onSaveText through the onAddCHThread event.
		/// </summary>
		public void AddCustomThread(string aCurrentText, string aReason, OnUserInput_SelectCHThread onSaveText)
		{
			CydeRio.Core.CHThread lComment = null;
			if(aCurrentText != null){
				lComment = new CydeRio.Core.CHThread();
				lComment.Description = aCurrentText;
			}

			mCustomOnAddThread = onSaveText;
			ShowAddCommentBox(lComment, aReason, (CydeRio.Core.CHThread aThread) => HideAddCommentBox());

            mAddThreadPanel.onAddCHThread += OnCustomThreadAdded;
            mAddThreadPanel.onCancelledAddThread += OnCancelledAddNewThread;
		}

		protected virtual void OnCustomThreadAdded(CydeRio.Core.CHThread aThread) {
			if(mCustomOnAddThread != null) {
				mCustomOnAddThread (aThread);
			}
		}

		/// <summary>
		/// Runs on the UI thread because it is called from a service failure callback.
		/// </summary>
		protected virtual void OnStartEditing(CydeRio.Core.CHThread aOriginalComment, string aReason)
		{
			CydeRio.Core.CydeRio_Tools.RunOnUIThread (() => {
				ShowAddCommentBox(aOriginalComment, aReason, OnSubmitNewComment);
			});
		}

		/// <summary>
		/// Order matters: SetOptions uses index 0 as the default sort.
		/// </summary>
		public virtual List<CydeRio.Core.SortType> CreateSortTypes() {
			List<CydeRio.Core.SortType> lTypes = new List<CydeRio.Core.SortType> ();
			lTypes.Add (new CydeRio.Core.SortType ("All Comments", CydeRio.Core.SortType.SOURCE_COMMENTS.NONE));
			lTypes.Add (new CydeRio.Core.SortType ("My Comments", CydeRio.Core.SortType.SOURCE_COMMENTS.MYCOMMENTS));
			lTypes.Add (new CydeRio.Core.SortType ("Trending Comments", CydeRio.Core.SortType.SOURCE_COMMENTS.POPULAR));
			lTypes.Add (new CydeRio.Core.SortType ("Most Liked Comments", CydeRio.Core.SortType.SOURCE_COMMENTS.MOSTLIKED));

			return lTypes;
		}

		/// <summary>
		/// Ignored when comments are hidden; otherwise the list is cleared and reloaded from page
		/// 0.
		/// </summary>
		protected virtual void OnChangeSortType(CydeRio.Core.SortType aType) {
			if (mShowComments) {
				mParentThreads = new List<CydeRio.Core.CHThread> ();
				mCurrentSortType = aType;
				LoadThreads (0, true);
			}
		}

		/// <summary>
		/// Stepping mPageNum back means the next LoadMoreThreads asks for the same page: a failed
		/// page 3 leaves 2, so the retry requests 3.
		/// </summary>
		protected virtual void OnThreadsError(String aError) {
			mIsLoadingData = false;
			mPageNum--;
			CydeRio.Core.CydeRio_App.INSTANCE.ChangeLoadingPanel (aError);
			CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel (255);
		}

		/// <summary>
		/// Does nothing while a load is running or after a short page.
		/// </summary>
		public virtual void LoadMoreThreads() {
			if (!mIsLoadingData) {
				LoadThreads(mPageNum + 1, true);
			}
		}

		/// <summary>
		/// Does nothing before SetOptions, while no sort type is set. Each case calls a different
		/// service method with the same link, filter and page; the MOSTLIKED case passes one extra
		/// argument to ListThreads.
		/// </summary>
		public virtual void LoadThreads(int aPageNum, bool aShowLoading) {
			if (mCurrentSortType != null) {
				mIsLoadingData = true;
				mPageNum = aPageNum;
				if (aShowLoading) {
					CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel ("Loading");
				}
				switch (mCurrentSortType.SourceComment) {
				case CydeRio.Core.SortType.SOURCE_COMMENTS.PARENT:
					// Fetches the single thread in the sort type and refreshes the notification
					// count. An empty result tells the user the comment was removed.
					CydeRio.Core.CydeRio_Services.INSTANCE.GetThread (mCurrentSortType.ActionId, (List<CydeRio.Core.CHThread> aList) => {
						CydeRio.Core.CydeRio_App.INSTANCE.LoadNotificationCount();
						OnThreadsLoaded (aList);
						if(aList.Count == 0) {
							CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel("Comment Was Removed");
							CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel(2500);
						}
					}, OnThreadsError);
					break;
				case CydeRio.Core.SortType.SOURCE_COMMENTS.NONE:
					CydeRio.Core.CydeRio_Services.INSTANCE.ListThreads (2, mLink, mThreadFilter, mPageNum, OnThreadsLoaded, OnThreadsError);
					break;
				case CydeRio.Core.SortType.SOURCE_COMMENTS.MYCOMMENTS:
					CydeRio.Core.CydeRio_Services.INSTANCE.ListThreadsByUserAndType (2, mLink, mThreadFilter, mPageNum, OnThreadsLoaded, OnThreadsError);
					break;
				case CydeRio.Core.SortType.SOURCE_COMMENTS.POPULAR:
					CydeRio.Core.CydeRio_Services.INSTANCE.ListPopularThreads (2, mLink, mThreadFilter, mPageNum, OnThreadsLoaded, OnThreadsError);
					break;
				case CydeRio.Core.SortType.SOURCE_COMMENTS.MOSTLIKED:
					CydeRio.Core.CydeRio_Services.INSTANCE.ListThreads (2, mLink, mThreadFilter, mPageNum,1, OnThreadsLoaded, OnThreadsError);
					break;
				}
			}
		}

		protected virtual void OnParentThreadsLoaded() {

		}

		/// <summary>
		/// Results are dropped when comments are hidden. A page of 50 or more leaves paging open; a
		/// page of 12, for example, stops it.
		/// </summary>
		protected virtual void OnThreadsLoaded (List<CydeRio.Core.CHThread> aThreads) {
			if (!mShowComments) {
				return;
			}
			if (aThreads.Count >= 50) {
				mIsLoadingData = false;
			} else {
				mIsLoadingData = true;
			}
			CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel ();
			// The running list gets every page, but the hook receives only the new one.
			if (mParentThreads != null) {
				mParentThreads.AddRange (aThreads);
				OnThreadsLoaded_ReplaceData (aThreads);
			}
		}

		protected virtual void OnThreadsLoaded_ReplaceData (List<CydeRio.Core.CHThread> aNewThreads) {
			
		}

		protected virtual void OnCommentUpdated (CydeRio.Core.CHThread aThread) {
			OnCommentCleanup (aThread);
			HideAddCommentBox ();

		}

		/// <summary>
		/// A reply goes into its parent's Children and raises NumChildren; a top-level comment goes
		/// to the front of the list.
		/// </summary>
		protected virtual void OnCommentAdded (CydeRio.Core.CHThread aThread)
		{
			CydeRio.Core.CydeRio_Tracker.TrackEvent ("Comments", "CommentCreated", aThread.Parent.ToString());
			if (mParentThread != null) {
				mParentThread.Children.Add (aThread);
				mParentThread.NumChildren++;
			} else {
				mParentThreads.Insert (0, aThread);
			}

			HideAddCommentBox ();
			OnCommentCleanup (aThread);
		}

		/// <summary>
		/// Fetches the parent's next page of replies and reverses it before placing it. Page 0
		/// replaces Children; later pages are inserted ahead of the replies already shown.
		/// ChildrenPage only advances on success.
		/// </summary>
		protected virtual void OnViewMoreRepliesPressed(CydeRio.Core.CHThread aParent) {
			CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel ("Loading");
			CydeRio.Core.CydeRio_Services.INSTANCE.ListThreadsByParent (aParent.Id, aParent.ChildrenPage, (List<CydeRio.Core.CHThread> aThreads) => {
				CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel();
				aThreads.Reverse();
				if(aParent.ChildrenPage == 0) {
					aParent.Children = aThreads;
				} else {
					aParent.Children.InsertRange(0, aThreads);
				}
				aParent.ChildrenPage++;
				OnViewMoreRepliesLoaded(aThreads);
			}, (string aString) => {
				CydeRio.Core.CydeRio_App.INSTANCE.ChangeLoadingPanel (aString);
				CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel (2500);
			});
		}

		protected virtual void OnViewMoreRepliesLoaded(List<CydeRio.Core.CHThread> aThreads) {
			
		}

		/// <summary>
		/// Shared last step for add and update: it clears the reply and edit targets before calling
		/// the subclass hook.
		/// </summary>
		protected virtual void OnCommentCleanup(CydeRio.Core.CHThread aThread) {
			CydeRio.Core.CydeRio_App.INSTANCE.ChangeLoadingPanel ("Complete!");
			CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel ();

			mParentThread = null;
			mUpdatingThread = null;
			OnCommentCleanup_Finished(aThread);
		}

		protected virtual void OnCommentCleanup_Finished(CydeRio.Core.CHThread aThread) {

		}


		/// <summary>
		/// Comment text is HTML-encoded before each add or update call; DecodeComment is the
		/// inverse.
		/// </summary>
		protected virtual String EncodeComment(String aComment) {
			return System.Web.HttpUtility.HtmlEncode (aComment);
		}
		
		protected virtual String DecodeComment(String aComment) {
			return System.Web.HttpUtility.HtmlDecode (aComment);
		}

		/// <summary>
		/// A parent id of 0 marks a top-level comment, which matches DeleteComment. A null Image is
		/// sent as "". On failure the panel is hidden and the error shown for 2500 ms, then an
		/// empty add box reopens.
		/// </summary>
		protected virtual void OnSubmitNewComment (CydeRio.Core.CHThread aThread)
		{
			int lParentId = 0;
			if (mParentThread != null) {
				lParentId = mParentThread.Id;
			}

			if (CydeRio.Core.CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {
				if(aThread.Image == null) {
					aThread.Image = "";
				}
				CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel ("Adding Comment");
				CydeRio.Core.CydeRio_Services.INSTANCE.AddThread (mLink, 2, lParentId, mThreadFilter, EncodeComment (aThread.Description), aThread.Image, OnCommentAdded, (string aString) => {
					HideAddCommentBox();
					CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel (aString);
					CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel (2500, () => {
						OnStartEditing(null, "Add Comment");
					});
				});
			} else {
				CydeRio.Core.CydeRio_App.INSTANCE.RequireLogin (() => {
					OnSubmitNewComment(aThread);
				});
			}
		}

		/// <summary>
		/// The edited fields are copied onto the listed thread before the login check and before
		/// the server answers.
		/// </summary>
		protected virtual void OnSubmitCommentUpdate (CydeRio.Core.CHThread aThread)
		{
			mUpdatingThread.Description = aThread.Description;
			mUpdatingThread.Image = aThread.Image;
			if (CydeRio.Core.CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {
				CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel ("Updating Comment");
				CydeRio.Core.CydeRio_Services.INSTANCE.UpdateThread(mUpdatingThread.Id, EncodeComment(mUpdatingThread.Description), mUpdatingThread.Image, OnCommentUpdated, (string aString) => {
					CydeRio.Core.CydeRio_App.INSTANCE.ChangeLoadingPanel(aString);
					CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel(2500);
				});

			} else {
				CydeRio.Core.CydeRio_App.INSTANCE.RequireLogin (() => {
					OnSubmitCommentUpdate(aThread);
				});
			}
		}

		/// <summary>
		/// After the server confirms, the local copy is removed. A reply is taken out of whichever
		/// loaded parent's Children holds it, and that parent's NumChildren drops by one. A
		/// top-level thread is removed from mParentThreads.
		/// </summary>
		protected virtual void DeleteComment(CydeRio.Core.CHThread aThread) {
			if (CydeRio.Core.CydeRio_App.INSTANCE.currentUser.IsLoggedIn ()) {
				CydeRio.Core.CydeRio_App.INSTANCE.ShowLoadingPanel ("Deleting Comment");
				CydeRio.Core.CydeRio_Services.INSTANCE.DeleteThread(aThread.Id, (string aString) => {
					CydeRio.Core.CydeRio_App.INSTANCE.ChangeLoadingPanel ("Complete!");
					CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel ();


					if(aThread.Parent != 0) {
						for(int i = 0; i < mParentThreads.Count; i++) {
							if(mParentThreads[i].Children.Contains(aThread)) {
								mParentThreads[i].NumChildren--;
								mParentThreads[i].Children.Remove(aThread);
							}
						}
					} else {
						mParentThreads.Remove(aThread);
					}
					DeleteComment_OnDeleted (aThread);
				}, (string aString) => {
					CydeRio.Core.CydeRio_App.INSTANCE.ChangeLoadingPanel (aString);
					CydeRio.Core.CydeRio_App.INSTANCE.HideLoadingPanel (2500);
				});

			} else {
				CydeRio.Core.CydeRio_App.INSTANCE.RequireLogin (() => {
					DeleteComment(aThread);
				});
			}
		}

		protected virtual void DeleteComment_OnDeleted(CydeRio.Core.CHThread aThread) {
		}

		/// <summary>
		/// Clears the list and reloads page 0 whenever comments are shown.
		/// </summary>
		public virtual void OnReturnToApp() {
			if (mShowComments) {
				mLoadMoreEnabled = false;
				mParentThreads = new List<CydeRio.Core.CHThread>();
				LoadThreads(0, true);
			}
		}

		/// <summary>
		/// Any notification triggers the same full reload from page 0 when comments are shown.
		/// </summary>
		public void OnNotificationReceived(CydeRio.Core.Notification aNotification) {
			if (mShowComments) {
				mParentThreads = new List<CydeRio.Core.CHThread> ();
				LoadThreads (0, true);
			}
		}
	}
}
