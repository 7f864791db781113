/*
 * Shows a time picker dialog seeded from a Calendar, writes the chosen hour and minute back into
 * that same Calendar, then calls a completion action. SetCalendar is meant to run before the
 * dialog is shown. The action takes no arguments, so the caller reads the result from its own
 * Calendar instance.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Util;
using System;

namespace BrateLin
{
    /// <summary>
    /// This class creates a time picker fragment that is shown to the user.
    /// </summary>
    public class TimePickerFragment : DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        protected Calendar mCalendar;
        protected Action mOnComplete;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public void SetCalendar(Calendar aCalendar, Action aOnComplete)
        {
            mCalendar = aCalendar;
            mOnComplete = aOnComplete;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            if (mCalendar == null)
            {
                // Without a calendar, a new one for the current time with an "en" locale is used,
                // and the result lands only in it.
                mCalendar = Calendar.GetInstance(new Java.Util.Locale("en"));
            }
            // The dialog starts at the calendar's hour and minute; the final false argument gives
            // a 12-hour display.
            int lHour = mCalendar.Get(CalendarField.HourOfDay);
            int lMinute = mCalendar.Get(CalendarField.Minute);
            // Create a new instance of TimePickerDialog and return it
            return new TimePickerDialog(Activity, this, lHour, lMinute, false);
        }

        /// <summary>
        /// Only hour and minute change; other calendar fields, such as its date, are kept.
        /// </summary>
        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            mCalendar.Set(CalendarField.HourOfDay, hourOfDay);
            mCalendar.Set(CalendarField.Minute, minute);

            if(mOnComplete != null)
            {
                mOnComplete();
            }

        }
    }
}
