/*
 * Builds one activity record from a JSON object whose fields arrive as strings. Numeric fields are
 * parsed with Convert.ToInt32 and display strings are HTML-decoded. An embedded user object is
 * parsed only when present, and the numeric type is also cast to the ACTIVITY_TYPE enum.
 */
using System;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class UserActivity
    {
        public int Id { get; set; }

        public string Date { get; set; }

        public User ActivityUser { get; set; }

        public string ActivityValueString { get; set; }

        public string ActivityTitleString { get; set; }

        public string Url { get; set; }

        public int Link { get; set; }

        public int Option { get; set; }

        public int Type { get; set; }

        public CydeRio_Defaults.ACTIVITY_TYPE ActivityType { get; set; }

        public int Value { get; set; }

        public UserActivity(JToken aData)
        {
            // Casting a missing key to string gives null, and Convert.ToInt32 of null returns 0,
            // so absent numeric fields become 0. Non-numeric text throws FormatException.
            Id = Convert.ToInt32((string)aData["activity_id"]);
            Link = Convert.ToInt32((string)aData["activity_link"]);
            Value = Convert.ToInt32((string)aData["activity_value"]);
            Type = Convert.ToInt32((string)aData["activity_type"]);
            Option = Convert.ToInt32((string)aData["activity_option"]);
            Url = (string)aData["activity_url"];
            Date = (string)aData["activity_date"];
            ActivityValueString = HttpUtility.HtmlDecode((string)aData["activity_value_string"]);
            ActivityTitleString = HttpUtility.HtmlDecode((string)aData["activity_title"]);

            // With no user key, ActivityUser stays null.
            if (aData["user"] != null)
                ActivityUser = new User(aData["user"]);

            // The cast does not validate, so an unknown type number gives an enum value with no
            // named member.
            ActivityType = (CydeRio_Defaults.ACTIVITY_TYPE)Type;
        }
    }
}
