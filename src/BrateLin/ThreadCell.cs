/*
 * Draws one discussion message into a recycled list cell and routes taps on it. DrawCell caches
 * the cell's subviews in a ThreadViewHolder stored on the cell's Tag and points that holder at the
 * current thread. It also puts the holder on each clickable subview, so handlers can recover the
 * thread from the sender. The thread's parent, author, child counts and IsLast flag decide
 * indentation, authoring controls, and whether the bottom button reads Reply or offers earlier
 * replies. Replies, earlier replies, edits and deletions are raised as events, while likes and
 * author views are handled here.
 */
using System;

namespace BrateLin
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using CydeRio.Core;
	using Android.App;
	using Android.Content;
	using Android.Content.PM;
	using Android.OS;
	using Android.Media;
	using Android.Widget;
	using Android.Provider;
	using Android.Views;
	using Android.Text;
	using Android.Graphics;
	using Android.Util;
	using Android.Text.Style;
	using Android.Net;
	using Android.Content.Res;
	using Square.Picasso;

	public class ThreadCell : BaseCell
	{
		protected Dictionary<View, CHThread> mItems;

		public ThreadCell ()
		{
			mItems = new Dictionary<View, CHThread> ();
		}


		public override void Destroy(){
			mItems = new Dictionary<View, CHThread> ();

			base.Destroy ();
		}
			
		// have your inner adapter implement this abstract method 
		public override void DrawCell (View aCell, CHThread aThread)
		{
			CHThread lThread = aThread;

			bool isChild = false;
			bool isMine = false;
			bool showReply = false;


			bool showPrevious = false;


			bool isLastClassic = aThread.IsLast;

			// Recycled cells keep their holder, so the FindViewById lookups run once per cell
			// view.
			ThreadViewHolder lViewHolder = aCell.Tag as ThreadViewHolder;
			if (lViewHolder == null) {
				lViewHolder = new ThreadViewHolder ();
				lViewHolder.textViewComment = aCell.FindViewById<TextView> (Resource.Id.ThreadTextView_Comment);
				lViewHolder.textViewUserName = aCell.FindViewById<TextView> (Resource.Id.ThreadTextView_UserName);

				lViewHolder.imageViewUser = aCell.FindViewById<ImageView> (Resource.Id.ThreadImageView);
				lViewHolder.linearLayoutButton = aCell.FindViewById<LinearLayout> (Resource.Id.ThreadLL_Button);
				lViewHolder.linearLayoutAuthoringContainer = aCell.FindViewById<LinearLayout> (Resource.Id.ThreadLL_AuthoringContainer);
				lViewHolder.linearLayoutHonored = aCell.FindViewById<LinearLayout> (Resource.Id.ThreadLL_Honored);
				lViewHolder.linearLayoutCommentContainer = aCell.FindViewById<LinearLayout> (Resource.Id.ThreadLL_Rounded);
				lViewHolder.textViewButtonText = aCell.FindViewById<TextView> (Resource.Id.ThreadButtonTextView);
				lViewHolder.textViewNumLikes = aCell.FindViewById<TextView> (Resource.Id.ThreadTextView_NumLikes);
				lViewHolder.textViewDelete = aCell.FindViewById<TextView> (Resource.Id.ThreadTextView_Delete);
				lViewHolder.textViewEdit = aCell.FindViewById<TextView> (Resource.Id.ThreadTextView_Edit);

				aCell.Tag = lViewHolder;
			}
			lViewHolder.thread = aThread;
				
			// parent (holds child discussions)

			if (aThread.Parent != 0) {
                showReply = false;
				isChild = true;
			}

			if (aThread.Author.Id == CydeRio_App.INSTANCE.currentUser.Id) {
				isMine = true;
			}

			// Button decision, traced: a top-level thread with NumChildren 5 and 2 loaded children
			// sets showPrevious and shows "3 Previous Replies". If it is also IsLast, both flags
			// become true and the button reads "Reply" instead. A top-level thread with no loaded
			// children also gets Reply, and authors with id -1 or 0 get no button at all.
			if (aThread.NumChildren > aThread.Children.Count) {
				showPrevious = true;
				showReply = false;
			}

			if (isLastClassic) {
				showReply = true;
				showPrevious = true;
			}

			if (lThread.Children.Count == 0 && !isChild) {
				showReply = true;
				showPrevious = true;

			}

			if (aThread.Author.Id == -1 || aThread.Author.Id == 0) {
				showPrevious = false;
			}
			


			TextView theCommentTextView = lViewHolder.textViewComment;
			TextView theUserNameTextView = lViewHolder.textViewUserName;
			ImageView ImageViewUser = lViewHolder.imageViewUser;

			// User text is made inert while keeping line breaks. Newlines become <br>, the text is
			// decoded and then HTML-encoded, and only the encoded <br> is turned back. Example:
			// "a<b>", a newline and "c" end as "a&lt;b&gt;<br>c", so only the break is rendered.
			string lDescription = aThread.Description.Replace("\n", "<br>");

			string lBody = HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(lDescription)).Replace("&lt;br&gt;", "<br>");

			// The message is drawn in dark grey, followed by DateAgo in a lighter grey.
			string lString =  "<font color=#3c3c3c>"+lBody+ " </font><font color=#969696>"+aThread.DateAgo+"</font>";

			theCommentTextView.TextFormatted = Android.Text.Html.FromHtml (lString);
			theUserNameTextView.Text = aThread.Author.Firstname ;

			Picasso.With (MainActivity.INSTANCE.BaseContext).Load(ProjectMainActivity.GetImageUrl(lThread.Author.Icon)).Fit().CenterInside().Into (ImageViewUser);

			LinearLayout theLLButton = lViewHolder.linearLayoutButton;
			LinearLayout theAuthoring = lViewHolder.linearLayoutAuthoringContainer;
			LinearLayout theLLHonored =  lViewHolder.linearLayoutHonored;
			LinearLayout theLLContainer = lViewHolder.linearLayoutCommentContainer;
			TextView theTVButtonText =  lViewHolder.textViewButtonText;



			TextView theTVNumLikes =  lViewHolder.textViewNumLikes;

			View textViewDelete = lViewHolder.textViewDelete;
			TextView textViewEdit = lViewHolder.textViewEdit;


			theLLButton.Tag = lViewHolder;
			theLLHonored.Tag = lViewHolder;
			textViewDelete.Tag = lViewHolder;
			textViewEdit.Tag = lViewHolder;
			ImageViewUser.Tag = lViewHolder;


			// Each handler is removed before being added, so a recycled view never holds it twice.
			// The shared button drops both of its possible handlers here, and exactly one is
			// re-added below when the button is shown.
			ImageViewUser.Click -= OnViewAuthor;
			ImageViewUser.Click += OnViewAuthor;

			theLLButton.Click -= OnReply;
			theLLButton.Click -= OnViewPreviousThreads;
			theLLHonored.Click -= OnLiked;
			theLLHonored.Click += OnLiked;
			textViewDelete.Click -= OnDelete;
			textViewDelete.Click += OnDelete;
			textViewEdit.Click -= OnEdit;
			textViewEdit.Click += OnEdit;

			// Threads whose author id is -1 or 0 cannot be liked. The like control is disabled and
			// made invisible, so it keeps its space in the layout.
			if (aThread.Author.Id == -1 || aThread.Author.Id == 0) {
				theLLHonored.Enabled = false;
				if (theLLHonored.Visibility != ViewStates.Invisible) {
					theLLHonored.Visibility = ViewStates.Invisible;
				}
			} else {
				theLLHonored.Enabled = true;
				if (theLLHonored.Visibility != ViewStates.Visible) {
					theLLHonored.Visibility = ViewStates.Visible;
				}
			}
			SetLiked (theLLHonored, aThread);

			// Edit and delete controls appear only on the current user's own messages.
			if (isMine) {
				if (theAuthoring.Visibility != ViewStates.Visible) {
					theAuthoring.Visibility = ViewStates.Visible;
				}
			}
			else
			{
				if (theAuthoring.Visibility != ViewStates.Gone) {
					theAuthoring.Visibility = ViewStates.Gone;
				}


			}

			if (showPrevious) {
				if (theLLButton.Visibility != ViewStates.Visible) {
					theLLButton.Visibility = ViewStates.Visible;
				}

				if (showReply) {
					if (theTVButtonText.Text != "Reply") {
						theTVButtonText.Text = "Reply";
					}
					theLLButton.Click += OnReply;
				} else {
					theTVButtonText.Text = (aThread.NumChildren - aThread.Children.Count).ToString () + " Previous Replies";
					theLLButton.Click += OnViewPreviousThreads;
				}
			} else {
				if (theLLButton.Visibility != ViewStates.Gone) {
					theLLButton.Visibility = ViewStates.Gone;
				}
			}



			// Replies are indented 70 on the left, top-level messages 17, and the parameters are
			// replaced only when the left margin differs. The cast assumes the container sits in a
			// LinearLayout.
			LinearLayout.LayoutParams theMarginParams = new LinearLayout.LayoutParams (LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			LinearLayout.LayoutParams theExistingParams = (LinearLayout.LayoutParams)theLLContainer.LayoutParameters;
			if (isChild) {
				
				if (theExistingParams.LeftMargin != 70) {
					theMarginParams.SetMargins (70, 8, 17, 8);
					theLLContainer.LayoutParameters = theMarginParams;
				}

			} else {
				
				if (theExistingParams.LeftMargin != 17) {
					theMarginParams.SetMargins (17, 8, 17, 8);
					theLLContainer.LayoutParameters = theMarginParams;
				}
			}
		}

		private void SlowMethod(TextView aTextView, string aString)
		{
			aTextView.Text = aString;
		}

		/// <summary>
		/// Expects the like layout's first child to be the TextView holding the count. The
		/// background switches to the liked drawable when the thread is liked.
		/// </summary>
		private void SetLiked (LinearLayout aLiked, CHThread aThread)
		{
			((TextView)aLiked.GetChildAt (0)).Text = aThread.NumLikes.ToString () ?? "";
			if (aThread.IsLiked) {
				aLiked.SetBackgroundResource (Resource.Drawable.social_circle_button_liked);
			} else {
				aLiked.SetBackgroundResource (Resource.Drawable.social_circle_button);
			}
		}
			



		protected void OnReply(object sender, EventArgs e)
		{
			CHThread lThread = ((ThreadViewHolder)((View)sender).Tag).thread;
			if (onReply != null) {
				onReply (lThread);
			}
		}

		protected void OnViewPreviousThreads(object sender, EventArgs e)
		{

			CHThread lThread = ((ThreadViewHolder)((View)sender).Tag).thread;
			if (onViewReplies != null) {
				onViewReplies (lThread);
			}
		}

		protected void OnLiked(object sender, EventArgs e)
		{
			CHThread lThread = ((ThreadViewHolder)((View)sender).Tag).thread;

			// Logged-in users toggle the like and the control is redrawn at once. Otherwise
			// RequireLogin gets a callback that reruns this handler with the same sender.
			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn()) {
				if (lThread.IsLiked) {
					lThread.Dislike ();
				} else {
					lThread.Like ();
				}
				SetLiked ((LinearLayout)sender, lThread);
			}
			else
			{
				CydeRio_App.INSTANCE.RequireLogin (()=>{OnLiked(sender, e); });
			}
				
		}

		protected void OnEdit(object sender, EventArgs e)
		{
			CHThread lThread = ((ThreadViewHolder)((View)sender).Tag).thread;
			if (onEdit != null) {
				onEdit (lThread);
			}
		}

		protected void OnDelete(object sender, EventArgs e)
		{
			CHThread lThread = ((ThreadViewHolder)((View)sender).Tag).thread;
			if (onDelete != null) {
				onDelete (lThread);
			}
		}

		protected void OnViewAuthor(object sender, EventArgs e)
		{
			CHThread lThread = ((ThreadViewHolder)((View)sender).Tag).thread;

			// Taps on authors with id -1 or 0 are ignored, matching the disabled like control in
			// DrawCell.
			if (lThread.Author.Id != -1 && lThread.Author.Id != 0) {
				CydeRio_App.INSTANCE.ViewUser (lThread.Author, CydeRio_Defaults.NOTIFICATION_TYPE.NOTIFCATION_ID_CONTENT, lThread.Link);
			}
		}
			
		/// <summary>
		/// Group and child rows share one message layout; replies get their indentation from
		/// DrawCell's margins.
		/// </summary>
		public override int GetGroupResourceId (int aGroup)
		{
			return Resource.Layout.cell_discussionmessage;
		}

		public override int GetChildResourceId (int aGroup, int aChild)
		{
			return Resource.Layout.cell_discussionmessage;
		}


		/// <summary>
		/// Each event is raised with the tapped thread, and with no subscribers the tap does
		/// nothing.
		/// </summary>
		public event OnUserInput_SelectCHThread onReply;
		public event OnUserInput_SelectCHThread onViewReplies;
		public event OnUserInput_SelectCHThread onEdit;
		public event OnUserInput_SelectCHThread onDelete;
	}
}
