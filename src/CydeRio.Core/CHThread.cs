/*
 * Models a thread or comment read from a JSON token, with replies held as nested CHThread objects
 * in Children. The JToken constructor turns keyed string values into properties and recurses into
 * "children", and ToJsonString writes the same keys back through ChildrenToJsonString. Like and
 * Dislike change the local state at once and then call CydeRio_Services, or ask CydeRio_App for a
 * login first. Honor and CommentAdded only raise events.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace CydeRio.Core
{
    public class CHThread
    {

        /// <summary>
        /// The token passed to the JToken constructor, read back through RawData; it stays null for
        /// threads made with the parameterless constructor.
        /// </summary>
        [JsonIgnore]
        protected JToken mRawData;

        public int Id { get; set; }

        public int NumLikes { get; set; }

        public bool IsLiked { get; set; }

        public bool IsLast { get; set; }

        public bool Moderator { get; set; }


        public string Description { get; set; }

        public string Image { get; set; }

        public string Date { get; set; }

        public string DateAgo { get; set; }

        public int Link { get; set; }

        public int Type { get; set; }

        public int Filter { get; set; }

        public int Parent { get; set; }

        public int NumChildren { get; set; }

        public int Row { get; set; }

        public int Section { get; set; }

        public int ChildrenPage { get; set; }



        public List<CHThread> Children { get; set; }

        public User Author { get; set; }


        [JsonIgnore]
        public JToken RawData
        {
            get { return mRawData; }
        }

        /// <summary>
        /// Raised by CommentAdded. onHonored and onCommentHonored are raised by Honor, the latter
        /// with this thread as its argument.
        /// </summary>
        public event OnUserInput_Empty onCommentAdded;
        public event OnUserInput_Empty onHonored;
        public event OnUserInput_SelectCHThread onCommentHonored;

        /// <summary>
        /// Values arrive as strings and are converted. Convert.ToInt32 on a missing key gets null
        /// and gives 0, so NumLikes is 0 when "thread_likes" is absent. The guarded keys keep their
        /// defaults when absent, and Children is created even when there is no "children" key.
        /// </summary>
        public CHThread(JToken aData)
        {
            mRawData = aData;
            NumLikes = Convert.ToInt32((string)aData["thread_likes"]);
            Description = (string)aData["thread_description"];
            Date = (string)aData["thread_date"];
            DateAgo = (string)aData["thread_date_ago"];
            if (aData["is_liked"] != null)
            {
                // The flag arrives as a number in text, so it goes through an int first: "1" gives
                // true and "0" gives false.
                IsLiked = Convert.ToBoolean(Convert.ToInt32((string)aData["is_liked"]));
            }

            if (aData["thread_id"] != null)
            {
                Id = Convert.ToInt32((string)aData["thread_id"]);
            }

            if (aData["thread_type"] != null)
            {
                Type = Convert.ToInt32((string)aData["thread_type"]);
            }

            if (aData["thread_image"] != null)
            {
                Image = (string)aData["thread_image"];
            }

            if (aData["thread_link"] != null)
            {
                Link = Convert.ToInt32((string)aData["thread_link"]);
            }

            if (aData["thread_filter"] != null)
            {
                Filter = Convert.ToInt32((string)aData["thread_filter"]);
            }
            if (aData["thread_parent"] != null)
            {
                Parent = Convert.ToInt32((string)aData["thread_parent"]);
            }

            if (aData["thread_num_children"] != null)
            {
                NumChildren = Convert.ToInt32((string)aData["thread_num_children"]);
            }

            if (aData["user"] != null)
            {
                Author = new User(aData["user"]);
            }

            Children = new List<CHThread>();
            if (aData["children"] != null)
            {
               
                foreach (JToken iChild in aData["children"].Children())
                {
                    Children.Add(new CHThread(iChild));
                }

                // Stored in reverse of the JSON order: an array [a, b, c] ends up as [c, b, a].
                Children.Reverse();
            }
        }

        /// <summary>
        /// Builds a new local thread with an empty author and child list. The date is today as
        /// month, day and two-digit year in the current culture, and the relative date is "NOW".
        /// </summary>
        public CHThread()
        {
            Author = new User();
            Children = new List<CHThread>();
            Date = DateTime.Now.ToString("MM/dd/yy");
            DateAgo = "NOW";
        }

        /// <summary>
        /// Parent is 0 both for top-level threads and when the JSON had no "thread_parent" key, and
        /// either case counts as a parent.
        /// </summary>
        public bool IsParent()
        {
            return Parent == 0;
        }

        /// <summary>
        /// Lowers the count and clears IsLiked before the request is sent. Both callbacks are
        /// empty, so nothing changes locally afterward. Without a login it hands RequireLogin a
        /// callback that calls Dislike again.
        /// </summary>
        public void Dislike()
        {
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                NumLikes--;
                IsLiked = false;
                CydeRio_Services.INSTANCE.DislikeThread(Id, (string aString) => {

                }, (string aString) => {

                });
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(() => {
                    Dislike();
                });
            }
        }

        /// <summary>
        /// Mirror of Dislike: raises the count and sets IsLiked, then sends LikeThread, or hands
        /// RequireLogin a callback that calls Like again.
        /// </summary>
        public void Like()
        {
            if (CydeRio_App.INSTANCE.currentUser.IsLoggedIn())
            {
                NumLikes++;
                IsLiked = true;
                CydeRio_Services.INSTANCE.LikeThread(Id, (string aString) => {

                }, (string aString) => {

                });
            }
            else
            {
                CydeRio_App.INSTANCE.RequireLogin(() => {
                    Like();
                });
            }
        }

        /// <summary>
        /// Adds one to NumLikes with no service call and no change to IsLiked. It then raises
        /// onHonored and afterwards onCommentHonored.
        /// </summary>
        public void Honor() {
            NumLikes++;

            if (onHonored != null)
            {
                onHonored();
            }

            if (onCommentHonored != null)
            {
                onCommentHonored(this);
            }
        }

        public void CommentAdded ()
        {
            if (onCommentAdded != null)
            {
                onCommentAdded();
            }
        }
        
        /// <summary>
        /// Writes the keys the JToken constructor reads. Only the description passes through
        /// JsonConvert.ToString, which adds quotes and escapes. Other values sit between literal
        /// quotes as they are, and "is_liked" is a bare 1 or 0.
        /// </summary>
        public string ToJsonString()
        {
            return "{" +
                "\"thread_likes\":\"" + NumLikes.ToString() + "\"" +
                ", \"thread_description\":" + JsonConvert.ToString(Description) +
                ", \"thread_date\":\"" + Date + "\"" +
                ", \"thread_date_ago\":\"" + DateAgo + "\"" +
                ", \"is_liked\":" + (IsLiked ? "1" : "0") +
                ", \"thread_id\":\"" + Id.ToString() + "\"" +
                ", \"thread_type\":\"" + Type.ToString() + "\"" +
                ", \"thread_image\":\"" + Image + "\"" +
                ", \"thread_link\":\"" + Link.ToString() + "\"" +
                ", \"thread_filter\":\"" + Filter.ToString() + "\"" +
                ", \"thread_parent\":\"" + Parent.ToString() + "\"" +
                ", \"thread_num_children\":\"" + NumChildren.ToString() + "\"" +
                ", \"user\":" + Author.ToJson() +
                ", \"children\":" + ChildrenToJsonString() +
                "}";

        }

        /// <summary>
        /// Joins each child's JSON in list order, with a comma between items and none after the
        /// last; an empty list gives "[]".
        /// </summary>
        protected string ChildrenToJsonString()
        {
            string json = "[";
            for (int i = 0; i < Children.Count; i++)
            {
                json += Children[i].ToJsonString();
                if (i < Children.Count - 1)
                {
                    json += ",";
                }
            }
            json += "]";

            return json;
        }
    }
}
