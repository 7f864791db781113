using System;
using Android.Content;
using Android.Graphics;
using Android.Webkit;

using CydeRio.Core;

namespace BrateLin.Activities
{
	public class CydeRioWebClient : WebViewClient
	{
		public static bool DOEMBED = true;
		public string ItemName { get; set; }

		public delegate bool ShouldInterceptLoad(WebView view, string url, string aName);

		public delegate bool ShouldStartLoad(WebView view, string url, string aName);

		public ShouldStartLoad ShouldStartDelegate { get; set; }
		public ShouldInterceptLoad ShouldInterceptDelegate { get; set; }

		protected bool mEmbedded;

		public event OnUserInput_Empty onLoadFinished;

		public event OnUserInput_SelectEmbeddableMessage onEmbeddableMessageReceived;

		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			System.Console.WriteLine("TRYING TO LOAD-------------------" + url);

			//try standard load
			if (ShouldStartDelegate != null)
				return ShouldStartDelegate(view, url, ItemName);

			if (!url.StartsWith("internal://"))
			{
				CydeRio_Tracker.TrackEvent("Outbound", ItemName, url);

				//normal load
				var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
				view.Context.StartActivity(intent);
				return true;
			}
			var cleaned_url = url.Substring(11);
			CydeRio_Tracker.TrackEvent("Inbound", url, url);
			CydeRio_App.INSTANCE.NavigateToUrl("/" + cleaned_url);
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public override WebResourceResponse ShouldInterceptRequest(WebView view, IWebResourceRequest request)
		{
			return base.ShouldInterceptRequest(view, request);
		}

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);
			view.ZoomIn();
			view.ZoomOut();

			if (onLoadFinished != null)
				onLoadFinished();

			// mEmbedded makes the embed call run only after this client's first finished page, not
			// on later loads.
			if (!mEmbedded)
			{
				mEmbedded = true;
				Embed(view);
			}
		}

		protected virtual void Embed(WebView aWebView)
		{
			if (aWebView == null)
				return;
			try
			{
				// DOEMBED is static, so clearing it disables embedding for every client instance.
				if (!DOEMBED)
				{
					return;
				}

				System.Console.WriteLine("embed('" + Config.APP_EMBEDLOCATION + "'," + CydeRio_App.INSTANCE.currentUser.Id + ",'***','" + Config.APP_STYLESHEET + "');");

				// EvaluateJavascript needs KitKat (API 19), so older versions run the same guarded
				// call through a javascript: URL.
				if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Kitkat)
				{
					//hack for old android versions
					aWebView.LoadUrl("javascript:"
					 + "if(typeof(embed) != \"undefined\"){embed('" + Config.APP_EMBEDLOCATION + "',"
                     + CydeRio_App.INSTANCE.currentUser.Id + ",'" + CydeRio_App.INSTANCE.currentUser.Token + "','"
					 + Config.APP_STYLESHEET + "');}");
				} else
				{
					aWebView.EvaluateJavascript("if(typeof(embed) != 'undefined')embed('" + Config.APP_EMBEDLOCATION + "',"
					+ CydeRio_App.INSTANCE.currentUser.Id + ",'" + CydeRio_App.INSTANCE.currentUser.Token + "','"
					+ Config.APP_STYLESHEET + "');", null);
				}
			} catch (System.Exception)
			{
				//Do nothing here
			}
		}
	}
}
