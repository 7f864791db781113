/*
 * Schedules exact wake-up alarms that broadcast back to this receiver. Each delivered broadcast
 * becomes a toast and a status-bar notification that opens ProjectMainActivity. SetAlarm and
 * SetRepeatingAlarm pack the title, message, url, type and trigger time into intent extras, and
 * OnReceive reads the same keys back. On KitKat and later, repeats are emulated: each firing books
 * the next one from its own "time" and "interval" extras, while older versions use the system's
 * repeating alarm. CancelAlarm and the eight-argument SetRepeatingAlarm use the activity given to
 * SetContext, so SetContext must be called before them.
 */
using System;

namespace BrateLin
{
	using Android.Content;

	[Android.Content.BroadcastReceiver(Enabled = true)]
	public class AlarmReceiver : Android.Content.BroadcastReceiver
	{
		protected ProjectMainActivity mActivity;
		public const string TYPE_MAINALARM = "f5";
		public static bool IS_APP_LAUNCHED = false;
		public static Android.Media.MediaPlayer mMediaPlayer;


		/// <summary>
		/// Android creates broadcast receivers through a public parameterless constructor, so
		/// instances it creates have no activity set.
		/// </summary>
		public AlarmReceiver(){
			
		}

		public void SetContext(ProjectMainActivity aActivity){
			mActivity = aActivity;
		}

		public override void OnReceive (Android.Content.Context context, Android.Content.Intent intent)
		{

			string notification_type = intent.GetStringExtra ("notification_type");

			// handle recurring
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat) {
				Console.WriteLine ("DAT DANK: " + intent.GetLongExtra ("interval", -1).ToString ());
				// Only SetRepeatingAlarm writes "interval". Alarms from SetAlarm fall through with
				// the default -1 and are not rescheduled.
				if (intent.GetLongExtra ("interval", -1) != -1) {
					string lMessage = intent.GetStringExtra ("notification_message");
					string lTitle = intent.GetStringExtra ("notification_title");
					string lUrl = intent.GetStringExtra ("notification_url");
					string lType = intent.GetStringExtra ("notification_type");

					long lTime = intent.GetLongExtra ("time", 0);
					long lInterval = intent.GetLongExtra ("interval", 0);
					int lRequest = intent.GetIntExtra ("request", 0);
					// SetExact fires once, so the next occurrence is booked here under the same
					// request code. Example: time 1,000,000 and interval 3,600,000 schedule the
					// next firing at 4,600,000. If that moment has already passed,
					// SetRepeatingAlarm rolls it forward by whole days.
					if (lTime != 0 && lInterval != 0) {
						SetRepeatingAlarm (lTime + lInterval, lInterval, lTitle, lMessage, lUrl, 0, lRequest, lType, context);
					}
				}
			}




			Android.OS.PowerManager pm = (Android.OS.PowerManager)context.GetSystemService (Android.Content.Context.PowerService);

			// A partial wake lock keeps the CPU running while the notification is built, and it is
			// released after Notify.
			Android.OS.PowerManager.WakeLock wl = pm.NewWakeLock (Android.OS.WakeLockFlags.Partial, "NotificationReceiver");

			wl.Acquire ();

			Android.Content.Intent lIntent = new Android.Content.Intent (context, typeof(ProjectMainActivity));
			lIntent.PutExtra ("notification_url", intent.GetStringExtra ("notification_url"));
			lIntent.PutExtra ("notification_title", intent.GetStringExtra ("notification_title"));
			lIntent.PutExtra ("notification_message", intent.GetStringExtra ("notification_message"));
			Android.Content.Intent aitent = new Android.Content.Intent (context, typeof(ProjectMainActivity));
			aitent.PutExtra ("notification_url", intent.GetStringExtra ("notification_url"));
			aitent.PutExtra ("notification_title", intent.GetStringExtra ("notification_title"));
			aitent.PutExtra ("notification_message", intent.GetStringExtra ("notification_message"));


			Android.Widget.Toast.MakeText (context, intent.GetStringExtra ("notification_message") ?? "", Android.Widget.ToastLength.Long).Show ();

			string lTitle2 = intent.GetStringExtra ("notification_title");
			string lText = intent.GetStringExtra ("notification_message");
			Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)context.GetSystemService (Android.Content.Context.NotificationService);

			Android.App.Notification notification = new Android.App.Notification (Resource.Drawable.ic_stat_logo, lTitle2);
			notification.Flags = Android.App.NotificationFlags.AutoCancel;
			// Request code 0 with UpdateCurrent means every notification shares one pending
			// intent, and the latest alarm overwrites its extras.
			Android.App.PendingIntent pintent = Android.App.PendingIntent.GetActivity (context, 0, lIntent, Android.App.PendingIntentFlags.UpdateCurrent);

			notification.SetLatestEventInfo (context, lTitle2, lText, pintent);

