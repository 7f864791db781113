/*
 * Builds a store entry from one JSON record by converting string-encoded numbers, copying text
 * fields and HTML-decoding the description. STOREITEMTYPE names the codes 1 to 3, but Type is
 * stored as a plain int and is not checked against them.
 */
using System;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class StoreItem
    {
        public enum STOREITEMTYPE
        {
            RESOURCE = 1,
            EXTERNAL = 2,
            DOWNLOADABLE = 3
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string DateStart { get; set; }
        public string DateEnd { get; set; }
        public string ExpiresIn { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public string File { get; set; }
        public string Url { get; set; }
        public int Type { get; set; }
        public int Link { get; set; }
        public int NumCoins { get; set; }
        public int MinLevel { get; set; }
        public bool UserPurchased { get; set; }
        public string Action { get; set; }
        public string ActionRepeat { get; set; }
        public string ActionPurchased { get; set; }
        public string SubTextPurchased { get; set; }

        public StoreItem( JToken aData) {
            // These numeric fields have no presence check. A missing key or JSON null gives 0
            // through Convert.ToInt32, while non-numeric text throws FormatException and aborts
            // construction.
            Id = System.Convert.ToInt32((string)aData["store_id"]);
			Link = System.Convert.ToInt32((string)aData["store_link"]);
			Type = System.Convert.ToInt32((string)aData["store_type"]);
			NumCoins = System.Convert.ToInt32((string)aData["store_coins"]);
			MinLevel = System.Convert.ToInt32((string)aData["store_min_level"]);
			Name = (string)aData["store_name"];
			DateStart = (string)aData["store_release_date"];
			DateEnd = (string)aData["store_end_date"];
			ExpiresIn = (string)aData["expires_in"];
			Icon = (string)aData["store_icon"];
			// Url is read from the "url_url" key, not from a store_ prefixed one.
			Url = (string)aData["url_url"];
			File = (string)aData["store_file"];
			Action = (string)aData["store_action"];
			ActionRepeat = (string)aData["store_actionrepeat"];
			ActionPurchased = (string)aData["store_actionpurchased"];
			SubTextPurchased = (string)aData["store_subtextpurchased"];
            
            System.Console.WriteLine("LINKY!!" + Link + " : " + (string)aData["store_link"]) ;

			Description = System.Web.HttpUtility.HtmlDecode((string)aData["store_description"]);
            
            // UserPurchased stays false when the key is absent. When the key is present its text
            // must be "true" or "false" in any case, or Convert.ToBoolean throws.
            if (aData["user_purchased"] != null)
			{
				UserPurchased = System.Convert.ToBoolean((string)aData["user_purchased"]);
			}
        }
    }
   
}
