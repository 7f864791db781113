/*
 * Represents a content item parsed from a JSON token and builds its nested objects along the way.
 * These include tags, buckets, threads, actions, an attached campaign and an author. Children,
 * parents, keyword-related items and a partner are further Content items parsed the same way. The
 * rest of the class answers lookups over those lists and over the raw MetaData token, such as
 * first match by id or type, or comma-joined tag and bucket names. SetRawActionComplete is the one
 * method that writes, and it writes into the raw JSON rather than the parsed actions.
 */
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Java.Sql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;

namespace CydeRio.Core
{
    public class Content
    {

        /// <summary>
        /// The token given to the JToken constructor. RawData exposes it and SetRawActionComplete
        /// edits it in place; it is null after the parameterless constructor.
        /// </summary>
        [JsonIgnore]
        protected JToken mRawData;

        public int Id { get; set; }

        public bool Active {
            get;set;
        }

        public int NumViews { get; set; }

        public int NumResponses { get; set; }

        public int ChildId { get; set; }

        public string Name { get; set; }

        public string Grouping { get; set; }

        public string Description { get; set; }
        public string Image { get; set; }

        public string Slug { get; set; }

        public string Icon { get; set; }
        public string ItemName { get; set; }

        public string ItemImage { get; set; }

        public string StringOption1 { get; set; }

        public string StringOption2{ get; set; }

        public string StringOption3 { get; set; }

        public int IntOption1 { get; set; }

        public string SocialDescription { get; set; }

        public string Date { get; set; }
        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
        public string DateLiteralReleased { get; set; }
        public string DateLiteralRange { get; set; }
        public string DateLiteralEnd { get; set; }
        public string DateLiteralUntil { get; set; }
        public string DateLiteralDateTime { get; set; }

        public double Lat { get; set; }
        public double Long { get; set; }
        public double Distance { get; set; }

        public List<Content> Children { get; set; }

        public List<Content> Parents { get; set; }

        public List<Content> RelatedByKeyword { get; set; }

        public List<UserAction> Actions { get; set; }

        public List<Tag> Tags { get; set; }

        public List<Bucket> Buckets { get; set; }

        public List<CHThread> Threads { get; set; }

        public User Author { get; set; }

        public Content Partner { get; set; }

        public Campaign AttachedCampaign { get; set; }

        /// <summary>
        /// The "meta_data" token as received, not parsed further. The metadata lookups below
        /// iterate it and read a "metadata_key" from each entry.
        /// </summary>
        public JToken MetaData { get; set; }

        public bool Commented { get; set; }

        public bool Featured { get; set; }

        public bool SubFeatured { get; set; }

        public bool IncludeHeader { get; set; }

        public string Privacy
        {
            get;set;
        }

        [JsonIgnore]
        public JToken RawData {
            get { return mRawData; }
        }

        /// <summary>
        /// Leaves every list and reference null, so the tag, bucket and action helpers below need
        /// those lists set before use.
        /// </summary>
        public Content()
        {

        }

