/*
 * Base Android activity for screens built around an embedded web view. SetContentView finds that
 * view by tag 999 and clears its background, and a progress bar tagged 888 is hidden once the page
 * loads. Page messages containing button_action go to ButtonActionReceived, which opens a URL,
 * starts a system share, or does nothing. Subclasses fill in the empty hooks, and OnCustomLoaded
 * passes a successful response to BuildPage on the UI thread.
 */
using System;
using System.Collections.Specialized;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using BrateLin;
using BrateLin.Activities;
using CydeRio.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Vibrate;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Java.Lang;
using Enum = System.Enum;

namespace CydeRio.UI.CoreV5
{
	[Activity(Label = "")]
	public class CustomWebviewPanel : BaseActivity, ICustomPanel, IFeaturedPanel, IViewUserPanel
	{
		protected Ad mAd;
		protected int mSharingContentId;
		protected SwipeableWebView mFeaturedWebView;
		public static bool REFRESH_ON_ROTATE = true;

		/// ///////////////////
		/// ANDROID METHODS ///
		/// ///////////////////
		public override void SetContentView(int layoutResID)
		{
			// The base call inflates the layout first, so the tag lookup below can find the web
			// view. That lookup is not null-checked, so any layout used here needs a view tagged
			// 999.
			base.SetContentView(layoutResID);			
						
			this.mFeaturedWebView = this.CastedViewWithTag<SwipeableWebView>(999);
			this.mFeaturedWebView.SetBackgroundColor(Color.Transparent);			
		}
		
		//webview's loading has completed, now turn off progress bar
		protected override void OnWebviewLoadCompleted()
		{
			base.OnWebviewLoadCompleted();
			
			var lProgressbar = this.CastedViewWithTag<ProgressBar>(888);
			if (lProgressbar != null)
				lProgressbar.Visibility = ViewStates.Invisible;
		}

		//////////////////////////
		/// IFEATURED METHODS ///
		//////////////////////////

		public virtual void LoadFeatured()
		{

		}

		/////////////////////////
		/// ICUSTOMS METHODS  ///
		/////////////////////////

		public virtual void LoadCustom( string aOpt1, string aOpt2, NameValueCollection aParams )
		{

		}

		protected virtual void OnCustomLoaded( JToken response )
		{
			// A missing success key reads as null and, like any text other than exactly true,
			// takes the failure branch.
			if ( (string)response[ "success" ] == "true" )
			{
				CydeRio_App.INSTANCE.HideLoadingPanel();

				CydeRio_Tools.RunOnUIThread( delegate()
				{
					BuildPage( response );
				} );
			}
			else
			{
				CydeRio_App.INSTANCE.ChangeLoadingPanel( "No Network Connection" );
				CydeRio_App.INSTANCE.HideLoadingPanel( 1000 );
			}
		}

		protected virtual void BuildPage( JToken response )
		{
			
		}

		//used for post message
		protected override void EmbeddableMessageReceived( string aMessage, NameValueCollection aParams )
		{
			base.EmbeddableMessageReceived( aMessage, aParams );

			//if its a button action, do that
			if ( aMessage.Contains( "button_action" ) )
			{
				var lAction = aParams[ "action" ];
				var lId = aParams[ "id" ];

				ButtonActionReceived( lAction, lId, aParams );
			}
		}

		public virtual void ButtonActionReceived( string aAction, string aId, NameValueCollection aParams )
		{
			switch(aAction)
			{
			case "close_messagepanel":
				break;
			case "navigate_to_url":
				ViewStringUrl( aParams[ "url" ], aParams );
				break;
			case "content_share":			
				ShareContent( aParams[ "url" ], aParams[ "id" ], aParams[ "title" ], aParams[ "desc" ] );
				break;
			default:
				break;
			}
		}

		protected virtual void ShareContent( string aUrl, string aId, string aTitle, string aDesc )
		{
			// Convert.ToInt32 turns a null id into 0 and throws on non-numeric text: "42" gives
			// 42, while "abc" throws before the share sheet opens.
			mSharingContentId = Convert.ToInt32(aId);

			// The action is recorded only for logged-in users, and its callbacks are empty. The
			// share sheet below opens either way.
			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
				CydeRio_Services.INSTANCE.CompleteAction(Custom_App.ACTION_SHARE, mSharingContentId, delegate(string aStatus)
				{
				}, delegate(string aError)
				{
				});

			var sendIntent = new Intent(Intent.ActionSend);

			sendIntent.SetType ("text/plain");

			sendIntent.PutExtra(Intent.ExtraSubject,
				aTitle);
			sendIntent.PutExtra(Intent.ExtraText,
				aDesc + " " + aUrl);

			sendIntent.AddFlags(ActivityFlags.NewDocument);

			this.StartActivityForResult( sendIntent, 0 );
		}

		public virtual void OnReturnToApp()
		{
			
		}

		// ADD THE USER FOR THIS MESSAGE		
		public virtual void SetUser( User aUser )
		{
		}
		public virtual void SetReportButton( bool aBool )
		{
		}
		public virtual void Cancel()
		{
			if ( onCancel != null )
				onCancel();
		}

		public event OnUserInput_SelectAd onViewAd;
		public event OnUserInput_MessageUser onEmailUser;
		public event OnUserInput_Empty onCancel;
		public event OnUserInput_SelectInt onReportUser;
	}
}
