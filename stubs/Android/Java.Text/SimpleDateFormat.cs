// Stand-in for Java.Text.SimpleDateFormat (Mono.Android): Java date patterns formatted with .NET (local time).
using System.Globalization;
using System.Text;

namespace Java.Text
{
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string mPattern;
        public SimpleDateFormat(string aPattern) { mPattern = aPattern; }
        public SimpleDateFormat(string aPattern, Java.Util.Locale aLocale) : this(aPattern) { }

        public string Format(Java.Util.Date aDate)
        {
            // Java and .NET agree on y M d H h m s; Java's 'a' is .NET's "tt", 'E' is "ddd", quoted text stays
            var sb = new StringBuilder();
            for (int i = 0; i < mPattern.Length; i++)
            {
                char c = mPattern[i];
                if (c == 'a') sb.Append("tt");
                else if (c == 'E') { while (i + 1 < mPattern.Length && mPattern[i + 1] == 'E') i++; sb.Append("ddd"); }
                else sb.Append(c);
            }
            return aDate.Local.ToString(sb.ToString(), CultureInfo.InvariantCulture);
        }
    }
}
