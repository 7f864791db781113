// Stand-in for Java.Util (Mono.Android): Date, Calendar and Locale over .NET's clock (local time).
using System;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
        public Date(long aMillis) { Time = aMillis; }
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long Time { get; set; }
        internal DateTime Local { get { return DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime; } }
        /// <summary>
        /// Leaves out the time zone that Java's Date.toString puts before the year.
        /// </summary>
        public override string ToString() { return Local.ToString("ddd MMM dd HH:mm:ss yyyy"); }
    }

    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string aLanguage) { Language = aLanguage; }
        public string Language { get; private set; }
        /// <summary>
        /// Always a new English locale; Java returns the device's default locale.
        /// </summary>
        public static Locale Default { get { return new Locale("en"); } }
    }

    public enum CalendarField { Year = 1, Month = 2, DayOfMonth = 5, Hour = 10, HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14 }

    public class Calendar : Java.Lang.Object
    {
        DateTime mLocal = DateTime.Now;

        public static Calendar GetInstance(Locale aLocale) { return new Calendar(); }
        public static Calendar Instance { get { return new Calendar(); } }

        public long TimeInMillis
        {
            get { return new DateTimeOffset(mLocal).ToUnixTimeMilliseconds(); }
            set { mLocal = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime; }
        }

        public Date Time { get { return new Date(TimeInMillis); } set { TimeInMillis = value.Time; } }

        public int Get(CalendarField aField)
        {
            switch (aField)
            {
                case CalendarField.Year: return mLocal.Year;
                case CalendarField.Month: return mLocal.Month - 1;
                case CalendarField.DayOfMonth: return mLocal.Day;
                case CalendarField.Hour: return mLocal.Hour % 12;
                case CalendarField.HourOfDay: return mLocal.Hour;
                case CalendarField.Minute: return mLocal.Minute;
                case CalendarField.Second: return mLocal.Second;
                case CalendarField.Millisecond: return mLocal.Millisecond;
                default: throw new ArgumentException("field " + aField);
            }
        }

        public void Set(CalendarField aField, int aValue)
        {
            var d = mLocal;
            switch (aField)
            {
                case CalendarField.Year: d = d.AddYears(aValue - d.Year); break;
                // AddMonths clamps the day, so Jan 31 set to month 1 becomes Feb 28 or 29; a
                // lenient Java Calendar rolls over into March instead.
                case CalendarField.Month: d = d.AddMonths(aValue - (d.Month - 1)); break;
                case CalendarField.DayOfMonth: d = d.AddDays(aValue - d.Day); break;
                case CalendarField.Hour: d = d.AddHours(aValue - d.Hour % 12); break;
                case CalendarField.HourOfDay: d = d.AddHours(aValue - d.Hour); break;
                case CalendarField.Minute: d = d.AddMinutes(aValue - d.Minute); break;
                case CalendarField.Second: d = d.AddSeconds(aValue - d.Second); break;
                case CalendarField.Millisecond: d = d.AddMilliseconds(aValue - d.Millisecond); break;
            }
            mLocal = d;
        }
    }
}
