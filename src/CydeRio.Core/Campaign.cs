/*
 * Holds a campaign's text, its dates as strings and its progress counts, all read from a JSON
 * token; the parameterless constructor leaves every property at its default.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;

namespace CydeRio.Core
{
    public class Campaign
    {
        /// <summary>
        /// Keeps the token given to the JToken constructor; null after the parameterless one.
        /// </summary>
        protected JToken mRawData;

        public string Name
        {
            get;
            set;
        }
        public string Icon { get; set; }

        public string Tease { get; set; }
        public string Description { get; set; }

        public string StartDate { get; set; }
        public string EndDate { get; set; }

        public string DateLiteralRange { get; set; }
        public string DateLiteralEnd { get; set; }
        public string DateLiteralUntil { get; set; }
        public string DateLiteralDateTime { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Total and Completed are counts read from "campaign_total" and "campaign_completed"; each
        /// stays 0 when its key is absent.
        /// </summary>
        public int Total { get; set; }

        public int Completed { get; set; }


        public Campaign()
        {

        }
        /// <summary>
        /// Every string field, dates included, is HTML-decoded, so an entity such as "&amp;amp;"
        /// becomes "&amp;". The integer fields are converted only when their key is present and
        /// otherwise stay 0.
        /// </summary>
        public Campaign (JToken aData) {
            mRawData = aData;
            Name = HttpUtility.HtmlDecode((string)aData["campaign_name"]);
            Icon = HttpUtility.HtmlDecode((string)aData["campaign_icon"]);
            Tease = HttpUtility.HtmlDecode((string)aData["campaign_tease"]);
            Description = HttpUtility.HtmlDecode((string)aData["campaign_description"]);
            StartDate = HttpUtility.HtmlDecode((string)aData["campaign_startdate"]);
            EndDate = HttpUtility.HtmlDecode((string)aData["campaign_enddate"]);
            DateLiteralRange = HttpUtility.HtmlDecode((string)aData["campaign_date_literal_range"]);
            DateLiteralEnd = HttpUtility.HtmlDecode((string)aData["campaign_date_literal_end"]);
            DateLiteralUntil = HttpUtility.HtmlDecode((string)aData["campaign_date_literal_until"]);
            DateLiteralDateTime = HttpUtility.HtmlDecode((string)aData["campaign_date_literal_datetime"]);


            // A present key whose text is not a whole number makes Convert.ToInt32 throw a
            // FormatException.
            if (aData["campaign_id"] != null)
            {
                Id = Convert.ToInt32((string)aData["campaign_id"]);
            }

            if (aData["campaign_completed"] != null)
            {
                Completed = Convert.ToInt32((string)aData["campaign_completed"]);
            }

            
            if (aData["campaign_total"] != null)
            { 
                Total = Convert.ToInt32((string)aData["campaign_total"]);
            }
            
            
        }
    }
}
