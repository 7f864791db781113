/*
 * Runs a comment editor panel that fills from an existing thread or a saved draft, lets the user
 * @-tag people through a list in a web view, and attaches a photo that is picked or taken. On
 * submit it turns the editor text into HTML, uploads any new photo first, then passes the finished
 * CHThread to its callbacks. The text listener and the tagging methods share mTagging and
 * mTaggingStart. The photo and submit paths share mBitmapData and mCommentToAdd. Show clears every
 * handler, so subscribers must attach after calling it.
 */
using Android.Text;
using Java.Lang;
using System;
using CydeRio.Core;
using Android.Views;
using Android.Text.Method;
using Android.OS;
using Android.Text.Style;
using Android.Graphics.Drawables;
using System.Web;
using Android.Webkit;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Collections.Specialized;
using Android.Graphics;
using System.Threading.Tasks;
using Square.Picasso;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android;
using Android.Content;
using Android.Database;
using Android.Provider;
using Android.App;
using Android.Content.PM;
using System.IO;
using Android.Content.Res;
using Android.Net;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using System.Text.RegularExpressions;
using Android.Widget;
using BrateLin;
using Android.Runtime;
using Android.Media;
using Android.Views.InputMethods;

namespace CydeRio.UI.CoreV5
{
	public class AddThreadPanel : BaseFragment, CydeRio.Core.IPhotoPicker
	{
		public string toolbarSubmitText = "Add Comment";
		protected CydeRio.Core.CHThread mCommentToEdit;

		/// <summary>
		/// Tag values that the constructor uses to find child views in the inflated layout, so the
		/// layout must carry matching tags.
		/// </summary>
		public const int ADDCOMMENTBUTTON = 10;
		public const int ADDCOMMENTIMAGEBUTTON = 20;
		public const int COMMENTTEXTVIEW = 30;
		public const int ADDPHOTOBUTTON = 35;
		public const int CAPTUREDPHOTOIMAGEVIEW = 36;
		public const int PHOTOOVERLAYIMAGEVIEW = 37;
		public const int PHOTOOVERLAYCLOSE = 38;
		public const int CHARACTERLIMIT = 44;

		protected bool mResponseBeganTyping = false;

		public event OnUserInput_SelectCHThread onAddCHThread;
		public event OnUserInput_Empty onCancelledAddThread;

		/// <summary>
		/// Thread being built: Show sets it when editing, OnAddCommentClicked creates it if none
		/// exists, and OnAddCommentFinished clears it.
		/// </summary>
		protected CHThread mCommentToAdd;
		/// <summary>
		/// JPEG bytes of a newly attached photo; while this is non-null, submitting uploads the
		/// photo before finishing.
		/// </summary>
		protected byte[] mBitmapData;
		protected OnUserInput_SelectCHThread mOnSubmit;

		/// <summary>
		/// Drafts are stored in the current user's AppData under "draft_" + DraftKey, so panels
		/// with the same key share one draft.
		/// </summary>
		public string DraftKey;
		protected bool mCanTag = true;
		/// <summary>
		/// mTagging is true while the user list is open, and mTaggingStart is the index of the '@'
		/// that opened it.
		/// </summary>
		protected bool mTagging = false;
		protected int mTaggingStart = 0;

		protected View mView;
		protected Activity mBasePanel;
		protected CydeRioEditText mEditTextView;
		protected WebView mWebView;
		protected Button mAddCommentButton;
		protected ImageView mAddImageButton;
		protected ImageView mLoadedImage;
		protected TextView mCharacterLimit;

		public void EnableTagging(bool aCanTag)
		{
			mCanTag = aCanTag;
		}

