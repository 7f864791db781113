// Stand-in for Android.Net.Uri (Mono.Android) over System.Uri.
using System;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string mText;
        readonly System.Uri mUri;

        Uri(string aText) { mText = aText; System.Uri.TryCreate(aText, UriKind.Absolute, out mUri); }

        /// <summary>
        /// Null gives an empty uri here, whereas Android's Uri.parse throws NullPointerException.
        /// </summary>
        public static Uri Parse(string aText) { return new Uri(aText ?? ""); }
        public static Uri FromFile(Java.IO.File aFile) { return new Uri("file://" + aFile.AbsolutePath); }

        public string Scheme { get { return mUri?.Scheme; } }
        public string Host { get { return mUri?.Host; } }
        public int Port { get { return mUri == null ? -1 : mUri.IsDefaultPort ? -1 : mUri.Port; } }
        public string Path { get { return mUri == null ? null : System.Uri.UnescapeDataString(mUri.AbsolutePath); } }
        public string Query { get { return mUri == null || mUri.Query.Length == 0 ? null : mUri.Query.Substring(1); } }

        public string GetQueryParameter(string aKey)
        {
            if (Query == null) return null;
            foreach (var pair in Query.Split('&'))
            {
                int eq = pair.IndexOf('=');
                string k = System.Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                if (k == aKey) return eq < 0 ? "" : System.Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }

        public override string ToString() { return mText; }
    }
}
