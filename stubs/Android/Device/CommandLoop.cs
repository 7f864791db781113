// Stand-in for the person at the phone (StandIn.Device): a command loop over text (stdin/stdout)
// calling the Phone's input methods; after each input it prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace StandIn.Device
{
    public static class CommandLoop
    {
        public const string Help =
@"commands (a target is an id name, #id, @tag, or a view's text; quote text with spaces: ""like this""):
  screen                      draw the screen
  tap <target>                tap a view
  type <target> <text>        type text into a field (replaces its text)
  enter <target>              press the keyboard's action key (Search, Done) in a text field
  pull <target>               pull a list down to refresh it
  swipe <target> [left|right] swipe a view pager a page: left (default) to the next page, right to the previous
  item <list|-> <pos|text>    tap a list item by position or by text it shows (- = first list)
  back                        the back key
  dialog <button|item>        tap a button or item of the top dialog
  open <url> [webview]        open a URL in the shown web view (its WebViewClient may take it)
  push <message> [json]       a push message arrives, with optional custom data JSON
  notification [id]           tap a notification (the newest by default)
  alarms                      run the alarms that are due now
  boot                        the phone restarts (BOOT_COMPLETED receivers)
  shake                       shake the phone
  home | app                  go to the home screen | open the app again
  media <path|cancel>         the next photo taken or picked is this file (or cancelled)
  answer <path|cancel>        answer the outside activity waiting for a result
  toasts                      every toast shown
  wait <ms>                   wait, then draw the screen
  help | quit";

        /// <summary>Reads commands until end of input or quit; writes the screen after each input.</summary>
        public static void Run(this Phone aPhone, TextReader aIn, TextWriter aOut)
        {
            aPhone.Settle();
            aOut.WriteLine(aPhone.Screen());
            aOut.Write("> "); aOut.Flush();
            string line;
            while ((line = aIn.ReadLine()) != null)
            {
                var args = Split(line);
                if (args.Count == 0) { aOut.Write("> "); aOut.Flush(); continue; }
                string cmd = args[0].ToLowerInvariant();
                if (cmd == "quit" || cmd == "exit") break;
                try
                {
                    bool draw = Execute(aPhone, cmd, args, aOut);
                    if (draw) { aPhone.Settle(); aOut.WriteLine(aPhone.Screen()); }
                }
                catch (Exception e)
                {
                    aOut.WriteLine("error: " + e.Message);
                }
                aOut.Write("> "); aOut.Flush();
            }
        }

        static string Arg(List<string> a, int i) { if (i >= a.Count) throw new ArgumentException("missing argument; see help"); return a[i]; }
        static string Opt(List<string> a, int i) { return i < a.Count ? a[i] : null; }

        static bool Execute(Phone p, string cmd, List<string> a, TextWriter aOut)
        {
            switch (cmd)
            {
                case "help": aOut.WriteLine(Help); return false;
                case "screen": return true;
                case "tap": p.Tap(Arg(a, 1)); return true;
                case "type": p.Type(Arg(a, 1), string.Join(" ", a.GetRange(2, Math.Max(0, a.Count - 2)))); return true;
                case "item":
                    {
                        string list = Arg(a, 1) == "-" ? null : a[1];
                        if (int.TryParse(Arg(a, 2), out int pos)) p.TapItem(list, pos); else p.TapItem(list, a[2]);
                        return true;
                    }
                case "enter": p.Enter(Arg(a, 1)); return true;
                case "pull": p.Pull(Arg(a, 1)); return true;
                case "swipe": p.Swipe(Arg(a, 1), Opt(a, 2) == "right"); return true;
                case "back": p.Back(); return true;
                case "dialog": p.TapDialog(string.Join(" ", a.GetRange(1, a.Count - 1))); return true;
                case "open": p.OpenUrl(Arg(a, 1), Opt(a, 2)); return true;
                case "push": p.Push(Arg(a, 1), Opt(a, 2)); return true;
                case "notification": p.OpenNotification(a.Count > 1 ? int.Parse(a[1]) : (int?)null); return true;
                case "alarms": aOut.WriteLine(p.RunDueAlarms() + " alarm(s) fired"); return true;
                case "boot": p.Boot(); return true;
                case "shake": p.Shake(); return true;
                case "home": p.Home(); return true;
                case "app": p.OpenApp(); return true;
                case "media": p.QueueMedia(Arg(a, 1) == "cancel" ? null : a[1]); return false;
                case "answer": p.AnswerActivity(Arg(a, 1) == "cancel" ? null : a[1]); return true;
                case "toasts": foreach (var t in p.Toasts) aOut.WriteLine("toast: " + t); return false;
                case "wait": System.Threading.Thread.Sleep(int.Parse(Arg(a, 1))); return true;
                default: aOut.WriteLine("unknown command \"" + cmd + "\"; type help"); return false;
            }
        }

        static List<string> Split(string aLine)
        {
            var result = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < aLine.Length; i++)
            {
                char c = aLine[i];
                // a quote opens only at the start of an argument and closes only at its end; others are kept
                if (c == '"' && (quoted ? i + 1 == aLine.Length || char.IsWhiteSpace(aLine[i + 1]) : !any)) { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(c) && !quoted) { if (any) result.Add(cur.ToString()); cur.Clear(); any = false; }
                else { cur.Append(c); any = true; }
            }
            if (any) result.Add(cur.ToString());
            return result;
        }
    }
}