		/// <summary>
		/// The edit text and the add button are used without null checks, so the layout must
		/// contain them; the photo views and the counter are optional. Dismissing the keyboard runs
		/// the same path as backing out of the editor.
		/// </summary>
		public AddThreadPanel (View aInflatedView, Android.App.Activity aBasePanel)
		{
			mView = aInflatedView;
			mBasePanel = aBasePanel;

			mEditTextView = mView.CastedViewWithTag<CydeRioEditText> (COMMENTTEXTVIEW);
			mWebView = mView.CastedViewWithTag<SwipeableWebView> (999);

			mEditTextView.onKeyboardDismiss += () => {
				AndroidTextBack();
			};

			mEditTextView.AddTextChangedListener(new TaggingTextListener(this, mEditTextView));

			mAddImageButton = mView.CastedViewWithTag<ImageView> (ADDPHOTOBUTTON);
			mLoadedImage = mView.CastedViewWithTag<ImageView> (PHOTOOVERLAYIMAGEVIEW);

			mAddCommentButton = mView.CastedViewWithTag<Button> (ADDCOMMENTBUTTON);
			mAddCommentButton.Click += OnAddCommentClicked;

			if (mAddImageButton != null) mAddImageButton.Click += OnAddImageClicked;
			if (mLoadedImage != null) mLoadedImage.Click += OnEditImageClicked;

			mCharacterLimit = mView.CastedViewWithTag<TextView> (CHARACTERLIMIT);
			// With the length limit on, the counter starts at "0/limit"; with it off, the counter
			// is removed from the layout.
			if (Config.MAX_COMMENT_LENGTH_ENABLED)
			{
				if (mCharacterLimit != null)
				{
					mCharacterLimit.Text = "0/" + Config.MAX_COMMENT_LENGTH;
				}
			} else
			{
				if (mCharacterLimit != null)
				{
					mCharacterLimit.Visibility = ViewStates.Gone;
				}
			}
		}

		public virtual void SetContent(CydeRio.Core.Content aContent)
		{
		}

		#region Embedded Buttons

		/// <summary>
		/// Only messages containing "button_action" are routed to ButtonActionReceived, and the
		/// base handler runs in every case.
		/// </summary>
		protected override void EmbeddableMessageReceived (string aMessage, System.Collections.Specialized.NameValueCollection aCollection)
		{
			if (aMessage.Contains("button_action"))
			{
				string action = aCollection["action"];
				string id = aCollection["id"];

				ButtonActionReceived (action, id, aCollection);
			}

			base.EmbeddableMessageReceived(aMessage, aCollection);
		}

		/// <summary>
		/// Only "tag_user" is handled, and only when tagging is enabled in Config. A non-numeric
		/// user_id makes Convert.ToInt32 throw.
		/// </summary>
		public virtual void ButtonActionReceived(string aAction, string aId, System.Collections.Specialized.NameValueCollection aCollection)
		{
			switch (aAction)
			{

				case "tag_user":
					if (!Config.TAGGING_ENABLED) return;

					if (mEditTextView.RequestFocus())
					{
						InputMethodManager imm = (InputMethodManager)mBasePanel.GetSystemService(Android.Content.Context.InputMethodService);
						imm.ShowSoftInput(mEditTextView, ShowFlags.Implicit);
					}

					int userId = Convert.ToInt32(aCollection["user_id"]);
					string name = aCollection["user_name"];

					AddTag(userId, name);
					break;
			}
		}

		/// <summary>
		/// Non-empty text opens a confirm dialog. Yes discards the text and reports a cancel, Save
		/// for Later stores a draft, and Cancel returns focus to the editor. Empty text closes the
		/// panel at once.
		/// </summary>
		public virtual void AndroidTextBack()
		{
			if (mEditTextView.Text.Length > 0)
			{
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(MainActivity.INSTANCE);
				builder.SetTitle(Lang.DISCARD_COMMENT_HEADING);
				builder.SetMessage(Lang.DISCARD_COMMENT_DESCRIPTION);
				builder.SetPositiveButton("Yes", (zsender, args) =>
				   {
					   this.EndEditing ();if (onCancelledAddThread != null) {
						   onCancelledAddThread.Invoke ();
					   }
				   });
				builder.SetNeutralButton("Save for Later", (zsender, args) =>
				   {
					   this.SaveForLater();
				   });
				builder.SetNegativeButton("Cancel", (zsender, args) => {

					// The focus request is posted, so it runs after the dialog's click handling
					// finishes.
					if(ProjectMainActivity.PINSTANCE.CurrentFocus != mEditTextView)
					{
						mEditTextView.Post(new Action(()=>{
							mEditTextView.RequestFocus();
						}));
					}
				});
					
				Dialog dialog = builder.Create();
				dialog.Show();
			} else
			{
				this.EndEditing();

				if (onCancelledAddThread != null)
				{
					onCancelledAddThread.Invoke();
				}
			}
		}

