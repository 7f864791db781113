/*
 * Shows one badge in a popup panel, with its image, a progress bar, an HTML description in a
 * WebView and close and earn buttons. SetBadgeId stores the id and calls LoadBadge, which shows a
 * loading panel and asks CydeRio_Services for the badge. On success OnBadgeLoaded stores mBadge
 * and, on the UI thread, builds the completed or uncompleted layout from it. SetupUI must run
 * first, since every later step uses the views it looks up by integer tag. The close button, back
 * press and earn button all close through OnCancelClicked or the same onClose and HidePanel calls.
 */
using Android.App;
using Android.Content;
using System;
using System.Linq;
using Android.Webkit;
using Android.Graphics;
using CydeRio.Core;
using BrateLin;
using Android.Widget;
using Android.Views;
using Android.Content.PM;
using Square.Picasso;
using BrateLin.Activities;
using Android.Animation;
using Android.Views.Animations;
using System.ComponentModel;
using Android.Support.V4.Widget;
namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "", HardwareAccelerated=true)]
	public class BadgePanel : BaseActivity, IBackablePopup
	{
		protected WebView mWebView;
		public OnUserInput_Empty onClose;

		/// <summary>
		/// Integer view tags that SetupUI passes to Utils.CastedViewWithTag, so the inflated layout
		/// must carry matching tags.
		/// </summary>
		public const int CLOSEBUTTON = 10;
		public const int CLOSEBUTTONCONTAINER = 20;

		public const int EARNBUTTON = 30;
		public const int EARNTEXTVIEW = 31;

		public const int EARNBUTTONCONTAINER = 40;

		public const int LOADEDIMAGEVIEW = 50;

		public const int PROGRESSCONTAINER = 60;
		public const int PROGRESSBAR = 70;

		public const int WEBVIEW = 80;

		public const int LOCKEDIMAGE = 90;


		public const int ROOTVIEW = 198;

		public const int BADGEVIEW = 2416;

		protected Badge mBadge;

		protected int mBadgeId;

		protected ImageView mImageView;

		protected LinearLayout mCloseButton;

		protected LinearLayout mEarnButton;
		protected TextView mEarnTextView;

		protected LinearLayout mProgressBar;

		protected LinearLayout mProgressContainer;

		protected LinearLayout mRootContainer;

		protected Color mContainerColor;

		protected Color mProgressColor;

		protected ImageView mLockedImage;

		public void SetBadgeId(int aInt)
		{
			mBadgeId = aInt;
			LoadBadge();
		}

		public override void SetContentView(int layoutResID)
		{
			// Inflation and the tag lookups in SetupUI both run on the UI thread, and SetupUI runs
			// only after the layout exists.
			CydeRio_Tools.RunOnUIThread(() =>
			{
				base.SetContentView(layoutResID);
				SetupUI();
			});
		}

		public void SetupUI()
		{
			mImageView = Utils.CastedViewWithTag<ImageView>(this, LOADEDIMAGEVIEW);
			mLockedImage = Utils.CastedViewWithTag<ImageView>(this, LOCKEDIMAGE);

			mCloseButton = Utils.CastedViewWithTag<LinearLayout>(this, CLOSEBUTTON);
			mEarnButton = Utils.CastedViewWithTag<LinearLayout>(this, EARNBUTTON);
			mEarnTextView = Utils.CastedViewWithTag<TextView>(this, EARNTEXTVIEW);
			mProgressBar = Utils.CastedViewWithTag<LinearLayout>(this, PROGRESSBAR);
			mProgressContainer = Utils.CastedViewWithTag<LinearLayout>(this, PROGRESSCONTAINER);
			mRootContainer = Utils.CastedViewWithTag<LinearLayout>(this, ROOTVIEW);
			mWebView = Utils.CastedViewWithTag<WebView>(this, WEBVIEW);

			// Every view used here except mLockedImage must exist in the layout; only the lock
			// image is null-checked.
			mCloseButton.Click += OnCancelClicked;
			mEarnButton.Click += OnEarnClicked;

			// Both buttons stay hidden until OnBadgeLoaded chooses a layout and makes them
			// visible.
			mCloseButton.Visibility = ViewStates.Invisible;
			mEarnButton.Visibility = ViewStates.Invisible;

			mFadeInWebviews = false;

			if (mLockedImage != null)
			{
				mLockedImage.Visibility = ViewStates.Gone;
			}

		}

		/// <summary>
		/// Only valid after SetupUI, because it writes into the backgrounds of the container and
		/// bar views found there.
		/// </summary>
		public void SetOptions(Color aContainerColor, Color aBarColor)
		{
			mProgressColor = aBarColor;
			mContainerColor = aContainerColor;

			AndroidTools.SetDrawableBackgroundColor(mProgressContainer.Background, mContainerColor);
			AndroidTools.SetDrawableBackgroundColor(mProgressBar.Background, mProgressColor);
		}

		protected virtual void AnimateBar(float aAmount)
		{
			// Scaling from pivot 0 makes the bar grow from its left edge. aAmount is a fraction of
			// full width, since the completed case passes 1: 0.4 animates to 40% over 500 ms.
			mProgressBar.PivotX = 0.0f;
			mProgressBar.ScaleX = 0.0f;

			ObjectAnimator anim = ObjectAnimator.OfFloat(mProgressBar, "scaleX", 0.0f, aAmount);
			anim.SetDuration(500);
			anim.Start();
		}

		protected virtual void SetupUncompletedUI()
		{

			AnimateBar(mBadge.PercentCompleted);

			mCloseButton.Visibility = ViewStates.Visible;
			mEarnButton.Visibility = ViewStates.Visible;

			var picasso = Picasso.With(MainActivity.INSTANCE.BaseContext);
			picasso.Load(ProjectMainActivity.GetImageUrl(mBadge.Image)).Fit().CenterInside().Into(mImageView);

			SetUpWebview(mWebView, GetUnCompletedHtml(), "dathyphy", true);
			mWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);

			// The lock state is applied only when the layout has a lock image. If parent
			// EarnedParent is false, the earn button is disabled and labelled Locked. Otherwise it
			// is enabled and labelled Earn.
			if (mLockedImage != null)
			{
				if (!mBadge.EarnedParent)
				{
					mLockedImage.Visibility = ViewStates.Visible;
					mEarnButton.Enabled = false;
					mEarnTextView.SetText("Locked", TextView.BufferType.Normal);
				}
				else
				{
					mLockedImage.Visibility = ViewStates.Gone;
					mEarnButton.Enabled = true;
					mEarnTextView.SetText("Earn", TextView.BufferType.Normal);
				}
			}
		}

		protected virtual void SetupCompletedUI()
		{
			AnimateBar(1);
			mCloseButton.Visibility = ViewStates.Visible;
			// A completed badge has nothing left to earn, so the earn button is removed from
			// layout rather than hidden.
			mEarnButton.Visibility = ViewStates.Gone;

			var picasso = Picasso.With(MainActivity.INSTANCE.BaseContext);
			picasso.Load(ProjectMainActivity.GetImageUrl(mBadge.ImageCompleted)).Fit().CenterInside().Into(mImageView);

			SetUpWebview(mWebView, GetCompletedHtml(), "dathyphy", true);
			mWebView.SetBackgroundColor(Android.Graphics.Color.Transparent);

			if (mLockedImage != null)
			{
				// The same lock view now shows the Unlocked drawable.
				mLockedImage.SetImageResource(Resource.Drawable.Unlocked);
				mLockedImage.Visibility = ViewStates.Visible;
			}
		}

		protected virtual void OnEarnClicked(object sender, EventArgs e)
		{
			// Nothing happens when the badge has no Url.
			if (mBadge.Url != "" && mBadge.Url != null)
			{
				// For a Url containing Login, the panel closes first. A logged-out user must log
				// in. The exact Url /12/Login asks only for login. Any other Login Url navigates
				// there once login finishes. A logged-in user is sent to the Url directly.
				if (mBadge.Url.Contains("Login"))
				{
					OnCancelClicked(null, null);
					if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn() == false)
					{
						if (mBadge.Url.Equals("/12/Login"))
						{
							CydeRio_App.INSTANCE.RequireLogin();
						}
						else
						{
							CydeRio_App.INSTANCE.RequireLogin(() =>
							{
								CydeRio_App.INSTANCE.NavigateToUrl(mBadge.Url);
							});
						}

					}
					else
					{
						CydeRio_App.INSTANCE.NavigateToUrl(mBadge.Url);
					}
				}
				else
				{
					OnCancelClicked(null, null);
					CydeRio_App.INSTANCE.NavigateToUrl(mBadge.Url);
				}

			}
		}

		protected virtual void OnCancelClicked(object sender, EventArgs e)
		{
			if (onClose != null)
				onClose();

			MainActivity.INSTANCE.HidePanel(mRootContainer);
		}

		/// <summary>
		/// Returns true only when onClose is set, after calling it and hiding the panel. Otherwise
		/// it returns false and the caller handles the back press.
		/// </summary>
		public bool OnBackPressedInPopup()
		{
			if (onClose != null)
			{
				onClose();
				MainActivity.INSTANCE.HidePanel(mRootContainer);
				return true;
			}
			else
				return false;
		}


		public virtual void LoadBadge()
		{
			CydeRio_App.INSTANCE.ShowLoadingPanel("Loading");
			CydeRio_Services.INSTANCE.GetBadge(mBadgeId, OnBadgeLoaded, OnBadgeError);
		}

		/// <summary>
		/// The loading panel is hidden before the badge is stored. Building the UI is marshalled to
		/// the UI thread because this callback may arrive elsewhere.
		/// </summary>
		protected virtual void OnBadgeLoaded(Badge aBadge)
		{
			CydeRio_App.INSTANCE.HideLoadingPanel();
			mBadge = aBadge;
			CydeRio_Tools.RunOnUIThread(() =>
			{
				if (mBadge.UserCompleted)
				{
					SetupCompletedUI();
				}
				else
				{
					SetupUncompletedUI();
				}
			});
		}

		/// <summary>
		/// Shows the error text in the loading panel and passes 1000 to HideLoadingPanel, unlike
		/// the success path, which hides it with no argument.
		/// </summary>
		protected virtual void OnBadgeError(string aError)
		{
			CydeRio_App.INSTANCE.ChangeLoadingPanel(aError);
			CydeRio_App.INSTANCE.HideLoadingPanel(1000);
			return;
		}

		protected virtual string GetUnCompletedHtml()
		{
			// The uncompleted view shows the name, the Social line and Description.
			// GetCompletedHtml drops the Social line and uses DescriptionCompleted.
			string header = "<div class='badge_header'><span>" + mBadge.Name + "</span></div>";

			header += "<div class='badge_sub_header'><span>" + mBadge.Social + "</span></div>";

			string footer = "<div class='badge_body'>";

			footer += mBadge.Description;

			footer += "</div>";

			// A jQuery script that swaps the page's viewport meta for a fixed 300-wide,
			// non-scalable one. It goes to CydeRio_WebHelper with Project.css and the markup.
			string context = "$('meta[name=viewport]').remove();\n" +
							 "$('head').append(\"<meta name='viewport' content='width=300, user-scalable=no, shrink-to-fit=yes'/>\");";

			CydeRio_WebHelper contentUtils = new CydeRio_WebHelper(null, new string[] { "Project.css" }, context, "", header + footer);
			return contentUtils.GetHTML();
		}

		protected virtual string GetCompletedHtml()
		{
			string header = "<div class='badge_header'><span>" + mBadge.Name + "</span></div>";

			string footer = "<div class='badge_body'>";

			footer += mBadge.DescriptionCompleted;

			footer += "</div>";

			string context = "$('meta[name=viewport]').remove();\n" +
							 "$('head').append(\"<meta name='viewport' content='width=300, user-scalable=no, shrink-to-fit=yes'/>\");";

			CydeRio_WebHelper contentUtils = new CydeRio_WebHelper(null, new string[] { "Project.css" }, context, "", header + footer);
			return contentUtils.GetHTML();
		}
	}
}
