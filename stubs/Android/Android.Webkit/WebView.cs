// Stand-in for Android.Webkit.WebView (Mono.Android): keeps the page it was given and every
// script evaluated in it; it runs no JavaScript (it is a renderer).
using System.Collections.Generic;

namespace Android.Webkit
{
    public interface IValueCallback { void OnReceiveValue(Java.Lang.Object aValue); }

    public class WebView : Java.Lang.Object
    {
        public string Url { get; private set; }
        public string Html { get; private set; }
        public readonly List<string> Scripts = new List<string>();

        public virtual void LoadUrl(string aUrl)
        {
            if (aUrl != null && aUrl.StartsWith("javascript:")) Scripts.Add(aUrl.Substring("javascript:".Length));
            else { Url = aUrl; Html = null; }
        }

        public virtual void LoadDataWithBaseURL(string aBaseUrl, string aData, string aMimeType, string aEncoding, string aHistoryUrl)
        {
            Url = aBaseUrl; Html = aData;
        }

        public virtual void EvaluateJavascript(string aScript, IValueCallback aCallback) { Scripts.Add(aScript); }
    }
}
