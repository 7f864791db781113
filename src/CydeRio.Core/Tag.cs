/*
 * Converts a tag between its JSON record and a typed object. The JToken constructor reads
 * string-encoded fields and keeps the source token available through RawData. ToJson writes the
 * fields back under the same keys.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class Tag
	{
		[JsonIgnore]
		protected JToken mRawData;

		public int Id { get; set; }
		public int Type { get; set; }
		public int ContentId { get; set; }
		public string Name { get; set; }
		public string Image { get; set; }
		public bool Preferred { get; set; }
		[JsonIgnore]
		public JToken RawData { get { return mRawData; } }

		public Tag()
		{
		}

		/// <summary>
		/// ToJson builds a new object from the current properties instead of returning RawData, so
		/// it reflects changes made after parsing. Numbers and Preferred are written as JSON
		/// numbers and a boolean, not as strings.
		/// </summary>
		public virtual JToken ToJson()
		{
			JToken t = JToken.Parse ("{}");
			t ["tag_id"] = Id;
			t ["tag_name"] = Name;
			t ["tag_image"] = Image;
			t ["content_id"] = ContentId;
			t ["tag_type"] = Type;
			t ["tag_image"] = Image;
			t ["tag_preferred"] = Preferred;
			return t;
		}

		public Tag(JToken aData)
		{
		    mRawData = aData;
            Name = System.Web.HttpUtility.HtmlDecode((string)aData["tag_name"]);
			Image = (string)aData["tag_image"];

			if (aData["tag_id"] != null)
			{
			    Id = System.Convert.ToInt32((string)aData["tag_id"]);
			}

		    if (aData["tag_type"] != null)
		    {
		        Type = System.Convert.ToInt32((string)aData["tag_type"]);
		    }

		    if (aData["tag_preferred"] != null)
		    {
		        // Unlike the Convert calls, bool.Parse throws on a JSON null value as well as on
		        // any text other than true or false.
		        Preferred = bool.Parse((string)aData["tag_preferred"]);
		    }

		    if (aData["content_id"] != null)
		    {
		        ContentId = System.Convert.ToInt32((string)aData["content_id"]);
		    }
		}
	}
}