		/// <summary>
		/// Saves the HTML form rather than plain text, so tags survive; Show restores the draft and
		/// then deletes it.
		/// </summary>
		protected virtual void SaveForLater()
		{
			string saveKey = "draft_" + DraftKey;

			CydeRio_App.INSTANCE.currentUser.AppData[saveKey] = HTMLForEntry();

			CydeRio_App.INSTANCE.SaveUser (CydeRio_App.INSTANCE.currentUser);

			this.EndEditing ();
		}

		protected virtual void EndEditing()
		{
			Hide ();
		}

		#endregion Button Methods

		#region Tagging

		protected virtual void AddTag(int aId, string name)
		{
			int end = mEditTextView.Text.Length;
			SpannableStringBuilder s = new SpannableStringBuilder(mEditTextView.TextFormatted);
			s.Replace(mTaggingStart, end,  "@" + name + " ");
			s.SetSpan(new ForegroundColorSpan(new Android.Graphics.Color(118, 195, 212)), mTaggingStart, mTaggingStart + 1 + name.Length, SpanTypes.Priority);
            s.SetSpan(new MyClickableSpan(aId), mTaggingStart, mTaggingStart + 1 + name.Length, SpanTypes.Priority);

			mEditTextView.TextFormatted = s;

			SpannableString spanString = new SpannableString(mEditTextView.TextFormatted);

			// Writes every tag span to the console; this does not change the text.
			Java.Lang.Object [] spans = spanString.GetSpans (0, mEditTextView.Text.Length, Java.Lang.Class.FromType (typeof(MyClickableSpan)));
			foreach (MyClickableSpan span in spans)
			{
				int spanStart = spanString.GetSpanStart (span);
				int spanEnd = spanString.GetSpanEnd (span);
				int spanedUserId = span.UserId;
				System.Console.WriteLine ("tagged " + spanedUserId + " from " + spanStart + " to " + spanEnd);
			}

			HideUserTagList ();
			mEditTextView.SetSelection (mTaggingStart + 2 +  name.Length);
		}

		/// <summary>
		/// Does nothing without a web view, so with no web view mTagging never turns on and no list
		/// is shown.
		/// </summary>
		protected virtual void ShowUserTagList (int aStart)
		{
			if (mWebView != null)
            {
				mWebView.Visibility = Android.Views.ViewStates.Visible;
				mTaggingStart = aStart;
				mTagging = true;
				CydeRio.Core.CydeRio_Tools.EvaluateJavascript("window.startList();", mWebView);
			}
		}

		/// <summary>
		/// If the edit lands at or before the tag start, the '@' is looked for again in the
		/// inserted text, and the list closes if none is found. The search text runs from just
		/// after '@' to the end of the text.
		/// </summary>
		protected virtual void UpdateUserTagList(TextView textView, int aStart, string change)
		{
			if (aStart <= mTaggingStart)
			{
				int indexOfAtSign = change.LastIndexOf("@");
				if (indexOfAtSign < 0)
				{
					HideUserTagList ();
					return;
				}

				mTaggingStart = aStart + indexOfAtSign;
			}

			string searchText = "";
			if (mTaggingStart + 1 < textView.Text.Length)
			{
				searchText = textView.Text.Substring (mTaggingStart + 1);
			}

			// A double space ends tagging, for example "@Ann  " after two spaces.
			if (searchText.IndexOf ("  ") > -1)
			{
				HideUserTagList ();
				return;
			}

			string searching = searchText;
			searching.Trim ();

            // More than three words ends tagging: "Ann Lee" is 2 words and keeps the list, while
            // "a b c d" is 4 words and hides it.
            if(searching.Split (new string[]{ " " },  StringSplitOptions.RemoveEmptyEntries).Length > 3)
            {
                HideUserTagList();
                return;
            }

			// Backslashes are escaped before quotes so the added escapes are not doubled: O'Neil
			// becomes O\'Neil inside the JavaScript literal.
			string escaped = searchText.Replace ("\\", "\\\\").Replace ("'", "\\'");

			CydeRio.Core.CydeRio_Tools.EvaluateJavascript 		("window.updateList('" + escaped + "');", mWebView);
		}

