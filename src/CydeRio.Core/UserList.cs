/*
 * Represents a user list parsed from a JSON object, and keeps the raw token. Name and description
 * are HTML-decoded. The numeric and boolean fields are parsed only when their key exists, so
 * missing keys leave 0 or false, and coordinates are read with the invariant culture. The users
 * array, if present, becomes User objects. The JSON constructor always creates Users, while the
 * parameterless one leaves every property at its default and Users null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class UserList
    {
        /// <summary>
        /// Left out of JSON serialization; only the typed properties are written.
        /// </summary>
        [JsonIgnore]
        protected JToken mRawData;

        public int Id { get; set; }

        public int MaxUsers { get; set; }

        public int NumUsers { get; set; }

        public int UserLevel { get; set; }

        public bool IsJoined { get; set; }

        public bool IsManager { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }

        public string Image { get; set; }

        public string Date { get; set; }

        public List<User> Users { get; set;}

        public double Lat { get; set; }

        public double Long { get; set; }

        [JsonIgnore]
        public JToken RawData
        {
            get
            {
                return mRawData;
            }
        }


        public UserList()
        {
        }

        public UserList(JToken aData)
        {
            // Exposed unchanged through RawData.
            mRawData = aData;
            Name = HttpUtility.HtmlDecode((string)aData["list_name"]);
            Image = (string)aData["list_image"];
            Code = (string)aData["list_code"];
            Description = HttpUtility.HtmlDecode((string)aData["list_description"]);
            Date = (string)aData["list_startdate"];

            if (aData["list_id"] != null)
                Id = Convert.ToInt32((string)aData["list_id"]);

            if (aData["list_max"] != null)
                MaxUsers = Convert.ToInt32((string)aData["list_max"]);

            if (aData["list_lat"] != null)
                Lat = Convert.ToDouble((string)aData["list_lat"], CultureInfo.InvariantCulture);

            if (aData["list_long"] != null)
                Long = Convert.ToDouble((string)aData["list_long"], CultureInfo.InvariantCulture);

            if (aData["num_users"] != null)
                NumUsers = Convert.ToInt32((string)aData["num_users"]);

            if (aData["user_level"] != null)
                UserLevel = Convert.ToInt32((string)aData["user_level"]);

            if (aData["user_joined"] != null)
                IsJoined = Convert.ToBoolean((string)aData["user_joined"]);

            if (aData["user_is_manager"] != null)
                IsManager = Convert.ToBoolean((string)aData["user_is_manager"]);

            // Created before the array check, so Users is an empty list when the key is absent.
            Users = new List<User>();

            if (aData["users"] != null)
            {
                // Each element of the users array becomes one User, in array order.
                foreach (JToken userData in aData["users"].Children())
                {
                    Users.Add(new User(userData));
                }
            }

            
        }
    }

}
