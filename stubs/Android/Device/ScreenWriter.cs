// Stand-in for the phone's display (StandIn.Device): draws the top window as text, one shown view
// a line, indented: #id-name or @tag, type, "text" or hint; list items; a web view's title, text,
// links and last scripts (while an outside activity the app started is in front, one line for it instead);
// then the open dialogs, the status-bar notifications and the last toast.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using Android.Widget;

namespace StandIn.Device
{
    /// <summary>
    /// Turns the Phone's state into one string, called on the UI thread by Phone.Screen and by
    /// WaitForText's polling. Draw writes a single headline for the closed, background or
    /// outside-activity cases, and otherwise walks the top window. DrawView recurses through
    /// visible views but prints a layout with no id, tag or click handler only at the root, keeping
    /// its children at its own depth, so nested plain layouts add no indent. Web pages lose their
    /// tags, scripts, styles and head; their text is cut at 1500 characters, and only the last
    /// three scripts are listed, each cut at 300.
    /// </summary>
    internal static class ScreenWriter
    {
        internal static string Draw(Phone aPhone)
        {
            var sb = new StringBuilder();
            var top = aPhone.Top;
            if (top == null) sb.AppendLine("(the app is closed)");
            else if (aPhone.InBackground) sb.AppendLine("(home screen; the app is in the background: " + top.GetType().Name + ")");
            else if (ActivityThread.ExternalInFront is Android.Content.Intent x)
                sb.AppendLine("(an outside activity is in front; back or answer returns to the app: " + x.ToString().Replace("\n", "\\n") + ")");
            else
            {
                sb.AppendLine("== " + top.GetType().Name + " \"" + top.Label + "\" ==");
                DrawView(sb, top.Window.DecorView, 0);
            }
            foreach (var d in Dialog.Showing)
            {
                sb.AppendLine("-- dialog" + (d.Title != null ? " \"" + d.Title + "\"" : "") + " --");
                if (d.Message != null) sb.AppendLine("  " + d.Message);
                foreach (var item in d.Items) sb.AppendLine("  item: " + item);
                if (d.ContentView != null) DrawView(sb, d.ContentView, 1);
                if (d.Buttons.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", d.Buttons.Select(b => "[" + b + "]")));
            }
            var notes = aPhone.NotificationManager.Shown;
            foreach (var n in notes) sb.AppendLine("-- notification " + n.Key + ": " + n.Value);
            var toast = Toast.Shown.LastOrDefault();
            if (toast != null) sb.AppendLine("-- toast: \"" + toast.Text + "\"");
            if (aPhone.LastError != null) sb.AppendLine("!! crash on the UI thread: " + aPhone.LastError.GetType().Name + ": " + aPhone.LastError.Message);
            return sb.ToString();
        }

        static string Label(View v)
        {
            var parts = new StringBuilder();
            string id = Phone.IdName(v);
            if (id != null) parts.Append('#').Append(id).Append(' ');
            string tag = v.Tag?.ToString();
            if (!string.IsNullOrEmpty(tag)) parts.Append('@').Append(tag).Append(' ');
            parts.Append(v.GetType().Name);
            if (v is CompoundButton cb) parts.Append(cb.Checked ? " [x]" : " [ ]");
            if (v is TextView t)
            {
                if (!string.IsNullOrEmpty(t.Text)) parts.Append(" \"").Append(t.Text.Replace("\n", "\\n")).Append('"');
                else if (!string.IsNullOrEmpty(t.Hint)) parts.Append(" hint=\"").Append(t.Hint).Append('"');
            }
            if (!v.Enabled) parts.Append(" (disabled)");
            if (v.ScaleX != 1) parts.Append(" scaleX=").Append(v.ScaleX.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
            if (v is ImageView iv && iv.ImageUrl != null) parts.Append(" src=").Append(iv.ImageUrl);
            else if (v is ImageView ir && ir.ImageResource != 0) parts.Append(" src=@").Append(Android.Content.Res.Resources.System.GetResourceEntryName(ir.ImageResource));
            return parts.ToString();
        }

        static bool IsPlainLayout(View v)
        {
            return v is ViewGroup && !(v is AdapterView) && !(v is Android.Webkit.WebView) && Phone.IdName(v) == null
                && string.IsNullOrEmpty(v.Tag?.ToString()) && !v.HasClickHandler;
        }

        static void DrawView(StringBuilder sb, View v, int aDepth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            string pad = new string(' ', aDepth * 2);
            int childDepth = aDepth;
            if (!IsPlainLayout(v) || aDepth == 0)
            {
                sb.Append(pad).AppendLine(Label(v));
                childDepth = aDepth + 1;
            }
            if (v is Android.Webkit.WebView web) { DrawWeb(sb, web, new string(' ', childDepth * 2)); return; }
            if (v is AdapterView list)
            {
                var items = list.GetItemViews();
                for (int i = 0; i < items.Count; i++)
                {
                    sb.Append(pad).Append("  [").Append(i).AppendLine("]");
                    DrawView(sb, items[i], childDepth + 1);
                }
                return;
            }
            if (v is ViewGroup g) for (int i = 0; i < g.ChildCount; i++) DrawView(sb, g.GetChildAt(i), childDepth);
        }

        static void DrawWeb(StringBuilder sb, Android.Webkit.WebView web, string pad)
        {
            sb.Append(pad).Append("page \"").Append(web.Title).Append("\" url=").AppendLine(web.Url ?? "(none)");
            if (web.Html != null)
            {
                var text = PageText(web.Html);
                if (text.Length > 0) sb.Append(pad).Append("| ").AppendLine(text.Length > 1500 ? text.Substring(0, 1500) + " ..." : text);
                foreach (Match m in Regex.Matches(web.Html, @"<a\b[^>]*href\s*=\s*[""']([^""']*)[""'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                    sb.Append(pad).Append("link \"").Append(PageText(m.Groups[2].Value)).Append("\" -> ").AppendLine(WebUtility.HtmlDecode(m.Groups[1].Value));
            }
            var scripts = web.Scripts;
            foreach (var s in scripts.Skip(Math.Max(0, scripts.Count - 3)))
                sb.Append(pad).Append("script: ").AppendLine(s.Length > 300 ? s.Substring(0, 300) + " ..." : s.Replace("\n", " "));
        }

        static string PageText(string aHtml)
        {
            var s = Regex.Replace(aHtml, @"<(script|style|head)\b.*?</\1>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            s = Regex.Replace(s, @"<[^>]+>", " ");
            s = WebUtility.HtmlDecode(s);
            return Regex.Replace(s, @"\s+", " ").Trim();
        }
    }
}