			notification.Sound = Android.Media.RingtoneManager.GetDefaultUri (Android.Media.RingtoneType.Notification);
			// The notification id is fixed at 0, so a new alarm replaces any notification still
			// showing instead of adding another.
			notificationManager.Notify (0, notification);
			wl.Release ();
		}

		/// <summary>
		/// Builds an intent matching the one used when scheduling: the same receiver class and
		/// request code, since Android ignores extras when matching pending intents. The alarm
		/// registered under aRequestCode is therefore the one cancelled.
		/// </summary>
		public void CancelAlarm(int aRequestCode){
			Android.Content.Intent intent = new Android.Content.Intent (mActivity, typeof(AlarmReceiver));
			Android.App.PendingIntent lAlarmIntent = Android.App.PendingIntent.GetBroadcast (mActivity, aRequestCode, intent, 0);
			Android.App.AlarmManager alarm = (Android.App.AlarmManager)mActivity.GetSystemService (Context.AlarmService);
			alarm.Cancel (lAlarmIntent);
		}

		public void SetAlarm(long aTimeInTheFuture, string aTitle, string aMessage, string aUrl, int aSound, int aRequestCode, string aType, Context aContext) {
			Java.Util.Date currentSE = new Java.Util.Date ();

			// Rolls a past trigger time forward one day at a time until it is no longer before
			// now. Example: a 09:00 time from yesterday, checked at 10:00 today, gets two days
			// added and lands at 09:00 tomorrow.
			while (aTimeInTheFuture < currentSE.Time) {
				Console.WriteLine ("ADDING A DAY");
				aTimeInTheFuture += Android.App.AlarmManager.IntervalDay;
			}



			Android.App.AlarmManager alarm = (Android.App.AlarmManager)aContext.GetSystemService (Android.Content.Context.AlarmService);
			Android.Content.Intent alarmIntent = new Android.Content.Intent (aContext, typeof(AlarmReceiver));
			alarmIntent.PutExtra ("notification_title", aTitle);
			alarmIntent.PutExtra ("notification_message", aMessage);
			alarmIntent.PutExtra ("notification_url", aUrl);
			alarmIntent.PutExtra ("notification_type", aType);

			alarmIntent.PutExtra ("time", aTimeInTheFuture);

			// CancelCurrent drops any existing pending intent with this request code so the new
			// extras take effect. The alarm manager then clears any alarm matching it before
			// scheduling.
			Android.App.PendingIntent pendingIntent = Android.App.PendingIntent.GetBroadcast (aContext, aRequestCode, alarmIntent, Android.App.PendingIntentFlags.CancelCurrent);
			alarm.Cancel (pendingIntent);
			// From KitKat on, plain Set may be delivered inexactly, so SetExact is used there.
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat) {

				alarm.SetExact (Android.App.AlarmType.RtcWakeup, aTimeInTheFuture, pendingIntent);
			}
			// sdk lvl < version 19
			else {
				alarm.Set (Android.App.AlarmType.RtcWakeup, aTimeInTheFuture, pendingIntent);
			}
		}

		/// <summary>
		/// Takes its context from the activity given to SetContext.
		/// </summary>
		public void SetRepeatingAlarm(long aTimeInTheFuture, long aIntervalMillis, string aTitle, string aMessage, string aUrl, int aSound, int aRequestCode, string aType) {
			SetRepeatingAlarm (aTimeInTheFuture, aIntervalMillis, aTitle, aMessage, aUrl, aSound, aRequestCode, aType, mActivity.BaseContext);
		}

		public void SetRepeatingAlarm(long aTimeInTheFuture, long aIntervalMillis, string aTitle, string aMessage, string aUrl, int aSound, int aRequestCode, string aType, Context aContext) {
			Java.Util.Date currentSE = new Java.Util.Date ();

			while (aTimeInTheFuture < currentSE.Time) {
				Console.WriteLine("Adding A Day!");
				aTimeInTheFuture += Android.App.AlarmManager.IntervalDay;
			}
			Android.App.AlarmManager alarm = (Android.App.AlarmManager)aContext.GetSystemService (Android.Content.Context.AlarmService);
			Android.Content.Intent alarmIntent = new Android.Content.Intent (aContext, typeof(AlarmReceiver));
			Console.WriteLine ("SetRepeatingAlarm With Url: " + aUrl);
			alarmIntent.PutExtra ("notification_title", aTitle);
			alarmIntent.PutExtra ("notification_message", aMessage);
			alarmIntent.PutExtra ("notification_url", aUrl);
			alarmIntent.PutExtra ("notification_type", aType);

			alarmIntent.PutExtra ("time", aTimeInTheFuture);
			// Unlike SetAlarm, this also stores "interval" and "request", which OnReceive needs to
			// book the next firing under the same request code.
			alarmIntent.PutExtra ("interval", aIntervalMillis);
			alarmIntent.PutExtra ("request", aRequestCode);

			Android.App.PendingIntent pendingIntent = Android.App.PendingIntent.GetBroadcast (aContext, aRequestCode, alarmIntent, Android.App.PendingIntentFlags.CancelCurrent);
			alarm.Cancel (pendingIntent);
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat) {

				alarm.SetExact (Android.App.AlarmType.RtcWakeup, aTimeInTheFuture, pendingIntent);
			}
			else {
				// Below KitKat the system repeats the alarm itself, which is why OnReceive only
				// reschedules on KitKat and later.
				alarm.SetRepeating (Android.App.AlarmType.RtcWakeup, aTimeInTheFuture, aIntervalMillis, pendingIntent);
			}
		}
	}
}