		public virtual void HideUserTagList()
		{
			if (mWebView != null) mWebView.Visibility = Android.Views.ViewStates.Invisible;
			mTagging = false;
			CydeRio.Core.CydeRio_Tools.EvaluateJavascript("window.endList();", mWebView);
		}

		/// <summary>
		/// Marks a tagged name with the user id; clicking it does nothing. HTMLForEntry and AddTag
		/// find tags by this span type.
		/// </summary>
		private class MyClickableSpan : ClickableSpan
		{
			private int mUserId;
			public int UserId { get { return mUserId; } }

			public MyClickableSpan(int aUserId)
			{
				mUserId = aUserId;
			}

			public override void OnClick (View widget)
			{
				
			}
		}

		public class TaggingTextListener : Java.Lang.Object, Android.Text.ITextWatcher
		{
			public TaggingTextListener(AddThreadPanel panel, TextView textView)
			{
				mPanel = panel;
				mTextView = textView;
			}

			protected AddThreadPanel mPanel;
			protected TextView mTextView;

			public void AfterTextChanged (IEditable s)
			{
			}

			public void BeforeTextChanged (Java.Lang.ICharSequence s, int start, int count, int after)
			{
			}

			/// <summary>
			/// Updates the counter before the tagging checks, so the counter updates even when
			/// tagging is disabled. A count of 0 means a deletion, and the list closes once the
			/// character at mTaggingStart is no longer '@'.
			/// </summary>
			public void OnTextChanged (Java.Lang.ICharSequence s, int start, int before, int count)
			{
				mPanel.onTextChanged ();

				if (!Config.TAGGING_ENABLED) return;

				if (count == 0)
				{
					if (mTextView.Text.Length <= mPanel.mTaggingStart || mTextView.Text.Substring (mPanel.mTaggingStart, 1) != "@")
					{
						mPanel.HideUserTagList ();
						return;
					}
				}

				string added = s.ToString().Substring(start, count);

				// Input replaced at the tag start that does not begin with '@' means the '@' was
				// overwritten.
				if (mPanel.mTagging && start == mPanel.mTaggingStart && !added.StartsWith ("@"))
				{
					mPanel.HideUserTagList ();
				}

				// Only a single typed "@" opens the list at that index; any other input while
				// tagging refreshes the search.
				if (added == "@")
				{
					mPanel.ShowUserTagList (start);
				} else if(mPanel.mTagging)
				{
					mPanel.UpdateUserTagList (mTextView, start, added);
				}
			}
		}

		#endregion Tagging

