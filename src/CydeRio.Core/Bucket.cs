/*
 * Builds a named bucket from a JSON token, HTML-decoding its name and display text and reading its
 * ids when present.
 */
using System;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
	public class Bucket
	{
		
		// Data
		//------------------------------
		public string Name { get; set; }
		public string Display { get; set; }
		public int Id { get; set; }
		public int ContentId { get; set; }

		// Constructor
		//------------------------------
		public Bucket()
		{

		}

		public Bucket (JToken aData)
		{

			Name = System.Web.HttpUtility.HtmlDecode((string)aData["bucket_name"]);
			Display = System.Web.HttpUtility.HtmlDecode((string)aData["bucket_display"]);
			// A missing or empty display text falls back to the name, so Display is null or empty
			// only when Name is.
			if(Display == null || Display == ""){
				Display = Name;
			}
			if(aData["bucket_id"] != null){
				Id = System.Convert.ToInt32((string)aData["bucket_id"]);
			}
			if(aData["content_id"] != null){
				ContentId = System.Convert.ToInt32((string)aData["content_id"]);
			}

		}
	}
}
