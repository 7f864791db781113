/*
 * Extends the helper that builds HTML pages. Extra project scripts and styles are inlined after
 * the base ones, and a script-tagging snippet loaded from an external service is added after the
 * base footer scripts. The Commitment class turns one commitment JSON object from the API into
 * typed fields and an author.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class Custom_WebHelper : CydeRio_WebHelper
    {
        public Custom_WebHelper(string[] jsFiles, string[] cssFiles, string preGlobalScript = "", string postGlobalScript = "", string pageContent = "") : base(jsFiles, cssFiles, preGlobalScript, postGlobalScript, pageContent)
        {

        }

        public string GetRefTagger()
        {
            // Sets the tagger's settings object first, then inserts the loader script tag ahead of
            // the page's first script.
            return "<script>var refTagger={settings:{bibleVersion:'NIV', tagChapters:true, roundCorners:true, socialSharing:[], noSearchClassNames: ['webviewtitle'] ,customStyle:{heading:{backgroundColor:'#0db1ed',color:'#ffffff'}}}};(function(d,t){var g=d.createElement(t),s=d.getElementsByTagName(t)[0];g.src='https://api.reftagger.com/v2/RefTagger.js';s.parentNode.insertBefore(g,s)}(document,'script'));</script>";
        }


        public override string GetStandardHeader()
        {
            return base.GetStandardHeader();
        }

        public override string GetStandardJs()
        {
            string output = base.GetStandardJs();
            // The files are inlined into one script block in this order, so later files can use
            // what earlier ones define.
            output = output + "<script type='text/javascript'>" + this.FetchFile("HTML/progressbar.min.js") + this.FetchFile("HTML/Project.js") + this.FetchFile("HTML/TimerClock.js") + this.FetchFile("HTML/TweenLite.min.js") + "</script>";
            return output;
        }

        public override string GetStandardFooterJs()
        {
            // Appended after the base footer scripts.
            return base.GetStandardFooterJs() + GetRefTagger();
        }

        public override string GetStandardCss()
        {
            string output = base.GetStandardCss();
            // The project styles come after the base CSS, so they win where the selectors match
            // equally.
            output = output + "<style type='text/css'>" + this.FetchFile("HTML/Project.css") + this.FetchFile("HTML/TimerClock.css") + "</style>";
            return output;
        }
    }

    /// <summary>
    /// A commitment parsed from an API object. Missing number fields stay 0.
    /// </summary>
    public class Commitment
    {
        public Content Module { get; set; }
        public User Author { get; set; }
        public int Id { get; set; }
        public int ContentId { get; set; }
        public int Status { get; set; }
        public string Description { get; set; }

        public Commitment(JToken aData)
        {
            // HTML entities in the description are decoded; for example, "&amp;" becomes "&".
            this.Description = System.Web.HttpUtility.HtmlDecode((string)aData["commitment_description"]);
            if (aData["commitment_id"] != null)
            {
                // Numbers arrive as strings; Convert.ToInt32 throws on text that is not numeric.
                this.Id = Convert.ToInt32((string)aData["commitment_id"]);
            }
            if (aData["commitment_content"] != null)
            {
                this.ContentId = Convert.ToInt32((string)aData["commitment_content"]);
            }
            if (aData["commitment_status"] != null)
            {
                this.Status = Convert.ToInt32((string)aData["commitment_status"]);
            }
            // The author is read from the same JSON object as the commitment.
            this.Author = new User(aData);
        }

        public static List<Commitment> GetCommitmentList(JToken response)
        {
            List<Commitment> output = new List<Commitment>();
            // A null response gives an empty list.
            if (response != null)
            {
                foreach (JToken item in response.Children())
                {
                    output.Add(new Commitment(item));
                }
            }
            return output;
        }
    }
}
