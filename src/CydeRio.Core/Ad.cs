/*
 * Holds one ad's id, wide image and link, filled from a JSON token; a null token leaves every
 * value at its default.
 */
using System;

using Newtonsoft.Json.Linq;



namespace CydeRio.Core
{
	public class Ad
	{

		// Data
		public int Id { get; set; }
		public string WideImage { get; set; }
		public string Link { get; set; }

		// Photo
		public event OnUserInput_Empty onPhotoUpdated;
	
		// Constructor
		//------------------------------
		public Ad ()
		{

		}

		  public Ad (JToken aData){

			if(aData != null){
				// Id stays 0 when ad_id is absent.
				if(aData["ad_id"] != null) Id =  System.Convert.ToInt32((string)aData["ad_id"]);
				WideImage = (string)aData["ad_wide"];
				Link = (string)aData["ad_link"];
			}
			
		}

	}
}