		/// <summary>
		/// The content source is chosen in order: the thread's description, then the saved draft,
		/// then empty. With no thread and no draft, whatever text is already in the editor is kept.
		/// </summary>
		public virtual void Show(CHThread aThread, string aReason, OnUserInput_SelectCHThread aOnSubmit)
		{
			onAddCHThread = null;
			onCancelledAddThread = null;
			mOnSubmit = null;

			string saveKey = "draft_" + DraftKey;

			SpannableStringBuilder ssb = null;

			if (aThread != null && aThread.Description != null)
			{
				ssb = this.SpannableStringForEntry(aThread.Description);
			}
			else if(CydeRio_App.INSTANCE.currentUser.AppData[saveKey] != null)
			{
				string draft = (string)CydeRio_App.INSTANCE.currentUser.AppData[saveKey];

				ssb = this.SpannableStringForEntry (draft);

				// The draft is deleted as soon as it is loaded, so it is restored only once.
				CydeRio_App.INSTANCE.currentUser.AppData.Remove(saveKey);
				CydeRio_App.INSTANCE.SaveUser(CydeRio_App.INSTANCE.currentUser);
			} else
			{
				ssb = new SpannableStringBuilder ("");
			}

			if (aReason != null)
			{
				// aReason, when given, becomes the submit button label; otherwise the label is
				// "Add".
				mAddCommentButton.Text = aReason;
			}
			else
			{
				mAddCommentButton.Text = "Add";
			}

			if (aThread != null)
			{
				mCommentToAdd = aThread;

				// An existing image is shown from its stored location; mBitmapData stays null, so
				// submitting keeps the current Image value.
				if(aThread.Image != null && aThread.Image != "")
				{
					LoadCommentImage (aThread.Image);
				}

				mEditTextView.TextFormatted = ssb;
			}
			else if(ssb.ToString().Length > 0)
			{
				mEditTextView.TextFormatted = ssb;
			}

			if (Config.MAX_COMMENT_LENGTH_ENABLED)
			{
				// The length filter caps typing and pasting at the configured maximum.
				mEditTextView.SetFilters(new IInputFilter[] {new InputFilterLengthFilter(Convert.ToInt32(Config.MAX_COMMENT_LENGTH))});
			}

			mOnSubmit = aOnSubmit;

			mView.Visibility = Android.Views.ViewStates.Visible;

			mEditTextView.RequestFocus();

			InputMethodManager imm = (InputMethodManager)mBasePanel.GetSystemService(Android.Content.Context.InputMethodService);
			imm.ShowSoftInput(mEditTextView, ShowFlags.Implicit);
		}

		/// <summary>
		/// Shows the counter as "current length/limit", but only when the limit is enabled and a
		/// counter view exists.
		/// </summary>
		protected void onTextChanged()
		{
			if(Config.MAX_COMMENT_LENGTH_ENABLED && mCharacterLimit != null)
			{
				mCharacterLimit.Text = mEditTextView.Text.Length + "/" + Config.MAX_COMMENT_LENGTH;
			}
		}

		#region IPhotoPicker

		/// <summary>
		/// Choice 0 chooses a photo, choice 1 takes a new one, and any other choice closes the
		/// dialog. The panel itself is handed over as the picker.
		/// </summary>
		protected virtual void OnAddImageClicked(object sender, EventArgs e)
		{
			string[] actions = new string[] { "Choose Photo", "Take New Photo", "Cancel" };

			AlertDialog.Builder builder = new AlertDialog.Builder (mBasePanel);

			builder.SetTitle ("Attach Photo");
			builder.SetItems(actions, (innersender, innerargs) =>{
				switch(innerargs.Which)
				{
					case 0:
						MainActivity.INSTANCE.TryChoosePhoto(this);
						break;
					case 1:
						MainActivity.INSTANCE.TryTakePhoto(this);
						break;

					default:
						//do nothing

						break;

				}
			});

			Dialog dialog = builder.Create ();
			dialog.Show();
		}

		/// <summary>
		/// Shows the reason for needing permissions; the system request for them goes out only when
		/// the user taps Ok.
		/// </summary>
		public void ShowExplanation(string title, string message, string[] permissions, int permissionRequestCode)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder (this.mBasePanel);
			builder.SetTitle (title).SetMessage (message).SetPositiveButton ("Ok", (a,b)=>{
				ActivityCompat.RequestPermissions (MainActivity.INSTANCE, permissions, permissionRequestCode);

			});
			Dialog dialog = builder.Create ();
			dialog.Show();
		}

