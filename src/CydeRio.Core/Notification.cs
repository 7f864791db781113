/*
 * Maps one notification JSON record to a plain object, HTML-decoding the title and URL and
 * converting string-encoded numbers and the read flag.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class Notification
	{
		public int Id { get; set; }
		public int Type { get; set; }
		public int Link {get;set;}
		public bool IsViewed { get; set; }
		public string Date { get; set; }
		public string Title { get; set; }
		public string Url {get;set;}

        public Notification(JToken aData)
        {
            // Link and Type have no presence check. A missing key casts to null, which
            // Convert.ToInt32 maps to 0.
            Link = System.Convert.ToInt32((string)aData["notification_link"]);
			Type = System.Convert.ToInt32((string)aData["notification_type"]);
            Title = System.Web.HttpUtility.HtmlDecode((string)aData["notification_title"]);
			Url = System.Web.HttpUtility.HtmlDecode((string)aData["notification_url"]);
			Date = (string)aData["notification_date"];

            if (aData["notification_is_read"] != null)
			{
				IsViewed = System.Convert.ToBoolean((string)aData["notification_is_read"]);
			}

            // Id stays 0 when the key is absent.
            if (aData["notification_id"] != null)
                Id = System.Convert.ToInt32((string)aData["notification_id"]);
        }

		public Notification(){
		}
	}
}