        /// <summary>
        /// Missing keys leave defaults: strings become null, numbers 0 and flags false. The list
        /// properties are created empty so the helpers can loop over them.
        /// </summary>
        public Content(JToken aData)
        {
            mRawData = aData;
            // A missing or empty name becomes "" rather than null. Only the name, social
            // description and description are HTML-decoded; other text is stored as received.
            if (aData["content_name"] != null
                && (string)aData["content_name"] != "")
            {
                Name = HttpUtility.HtmlDecode((string)aData["content_name"]);
            }
            else {
                Name = "";
            }
           
            Image = (string)aData["content_image"];
            Icon = (string)aData["content_icon"];
            Slug = (string)aData["content_slug"];

            if (aData["bucket_group"] != null)
            {
                Grouping = (string)aData["bucket_group"];
            }

            StringOption1 = (string)aData["content_stringoption1"];
            StringOption2 = (string)aData["content_stringoption2"];
            StringOption3 = (string)aData["content_stringoption3"];
            
            if (aData["content_intoption1"] != null)
            {
                IntOption1 = Convert.ToInt32((string)aData["content_intoption1"]);
            }

            SocialDescription = HttpUtility.HtmlDecode((string)aData["content_social_description"]);
            Description = HttpUtility.HtmlDecode((string)aData["content_description"]);
            Date = (string)aData["content_date"];
            DateLiteralReleased = (string)aData["content_date_literal_released"];
            DateLiteralRange = (string)aData["content_date_literal_range"];
            DateLiteralEnd = (string)aData["content_date_literal_end"];
            DateLiteralUntil = (string)aData["content_date_literal_until"];
            DateLiteralDateTime = (string)aData["content_date_literal_datetime"];
            
            if (aData["content_active"] != null)
            {
                // Convert.ToBoolean on a string accepts only "True" or "False" in any letter case,
                // and text such as "1" throws a FormatException. The same holds for the two
                // featured flags below.
                Active = Convert.ToBoolean((string)aData["content_active"]);
            }

            // Both dates must match this pattern exactly in the invariant culture, with a 24-hour
            // clock. A missing key or any other layout makes TryParseExact fail, and the property
            // then holds DateTime.MinValue.
            var dateTimeFormat = "yyyy-MM-dd HH:mm:ss";
            DateTime parsedDateStart = new DateTime();
            DateTime parsedDateEnd = new DateTime();
            DateTime.TryParseExact((string)aData["content_date_start"], dateTimeFormat, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDateStart);
            DateTime.TryParseExact((string)aData["content_date_end"], dateTimeFormat, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDateEnd);
            DateEnd = parsedDateEnd;
            DateStart = parsedDateStart;

            if (aData["user_commented"] != null)
            {
                // Unlike the flags read with Convert.ToBoolean, this one is true only for the
                // exact text "1"; any other value gives false.
                Commented = (string)aData["user_commented"] == "1";
            }
            
            if (aData["content_featured"] != null)
            {
                Featured = Convert.ToBoolean((string)aData["content_featured"]);
            }

            if (aData["content_featured_alt"] != null)
            {
                SubFeatured = Convert.ToBoolean((string)aData["content_featured_alt"]);
            }

            if (aData["content_private"] != null)
            {
                Privacy = (string)aData["content_private"];
            }


            if (aData["content_id"] != null)
            {
                Id = Convert.ToInt32((string)aData["content_id"]);
            }

            if (aData["content_num_views"] != null)
            {
                NumViews = Convert.ToInt32((string)aData["content_num_views"]);
            }

            if (aData["child_id"] != null)
            {
                ChildId = Convert.ToInt32((string)aData["child_id"]);
            }


            if (aData["content_num_responses"] != null)
            {
                NumResponses = Convert.ToInt32((string)aData["content_num_responses"]);
            }

            if (aData["content_lat"] != null)
            {
                // Parsed in the invariant culture, so "." is always the decimal separator: "-22.9"
                // gives -22.9 whatever the device locale.
                Lat = Convert.ToDouble((string)aData["content_lat"], CultureInfo.InvariantCulture);
            }

            if (aData["content_long"] != null)
            {
                Long = Convert.ToDouble((string)aData["content_long"], CultureInfo.InvariantCulture);
            }

            if (aData["distance"] != null)
            {
                Distance = Convert.ToDouble((string)aData["distance"], CultureInfo.InvariantCulture);
            }

            // Each list starts empty before its key is checked, so these seven list properties are
            // never null after this constructor.
            Tags = new List<Tag>();
            if (aData["tags"] != null)
            {
                foreach (JToken iTag in aData["tags"].Children()) {
                    Tags.Add(new Tag(iTag));
                }
            }

            Buckets = new List<Bucket>();
            if (aData["buckets"] != null) {
                foreach (JToken iBucket in aData["buckets"].Children()) {
                    Buckets.Add(new Bucket(iBucket));
                }
            }

            Threads = new List<CHThread>();
            if (aData["threads"] != null) {
                foreach (JToken iThread in aData["threads"].Children())
                {
                    Threads.Add(new CHThread(iThread));
                }
            }

            RelatedByKeyword = new List<Content>();
            if (aData["related_keyword"] != null) {
                foreach (JToken iRelated in aData["related_keyword"].Children())
                {
                    // Related, child, parent and partner items are full Content objects built by
                    // this same constructor, so each nesting level parses its own nested lists
                    // too.
                    RelatedByKeyword.Add(new Content(iRelated));
                }
            }


            Actions = new List<UserAction>();
            // HasValues skips an empty array as well as a missing key. The attached campaign,
            // author and partner use the same test and otherwise stay null.
            if (aData["actions"] != null && aData["actions"].HasValues) {

                foreach (JToken iAction in aData["actions"].Children())
                {
                    Actions.Add(new UserAction(iAction));
                }
            }

            if (aData["attached_campaign"] != null && aData["attached_campaign"].HasValues) {
                AttachedCampaign = new Campaign(aData["attached_campaign"]);
            }

            Children = new List<Content>();
            if (aData["children"] != null)
            {
                foreach (JToken iChild in aData["children"].Children())
                {
                    Children.Add(new Content(iChild));
                }
            }

            Parents = new List<Content>();
            if (aData["parents"] != null)
            {
                foreach (JToken iChild in aData["parents"].Children())
                {
                    Parents.Add(new Content(iChild));
                }
            }

            MetaData = aData["meta_data"];

            if (aData["author"] != null && aData["author"].HasValues) {
                Author = new User(aData["author"]);
            }

            if (aData["partner"] != null && aData["partner"].HasValues) {
                Partner = new Content(aData["partner"]);
            }
        }