		/// <summary>
		/// The photo is saved to the album under directory "CH". A null result, such as from a
		/// cancelled capture, leaves the panel unchanged.
		/// </summary>
		public async  void PerformTakePhoto ()
		{
			var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync (new Plugin.Media.Abstractions.StoreCameraMediaOptions {
				Directory = "CH",
				Name = "PictureCapture.jpg",
				SaveToAlbum = true
			});

			if (photo != null) {
				SetCapturedImage (photo.Path);
			}
		}

		public async Task PerformChoosePhoto ()
		{
			var photo = await Plugin.Media.CrossMedia.Current.PickPhotoAsync();

			if (photo != null) {
				SetCapturedImage (photo.Path);
			}
		}

		/// <summary>
		/// Loads the file, resizes it with bounds 800 and 800, and compresses it as JPEG at quality
		/// 60. The bytes go to mBitmapData for upload, and the resized bitmap is shown. If loading
		/// fails, nothing changes.
		/// </summary>
		public virtual async void SetCapturedImage(string aPath)
		{
			Bitmap bitmap = await AndroidTools.LoadLargeImage (aPath);

			if (bitmap != null)
			{
				Bitmap scaled = bitmap.GetResizedBitmap (800, 800);

				MemoryStream stream = new MemoryStream();

				scaled.Compress (Bitmap.CompressFormat.Jpeg, 60, stream);
				mBitmapData = stream.ToArray();

				SetCommentImage (scaled);
			}
		}

