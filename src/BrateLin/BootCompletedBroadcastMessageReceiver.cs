/*
 * Re-arms the main alarm after the device restarts, from alarm settings stored as JSON under
 * "user_data" in the default shared preferences. OnReceive checks for the boot action and hands a
 * fresh AlarmReceiver to SetNewAlarm, which schedules either a daily repeating alarm or a one-off
 * alarm.
 */
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using CydeRio.Core;
using Newtonsoft.Json.Linq;

namespace BrateLin
{
	[BroadcastReceiver]
	[IntentFilter (new[] { Intent.ActionBootCompleted })]
	class BootCompletedBroadcastMessageReceiver : BroadcastReceiver
	{
		protected AlarmReceiver mAlarmReceiver;

		public override void OnReceive(Context context, Intent intent)
		{

			//THIS IS CALLED WHEN ANDROID DEVICE RESTARTS
			if (intent.Action == Intent.ActionBootCompleted)
			{
				SetNewAlarm (context, new AlarmReceiver());
			}

		}


		/// <summary>
		/// Attempt to set new alarm from PREF DATA
		/// </summary>
		/// <param name="context"></param>
		/// <param name="aAlarmReceiver"></param>
		public void SetNewAlarm(Context context, AlarmReceiver aAlarmReceiver) {

			mAlarmReceiver = aAlarmReceiver;
			ISharedPreferences prefs = PreferenceManager.GetDefaultSharedPreferences (context);
			ISharedPreferencesEditor editor = prefs.Edit ();
			// The "NONE" default marks absent data, and in that case nothing is scheduled.
			string userDataJson = prefs.GetString ("user_data", "NONE");

			if (userDataJson != "NONE") {

				JObject userData = JObject.Parse (userDataJson);
				// Only a main_alarm value of exactly "on" schedules anything. main_alarm_time must
				// then hold a whole-number string, because long.Parse reads it.
				if (userData ["main_alarm"] != null && (string)userData ["main_alarm"] == "on") {
					
					long milli_time = long.Parse ((string)userData ["main_alarm_time"]);
					var text = (string)userData ["main_alarm_text"];
					// A main_alarm_repeat of "on" repeats every AlarmManager.IntervalDay. Any
					// other value schedules a single alarm at the same time.
					if ((string)userData ["main_alarm_repeat"] == "on") {
						//SET REPEATING ALARM
						mAlarmReceiver.SetRepeatingAlarm (milli_time, AlarmManager.IntervalDay, "myZALVALIN", text, Config.APP_OPENURL, 0, 0, AlarmReceiver.TYPE_MAINALARM, context);
					} else {
						//SET NON REPEATING ALARM
						mAlarmReceiver.SetAlarm (milli_time, "myZalvalin", text, Config.APP_OPENURL, 0, 0, AlarmReceiver.TYPE_MAINALARM, context);
					}
				}
			}

		}
		}
	}
