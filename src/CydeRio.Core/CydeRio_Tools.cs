/*
 * Static Android helpers that move work onto the main looper thread, run JavaScript in a WebView
 * by that route, and convert strings to and from Base64 over their UTF-8 bytes. EvaluateJavascript
 * depends on RunOnUIThread for its thread hop; the two Base64 methods are independent of the rest.
 */
using System;
using System.Text;
using Android.OS;
using Android.Webkit;

namespace CydeRio.Core
{
    public static class CydeRio_Tools
    {
        /// <summary>
        /// These hold the page ids as ints: VIEW_MENU is FEATURED (1) and VIEW_ITERATOR is ROADMAP
        /// (11).
        /// </summary>
        public const int VIEW_MENU = (int)PageTypes.FEATURED;
        public const int VIEW_ITERATOR = (int)PageTypes.ROADMAP;

        // Runs the action on the main (UI) thread: at once when already on it, else posted to its looper.
        public static void RunOnUIThread(Action aAction)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                aAction();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(aAction);
            }
        }

        public static void EvaluateJavascript(string aScript, WebView aWebView)
        {
            if (aWebView == null)
            {
                return;
            }
            // A WebView must be called on the thread it was created on, so the call goes through
            // RunOnUIThread. On the main thread it runs before this method returns; from any other
            // thread it is posted and runs later. The null callback discards the script's result.
            RunOnUIThread(() =>
            {
                aWebView.EvaluateJavascript(aScript, null);
            });
        }

        public static string Base64Encode(string aPlain)
        {
            // A null input is treated as empty, which encodes to "".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(aPlain ?? ""));
        }

        public static string Base64Decode(string aEncoded)
        {
            // A null input decodes to "". Text that is not valid Base64 makes
            // Convert.FromBase64String throw FormatException, and that exception reaches the
            // caller.
            return Encoding.UTF8.GetString(Convert.FromBase64String(aEncoded ?? ""));
        }
    }
}