        /// <summary>
        /// Changes the raw JSON, not the UserAction objects. Each entry in the raw "actions" array
        /// whose "action_id" text equals aActionId gets "user_completed" set to "1" or "0". Its
        /// "total_completed" is copied from the parsed action with that id, so update that action's
        /// TotalCompleted before calling this. The raw "actions" must be a JArray.
        /// </summary>
        public void SetRawActionComplete (int aActionId, bool aValue) {
            JArray actions =
            (JArray)mRawData["actions"];

            for (int i = 0; i < actions.Count; i++)
            {
                // Compared as text: an id of 7 matches the string "7" but not "07".
                if ((string)actions[i]["action_id"] == aActionId.ToString())
                {
                    if (aValue)
                    {
                        actions[i]["user_completed"] = "1";
                    }
                    else {
                        actions[i]["user_completed"] = "0";
                    }

                    actions[i]["total_completed"] = GetActionById(aActionId).TotalCompleted;
                }
            }
        }

        /// <summary>
        /// Names of tags with the given type, in tag order; an empty list when none match.
        /// </summary>
        public List<string> TagsOfTypeToStringList(int aType) {
            List<string> toReturn = new List<string>();
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Type == aType) {
                    toReturn.Add(Tags[i].Name);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Returns the first tag image that is not the empty string, or null when there is none.
        /// </summary>
        public string GetFirstTagImage () {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Image != "")
                {
                    return Tags[i].Image;
                }
            }
            return null;
        }

