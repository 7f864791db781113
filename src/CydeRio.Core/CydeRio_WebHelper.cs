/*
 * Assembles a whole page as one HTML string: a standard header and CSS, then each listed
 * stylesheet and script read from bundled assets and inlined, a head script, the body content, a
 * post script and footer script. Subclasses can override the virtual pieces. The static
 * RESET_LOCAL_CACHE is shared by all instances.
 */
using System.IO;

namespace CydeRio.Core
{
    // Builds the HTML page of a WebView from the bundled files under Assets/HTML.
    public class CydeRio_WebHelper
    {
        public static bool DEBUG;
        /// <summary>
        /// When true, the next GetStandardJs call emits a localStorage.clear() script and resets
        /// this flag, so only one built page clears storage.
        /// </summary>
        public static bool RESET_LOCAL_CACHE;

        /// <summary>
        /// Written into the body's class attribute as is; set it before calling GetHTML.
        /// </summary>
        public string bodyClasses = "";

        protected string[] mJsFiles;
        protected string[] mCssFiles;
        protected string mPreGlobalScript;
        protected string mPostGlobalScript;
        protected string mPageContent;

        public CydeRio_WebHelper(string[] jsFiles, string[] cssFiles, string preGlobalScript = "", string postGlobalScript = "", string pageContent = "")
        {
            // Null arrays and strings become empty, so GetHTML can loop and concatenate without
            // null checks.
            mJsFiles = jsFiles ?? new string[0];
            mCssFiles = cssFiles ?? new string[0];
            mPreGlobalScript = preGlobalScript ?? "";
            mPostGlobalScript = postGlobalScript ?? "";
            mPageContent = pageContent ?? "";
        }

        public virtual string GetHTML()
        {
            string output = "<!DOCTYPE html><html><head>" + GetStandardHeader() + GetStandardCss();
            foreach (string css in mCssFiles)
            {
                // A name such as "a.css" is read from Assets/HTML/a.css.
                output += "<style type='text/css'>" + FetchFile("HTML/" + css) + "</style>";
            }
            output += GetStandardJs();
            foreach (string js in mJsFiles)
            {
                output += "<script type='text/javascript'>" + FetchFile("HTML/" + js) + "</script>";
            }
            // mPreGlobalScript runs after all file scripts but before the body exists, while
            // mPostGlobalScript runs after the body content and can reach its elements.
            output += "<script type='text/javascript'>" + mPreGlobalScript + "</script></head>";
            output += "<body class='" + bodyClasses + "'>" + mPageContent;
            output += "<script type='text/javascript'>" + mPostGlobalScript + "</script>" + GetStandardFooterJs() + "</body></html>";
            return output;
        }

        public virtual string GetStandardHeader()
        {
            return "<meta charset='utf-8'/><meta name='viewport' content='width=device-width, initial-scale=1, user-scalable=no'/>";
        }

        public virtual string GetStandardJs()
        {
            if (!RESET_LOCAL_CACHE)
            {
                return "";
            }
            RESET_LOCAL_CACHE = false;
            return "<script type='text/javascript'>localStorage.clear();</script>";
        }

        public virtual string GetStandardFooterJs()
        {
            return "";
        }

        public virtual string GetStandardCss()
        {
            return "";
        }

        // Reads a bundled asset (the build copies src/Assets/** next to the app assembly); "" when missing.
        public virtual string FetchFile(string aAssetPath)
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(CydeRio_WebHelper).Assembly.Location), "Assets", aAssetPath);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