		/// <summary>
		/// Runs on the UI thread because it is reached after an await that may resume elsewhere.
		/// </summary>
		protected virtual void SetCommentImage(Bitmap aBitmap)
		{
			CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>{
				mLoadedImage.SetImageBitmap (aBitmap);
				mLoadedImage.Visibility = ViewStates.Visible;
				mAddImageButton.Visibility = ViewStates.Gone;
			});
		}

		/// <summary>
		/// Loads the image with Picasso, scaled to fit inside the view, and swaps the add button
		/// for the preview.
		/// </summary>
		protected virtual void LoadCommentImage(string aImageLocation)
		{
			CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>{
				// Use Picasso to load the image
				Picasso.With(MainActivity.INSTANCE.BaseContext)
					.Load(ProjectMainActivity.GetImageUrl(aImageLocation)).Fit().CenterInside() 
					.Into(mLoadedImage);

				mLoadedImage.Visibility = ViewStates.Visible;
				mAddImageButton.Visibility = ViewStates.Gone;
			});
		}

		/// <summary>
		/// Clears the pending bytes at once and switches the views on the UI thread; both views are
		/// null-checked because the layout may lack them.
		/// </summary>
		protected virtual void RemoveCommentImage()
		{
			mBitmapData = null;

			CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>{
				
				if (mLoadedImage != null)
					mLoadedImage.Visibility = ViewStates.Gone;

				if (mAddImageButton != null)
					mAddImageButton.Visibility = ViewStates.Visible;
			});
		}
		#endregion IPhotoPicker

		#region Photo

		/// <summary>
		/// Remove also clears the thread's Image so submitting drops it. Edit only clears the local
		/// preview and reopens the picker, so the thread's Image stays until a new upload replaces
		/// it.
		/// </summary>
		protected virtual void OnEditImageClicked(object sender, EventArgs e)
		{
			string[] actions = new string[] { "Remove", "Edit", "Cancel" };

			AlertDialog.Builder builder = new AlertDialog.Builder (mBasePanel);

			builder.SetTitle ("Remove or Edit Photo?");
			builder.SetItems(actions, (innersender, innerargs) =>{
				switch(innerargs.Which)
				{
					case 0:
						if (mCommentToAdd != null) mCommentToAdd.Image = "";
						RemoveCommentImage();
						break;

					case 1:
						RemoveCommentImage();
						OnAddImageClicked(null, null);
						break;

					default:
						//do nothing

						break;

				}
			});

			Dialog dialog = builder.Create ();
			dialog.Show();
		}
		#endregion Photo

		/// <summary>
		/// Uses the window token of the view that held focus to close the keyboard, posted so it
		/// runs after focus is cleared. A cancel subscriber, if any, is called, and then both
		/// submit handlers are dropped.
		/// </summary>
		public virtual void Hide()
		{
			View v = ProjectMainActivity.PINSTANCE.CurrentFocus;

			if (v != null) v.ClearFocus();

			if(v != null)
			{
				mEditTextView.Post(new Action(()=>
					{
						((InputMethodManager)ProjectMainActivity.PINSTANCE.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(v.WindowToken, 0);
					}));
			}

			mView.Visibility = Android.Views.ViewStates.Gone;

			if (this.onCancelledAddThread != null)
			{
				onCancelledAddThread();
				mOnSubmit = null;
				onAddCHThread = null;
			}
		}

		/// <summary>
		/// Acts only when the focused view is a CydeRioEditText: it flags that view as destroying
		/// and closes the keyboard. Otherwise the panel stays visible.
		/// </summary>
		public void Destroy()
		{
			View v = ProjectMainActivity.PINSTANCE.CurrentFocus;
			if (v is CydeRioEditText)
			{
				if (v != null)
				{
					((CydeRioEditText)v).IsDestroying = true;
					((InputMethodManager)ProjectMainActivity.PINSTANCE.GetSystemService(Android.Content.Context.InputMethodService)).HideSoftInputFromWindow(v.WindowToken, 0);
				}
				
				if(mView != null) mView.Visibility = Android.Views.ViewStates.Gone;
			}
		}

		protected virtual string HTMLForEntry()
		{
                SpannableStringBuilder s = new SpannableStringBuilder(mEditTextView.TextFormatted);

				Java.Lang.Object[] spans = s.GetSpans (0, mEditTextView.Text.Length, Java.Lang.Class.FromType (typeof(MyClickableSpan)));

			System.Array.Sort (spans, (a, b) => s.GetSpanStart (a).CompareTo (s.GetSpanStart (b)));

			string text = s.ToString();
			System.Text.StringBuilder html = new System.Text.StringBuilder ();
			int position = 0;

			for (int i = 0; i < spans.Length; i++)
			{
				MyClickableSpan span = (MyClickableSpan)spans [i];

				int spanStart = s.GetSpanStart (span);
				int spanEnd = s.GetSpanEnd (span);
				int spanedUserId = span.UserId;

				if (spanStart < position || spanEnd < spanStart || spanEnd > text.Length) continue;

				html.Append (HttpUtility.HtmlEncode (text.Substring (position, spanStart - position)));
				html.Append ("<span class='tag' data-user='" + spanedUserId + "'>" + HttpUtility.HtmlEncode (text.Substring (spanStart, spanEnd - spanStart)) + "</span>");

				position = spanEnd;
			}

			html.Append (HttpUtility.HtmlEncode (text.Substring (position)));

				return html.ToString();
	}

        /// <summary>
        /// Reverses HTMLForEntry: it decodes entities, then replaces each tag element with its
        /// inner text and puts the color and id spans back.
        /// </summary>
        protected virtual SpannableStringBuilder SpannableStringForEntry(string aEntry)
        {
            string raw_blob = HttpUtility.HtmlDecode(aEntry);

            SpannableStringBuilder ssb = new SpannableStringBuilder(raw_blob);

            int any_offset = 0;

            // Group 1 is the numeric user id and group 2 is the inner text, which may span lines.
            // The quote positions accept either quote style, and also '|' and '/'.
            MatchCollection tags = Regex.Matches(raw_blob, "<span class=['|\\/\"]tag['|\\/\"] data-user=['|\\/\"]([0-9]+)['|\\/\"]>((?s).*?)<\\/span>");
            for (int i = 0; i < tags.Count; i++)
            {
                Match match = tags[i];
				ssb.Replace (match.Index + any_offset,
					match.Index + any_offset + match.Length, match.Groups [2].Value);

				ssb.SetSpan (new ForegroundColorSpan (new Android.Graphics.Color (118, 195, 212)), match.Index + any_offset,
					match.Index + any_offset + match.Groups [2].Value.Length, SpanTypes.Priority);
				ssb.SetSpan (new MyClickableSpan (Convert.ToInt32(match.Groups [1].Value)), match.Index + any_offset,
					match.Index + any_offset + match.Groups [2].Value.Length, SpanTypes.Priority);
			
				// Match indexes refer to the unedited string, so each shortening is added to the
				// offset. A 43-character element holding "@Ann" moves later matches back by 39.
				any_offset += match.Groups[2].Value.Length - match.Length;
            }

			return ssb;
        }

		/// <summary>
		/// Empty HTML shows a prompt that hides after 2500 and stops the submit. Otherwise it
		/// uploads first when new photo bytes exist, or finishes directly.
		/// </summary>
		protected virtual void OnAddCommentClicked(object sender, EventArgs e)
		{
			if (mCommentToAdd == null)
			{ 
				mCommentToAdd = new CHThread ();
			}

			mCommentToAdd.Description = HTMLForEntry();

			if (mCommentToAdd.Description == "")
			{
				CydeRio_App.INSTANCE.ShowLoadingPanel ("Please Enter Comment");
				CydeRio_App.INSTANCE.HideLoadingPanel(2500);
				return;
			}

			if (mBitmapData != null)
			{
				UploadPhotoAndAddThread ();
			}else
			{
				if (mCommentToAdd != null)
				{
					mCommentToAdd.Image = mCommentToAdd.Image;
				}

				OnAddCommentFinished ();
			}
		}

		protected virtual void UploadPhotoAndAddThread()
		{
			CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>{
				CydeRio_App.INSTANCE.ShowLoadingPanel ("Uploading Image");
			});

			// The upload response goes to AddThread_OnUploadComplete on success and to OnError on
			// failure.
			CydeRio_Services.INSTANCE.UploadPhoto(mBitmapData, 500, 1500, AddThread_OnUploadComplete, OnError);
		}

		/// <summary>
		/// Replaces the loading text with the error message and hides the panel after 1000.
		/// </summary>
		protected virtual void OnError(string aOnError)
		{
			CydeRio.Core.CydeRio_App.INSTANCE.ChangeAndHideLoadingPanel(aOnError, 1000);
		}

		protected virtual void AddThread_OnUploadComplete(JToken aOnComplete)
		{
			CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>{
				CydeRio_App.INSTANCE.ChangeLoadingPanel("Posting Photo");
			});

			if (mCommentToAdd != null)
			{
				// The uploaded image's "large_image" value becomes the thread's Image before the
				// callbacks run.
				mCommentToAdd.Image = (string)aOnComplete["large_image"];
			}

			CydeRio.Core.CydeRio_Tools.RunOnUIThread(() =>{
				OnAddCommentFinished ();
			});

			this.EndEditing();
		}

		/// <summary>
		/// Raises the event and then the Show callback with the same thread. It then clears the
		/// photo, the thread, the edit target and the callback, so the next Show starts fresh. The
		/// editor text is not cleared here.
		/// </summary>
		protected virtual void OnAddCommentFinished()
		{
			if (onAddCHThread != null)
			{
				onAddCHThread (mCommentToAdd);
			}

			if (mOnSubmit != null)
			{
				mOnSubmit (mCommentToAdd);
			}

			if (mCommentToAdd != null)
			{
				mCommentToAdd.Image = "";
			}

			RemoveCommentImage ();
			mBitmapData = null;

			mCommentToAdd = null;
			mCommentToEdit = null;
			mOnSubmit = null;

			if(mEditTextView != null)
			{
				mEditTextView.Post(new Action(()=>
					{
						InputMethodManager imm = (InputMethodManager)ProjectMainActivity.PINSTANCE.GetSystemService(Android.Content.Context.InputMethodService);
						imm.HideSoftInputFromWindow(mEditTextView.WindowToken, 0);
					}));
			}
		}
	}
}
