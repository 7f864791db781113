/*
 * Shows a random "Family" question in a web view and loads another one when the tap layout is
 * tapped or the device is shaken. OnCreate builds the controls and registers for accelerometer
 * events, and OnDestroy unregisters them. LoadNewQuestion disables the tap layout, can fade the
 * web view out, and requests content. OnQuestionLoaded or OnQuestionFailed re-enables the layout
 * and renders the HTML. The layout's Enabled flag therefore acts as the in-flight guard that the
 * shake check reads.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Cryptography;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.Util;
using Android.Webkit;
using CydeRio.Core;
using BrateLin.Activities;

using Square.Picasso;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Collections.Specialized;

namespace BrateLin
{
	[Activity (Label = "")]			
	public class QuestionGeneratorActivity : BaseActivity, ICustomPanel, ISensorEventListener
	{

		protected Content mCurrentQuestion;
		protected WebView webView;
		protected LinearLayout linearLayoutTapToLoad;

		//SHAKE CONTROL
		private bool hasUpdated = false;
		private DateTime lastUpdate;
		private float last_x, last_y, last_z;
		/// <summary>
		/// Readings are compared only once more than 200 ms has passed since the last comparison. A
		/// scaled speed above 450 counts as a shake.
		/// </summary>
		private const int ShakeDetectionTimeLapse = 200;
		private const double ShakeThreshold = 450.0;

		SensorManager sensorManager;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Create your application here
			SetContentView (Resource.Layout.activity_question);
			// This must run before the listener is registered, because OnSensorChanged reads
			// linearLayoutTapToLoad.
			PrepareControls ();


			// Register this as a listener with the underlying service.
			sensorManager = GetSystemService (Context.SensorService) as SensorManager;
			Sensor sensor = sensorManager.GetDefaultSensor (SensorType.Accelerometer);
			sensorManager.RegisterListener (this, sensor, SensorDelay.Game);


			CydeRio_Tracker.TrackScreen ("/QuestionGenerator");

			CydeRio_App.INSTANCE.hud.SetSection (Lang.SECTIONHEADER_GIZMO);

		}

		protected override void OnDestroy ()
		{
			sensorManager.UnregisterListener (this);

			base.OnDestroy ();
		}

		#region ISensorEventListener implementation

		public void OnAccuracyChanged (Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
		{
		}

		public void OnSensorChanged (SensorEvent e)
		{
			if (e.Sensor.Type == SensorType.Accelerometer)
			{
				float x = e.Values[0];
				float y = e.Values[1];
				float z = e.Values[2];

				DateTime currentTime = DateTime.Now;
				// The first reading only seeds the baseline values and the time.
				if (!hasUpdated)
				{
					hasUpdated = true;
					lastUpdate = currentTime;
					last_x = x;
					last_y = y;
					last_z = z;
				}
				else
				{
					if ((currentTime - lastUpdate).TotalMilliseconds > ShakeDetectionTimeLapse)
					{
						float diffTime = (float)(currentTime - lastUpdate).TotalMilliseconds;
						lastUpdate = currentTime;

						// Speed is the change in the sum of the three axes per millisecond, times
						// 10000. For example, a sum moving from 9.8 to 19.8 over 220 ms gives
						// 10/220*10000 ≈ 454.5, which is just over the threshold.
						float speed  = Math.Abs(x + y + z - last_x - last_y - last_z) / diffTime * 10000;
						if (speed > ShakeThreshold && linearLayoutTapToLoad.Enabled)
							LoadNewQuestion(true);

						// The baseline moves only at the end of a sample window, so readings that
						// arrive in between are ignored.
						last_x = x;
						last_y = y;
						last_z = z;
					}
				}
			}
		}

		#endregion

		void PrepareControls() {
			linearLayoutTapToLoad = FindViewById<LinearLayout> (Resource.Id.linearLayoutTapToLoad);
			linearLayoutTapToLoad.Click += (sender, e) => {
				LoadNewQuestion(true);
			};
			webView = FindViewById<WebView>(Resource.Id.webViewQuestion);
		}

		// ICustomPanel
		public void OnReturnToApp() {

		}

		public void LoadCustom(string aOpt1, string aOpt2, NameValueCollection aParams) {
			LoadNewQuestion ();
		}

		/// <summary>
		/// Disabling the tap layout first blocks further taps and shakes until one of the callbacks
		/// re-enables it.
		/// </summary>
		void LoadNewQuestion(bool aShouldAnimateOut = false) {

			CydeRio_Tracker.TrackEvent ("Shake", "Shake", "");
			linearLayoutTapToLoad.Enabled = false;
			if(aShouldAnimateOut) {
				ObjectAnimator webViewAnim = ObjectAnimator.OfPropertyValuesHolder(webView,
					PropertyValuesHolder.OfFloat("alpha", 0f),
					PropertyValuesHolder.OfFloat("scaleX", 0.95f),
					PropertyValuesHolder.OfFloat("scaleY", 0.95f));
				webViewAnim.SetDuration(250);
				// The request starts only after the fade-out ends, so the new question never
				// appears in a view that is still fading.
				webViewAnim.AnimationEnd += (object sender, EventArgs e) => {
					Custom_Services.DINSTANCE.GetRandomContent ("Family", OnQuestionLoaded, OnQuestionFailed);
				};
				webViewAnim.Start ();
			} else {
				Custom_Services.DINSTANCE.GetRandomContent ("Family", OnQuestionLoaded, OnQuestionFailed);
			}


		}

		void OnQuestionFailed(string aError) {
			linearLayoutTapToLoad.Enabled = true;

			string HTMLContent = "<div style='height:90%; overflow:hidden;'  class='ui_verticalcenteredtext'><span class='familyquestion'>What are you most thankful for in life? What is something you take for granted?</span></div>";
			// If loading fails, a fixed fallback question is shown instead.
			string Html = new Custom_WebHelper (new string[0], new string[0], "", "", HTMLContent).GetHTML ();

			SetUpWebview (webView, Html, "questionError");
		}

		public void OnQuestionLoaded(Content aContent) {

			linearLayoutTapToLoad.Enabled = true;

			// A question with no ACTION_COMPLETE action is skipped. Otherwise a logged-in user's
			// first view completes that action.
			UserAction action = aContent.GetActionById (Custom_App.ACTION_COMPLETE);
			if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn () && action != null) {

				if (!action.UserCompleted) {
					action.Complete (aContent.Id, false);
				}

			}

			string className = "familyquestion";
			// A description longer than 120 characters gets the smaller text class. For example, a
			// 150-character question uses familyquestion_small.
			if (aContent.Description.Length > 120) {
				className = "familyquestion_small";
			}

			mCurrentQuestion = aContent;
			// The content's Description is replaced with the wrapped HTML, so mCurrentQuestion no
			// longer holds the plain text.
			mCurrentQuestion.Description = "<div style='height:90%; overflow:hidden;' class='ui_verticalcenteredtext'><span class='" + className + "'>" + mCurrentQuestion.Description + "</span></div>";
			string Html = new Custom_WebHelper (new string[0], new string[0], "", "", mCurrentQuestion.Description).GetHTML ();

			SetUpWebview (webView, Html, "qestu");
		}

		protected override void OnWebviewLoadCompleted () {
			base.OnWebviewLoadCompleted ();


			
		}


	}
}