        /// <summary>
        /// Name of the first tag of the given type, or null when no tag has it.
        /// </summary>
        public string GetFirstTagNameOfType(int aTagType)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Type == aTagType)
                {
                    return Tags[i].Name;
                }
            }
            return null;
        }

        /// <summary>
        /// Names of all tags in list order, with no filtering.
        /// </summary>
        public List<string> TagsToStringList ()
        {
            List<string> toReturn = new List<string>();
            for (int i = 0; i < Tags.Count; i++)
            {
                toReturn.Add(Tags[i].Name);
            }
            return toReturn;
        }

        public List<string> BucketsToStringList()
        {
            List<string> toReturn = new List<string>();
            for (int i = 0; i < Buckets.Count; i++)
            {
                toReturn.Add(Buckets[i].Name);
            }
            return toReturn;
        }

        /// <summary>
        /// Bucket names joined with a comma and no space, such as "A,B"; no buckets give an empty
        /// string.
        /// </summary>
        public string BucketsToString() {
            return string.Join(",", BucketsToStringList().ToArray());
        }

        public string TagsOfTypeToString(int aType) {
            return string.Join(",", (TagsOfTypeToStringList(aType).ToArray()));
        }

        public string TagsToString () {
            return string.Join(",", (TagsToStringList().ToArray()));
        }
        /// <summary>
        /// Same as TagsToString but with a space after each comma: tags A and B give "A, B" instead
        /// of "A,B".
        /// </summary>
        public string TagsToStringWithSpacing()
        {
            return string.Join(", ", (TagsToStringList().ToArray()));
        }

        /// <summary>
        /// Keeps tags whose type is any of the listed types, in tag order rather than grouped by
        /// type. For tags of types 1, 2 and 1 with types {1}, it gives the first and third names.
        /// </summary>
        public string TagsToStringWithSpacingOfTypes(List<int> types)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < Tags.Count; i++)
            {
                if (types.Contains(Tags[i].Type)) {
                    list.Add(Tags[i].Name);
                }
            }

            return string.Join(", ", (list.ToArray()));
        }

        /// <summary>
        /// The int overloads differ only in separator: this one joins with ", ", while
        /// TagsToString(int) joins with "," just as TagsOfTypeToString does.
        /// </summary>
        public string TagsToStringWithSpacing(int aType)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Type == aType) {
                    list.Add(Tags[i].Name);
                }
            }

            return string.Join(", ", (list.ToArray()));
        }

        public string TagsToString (int aType) {
            List<string> list = new List<string>();
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Type == aType) {
                    list.Add(Tags[i].Name);
                }
            }
            return string.Join (",", (list.ToArray()));
        }


        /// <summary>
        /// Linear search returning the first action with that id, or null. SetRawActionComplete
        /// relies on it for the total it copies.
        /// </summary>
        public UserAction GetActionById(int aId)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                if (Actions[i].Id == aId)
                {
                    return Actions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// First action whose ActionType matches, or null.
        /// </summary>
        public UserAction GetActionByType(int aType)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                if (Actions[i].ActionType == aType)
                {
                    return Actions[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same search as GetActionById, returning only whether a match exists.
        /// </summary>
        public bool ContainsActionId(int aId)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                if (Actions[i].Id == aId)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// int.TryParse sets key to 0 when the text is missing or not a number, so such an entry
        /// counts as key 0. Only an entry whose key really parses to -1 is skipped.
        /// </summary>
        public bool ContainsMetaDataKey(int aKey)
        {
            foreach (JToken iMetaData in MetaData)
            {
                int key = -1;
                int.TryParse((string)iMetaData["metadata_key"], out key);
                if (key != -1)
                {
                    if (key == aKey)
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        /// <summary>
        /// Collects every matching entry in MetaData order, using the same key parsing as
        /// ContainsMetaDataKey; an empty list when none match.
        /// </summary>
        public List<JToken> GetMetaDataByKey(int aKey)
        {
            List<JToken> toReturn = new List<JToken>();
            foreach (JToken iMetaData in MetaData)
            {
                int key = -1;
                int.TryParse((string)iMetaData["metadata_key"], out key);
                if (key != -1)
                {
                    if (key == aKey)
                    {
                        toReturn.Add(iMetaData);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Same key parsing, but stops at the first match and returns null when there is none.
        /// </summary>
        public JToken GetFirstMetaDataByKey(int aKey)
        {
            foreach (JToken iMetaData in MetaData)
            {
                int key = -1;
                int.TryParse((string)iMetaData["metadata_key"], out key);
                if (key != -1)
                {
                    if (key == aKey)
                    {
                        return iMetaData;
                    }
                }

            }

            return null;
        }


        /// <summary>
        /// True when any tag has this id. GetTagId below returns that first tag itself, or null.
        /// </summary>
        public bool ContainsTagId(int aId)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Id == aId)
                {
                    return true;
                }
            }
            return false;
        }
        public Tag GetTagId(int aId)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Id == aId)
                {
                    return Tags[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reports whether any tag has the type. GetFirstTagOfType returns the first such tag, or
        /// null.
        /// </summary>
        public bool ContainsTagType(int aType)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Type == aType)
                {
                    return true;
                }
            }
            return false;
        }

        public Tag GetFirstTagOfType(int aType)
        {
            for (int i = 0; i < Tags.Count; i++)
            {
                if (Tags[i].Type == aType)
                {
                    return Tags[i];
                }
            }
            return null;
        }
    }
}
