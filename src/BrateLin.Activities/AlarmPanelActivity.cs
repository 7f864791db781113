/*
 * Lets the current user edit one daily reminder alarm: whether it is on, its message and its time.
 * OnCreate fills the toggle, message and time from the user's AppData when "main_alarm" is "on",
 * and otherwise shows a default message. The time picker is given the shared mCalendar and a
 * callback to UpdateTime, which keeps the time label current. Saving comes from the save button or
 * from Back inside the popup. It hides the panel, moves the picked hour and minute onto today's
 * date, cancels alarm 1, reschedules it as a daily alarm when enabled, and then persists the user.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Content;
using Square.Picasso;
using CydeRio.Core;
using Android.Util;
using Android.Graphics.Drawables;
using Plugin.Media.Abstractions;
using Plugin.Media;
using Java.Text;
using Java.Util;
using Android.Support.V4.App;
using Android.Media;
using Android.Graphics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Android.Net;

namespace BrateLin.Activities
{
    [Activity(Label = "myZALVALIN")]
    public class AlarmPanelActivity :  FragmentActivity, IBackablePopup {
        
        protected LinearLayout linearLayoutButtonSave;
        protected LinearLayout mEnabledContainer;
        protected TimePickerFragment timePicker;

        protected ToggleButton toggleButtonEnabled;
        protected TextView textViewQuitChallenge;
        protected RelativeLayout relativeLayoutSetTime;
        protected EditText editTextMessage;
        protected TextView textViewTime;

        /// <summary>
        /// Optional link set through SetContentIterator. When it is set, saving schedules the alarm
        /// even if the toggle is off, and the alarm opens this item's roadmap page.
        /// </summary>
        protected ContentIterator mContentIterator;

        /// <summary>
        /// Holds the chosen alarm time. UpdateTime and OnSaveAndClose read it, and it is handed to
        /// the time picker.
        /// </summary>
        protected Java.Util.Calendar mCalendar;
        protected AlarmReceiver mAlarmReceiver;

        protected override void OnCreate(Bundle bundle) {
           base.OnCreate(bundle);
           SetContentView(Resource.Layout.AlarmPanelMainLayout);
           
           linearLayoutButtonSave = FindViewById<LinearLayout>(Resource.Id.linearLayoutButtonSave);
           mEnabledContainer = FindViewById<LinearLayout>(Resource.Id.linearLayoutEnabledContainer);
            // The container is hidden only when the view is found; a layout without it is
            // tolerated.
            if (mEnabledContainer != null) {
                mEnabledContainer.Visibility = ViewStates.Gone;
            }

           toggleButtonEnabled = FindViewById<ToggleButton>(Resource.Id.toggleButtonEnabled);
           textViewQuitChallenge = FindViewById<TextView>(Resource.Id.textViewQuitChallenge);
           editTextMessage = FindViewById<EditText>(Resource.Id.editTextMessage);
           relativeLayoutSetTime = FindViewById<RelativeLayout>(Resource.Id.relativeLayoutSetTime);
           textViewTime = FindViewById<TextView>(Resource.Id.textViewTime);
           
           textViewQuitChallenge.Click += HidePanel;
           linearLayoutButtonSave.Click += OnSaveAndClose;
           relativeLayoutSetTime.Click += OnSetTime;
           
           // Starts at the current time and is replaced below by the stored time when the alarm is
           // on.
           mCalendar = Calendar.GetInstance(new Java.Util.Locale("en"));

           mAlarmReceiver = ProjectMainActivity.PINSTANCE.alarmReceiver;
           
           User lUser = CydeRio_App.INSTANCE.currentUser;
           
           // AppData holds strings, and "main_alarm_time" is epoch milliseconds as text, as
           // OnSaveAndClose writes it. Int64.Parse throws if that value is null or not numeric.
           if (lUser.AppData["main_alarm"] != null && (string) lUser.AppData["main_alarm"] == "on") {
                toggleButtonEnabled.Checked = true;
                editTextMessage.Text = (string) lUser.AppData["main_alarm_text"];
                mCalendar.TimeInMillis = Int64.Parse((string) lUser.AppData["main_alarm_time"]);
               
           } else {
               editTextMessage.Text = Lang.DEFAULT_HOME_ALARM_TEXT;
           }
           
           CydeRio_Services.INSTANCE.ResetPageStates();

           UpdateTime();
        }

        /// <summary>
        /// Back inside the popup saves instead of discarding edits. Returning true reports the
        /// press as handled.
        /// </summary>
        public bool OnBackPressedInPopup() {
           OnSaveAndClose(null, null);
           return true;
        }
       
        public void UpdateTime() {
            // The "h:mm a" pattern gives a 12-hour label, for example 7:05 PM.
            SimpleDateFormat date = new SimpleDateFormat("h:mm a");
            textViewTime.Text = date.Format(mCalendar.Time);
        }
         
        public void OnSetTime(object sender, EventArgs e) {
            // Opening the picker turns the alarm on, so picking a time is enough to enable it on
            // save.
            toggleButtonEnabled.Checked = true;
            
            timePicker = new TimePickerFragment ();
            timePicker.SetCalendar(mCalendar, delegate() { UpdateTime(); });
            timePicker.Show(FragmentManager, "timePicker");
        }

        public void SetContentIterator(ContentIterator aIterator) {
            mContentIterator = aIterator;
        }
        
        public override void OnBackPressed()
        {
            MainActivity.INSTANCE.HidePanel(FindViewById<View>(Resource.Id.popupRelativeLayoutContainer));
            base.Parent.OnBackPressed();
        }

        void OnSaveAndClose(object sender, EventArgs e) {
            HidePanel(sender, e);
            
            User lUser = CydeRio_App.INSTANCE.currentUser;
            
            Calendar currentCalendar = Calendar.GetInstance(new Java.Util.Locale("en"));

            // Copies today's year, month and day onto the picked time, so only hour and minute
            // survive; a picked 07:30 becomes today at 07:30.
            mCalendar.Set(CalendarField.Year, currentCalendar.Get(CalendarField.Year));
            mCalendar.Set(CalendarField.Month, currentCalendar.Get(CalendarField.Month));
            mCalendar.Set(CalendarField.DayOfMonth, currentCalendar.Get(CalendarField.DayOfMonth));

            lUser.AppData["main_alarm_time"] = mCalendar.TimeInMillis.ToString();
            lUser.AppData["main_alarm_text"] = editTextMessage.Text;
            
            // The cancel runs on both branches and uses the same id 1 passed to SetRepeatingAlarm,
            // so the off branch only has to record "off".
            mAlarmReceiver.CancelAlarm(1);
            
            if (toggleButtonEnabled.Checked || mContentIterator == null) {
                Console.WriteLine("Setting Alarm: " + mCalendar.Get(CalendarField.Hour) + ":" + mCalendar.Get(CalendarField.Minute));    
                
                // The link the alarm carries is "/" plus the FEATURED page number by default, or
                // "/ROADMAP/id" when an item is linked.
                String url = "/" + (int)PageTypes.FEATURED;
                if (mContentIterator != null) {
                    url = "/" + (int)PageTypes.ROADMAP + "/" + mContentIterator.Id;
                }
                
                // IntervalDay makes the alarm repeat every day from the computed start time.
                mAlarmReceiver.SetRepeatingAlarm(mCalendar.TimeInMillis, AlarmManager.IntervalDay, "myZALVALIN", editTextMessage.Text, url, 0, 1, "alarm");
                lUser.AppData["main_alarm"] = "on";
                lUser.AppData["main_alarm_repeat"] = "on";
                

            } else {
                lUser.AppData["main_alarm"] = "off";
            }
            
            // The user is saved twice: through the app object and into the main activity's
            // preferences.
            CydeRio_App.INSTANCE.SaveUser(); 
            ProjectMainActivity.PINSTANCE.SaveUserToPrefs();

        }
        
        /// <summary>
        /// Shared by the quit link and by saving. It hides the soft keyboard first, then asks the
        /// main activity to hide this panel.
        /// </summary>
        private void HidePanel(Object sender, EventArgs e) {
            InputMethodManager manager = (InputMethodManager)GetSystemService (Android.App.Activity.InputMethodService);
            manager.HideSoftInputFromWindow (editTextMessage.ApplicationWindowToken, HideSoftInputFlags.NotAlways);
            
            ProjectMainActivity.PINSTANCE.OnShouldShowAlarmPanel(false);
        }
    }
}
