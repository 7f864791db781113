/*
 * Models one account as a set of typed properties filled from the snake_case JSON returned by
 * CydeRio_Services, and can write those properties back to JSON with ToJson. A new object is
 * filled by the JToken constructor; an existing one is overwritten by Login, which ReloadUser also
 * calls, and Login then raises onUserLogIn and onUserUpdated. Subscribers to the events react to
 * logins, logouts, stat changes from UpdateStats, counter updates and reloaded dimensions. RawData
 * keeps the last JSON seen, and ToJson and IsDateOfBirthEmpty read the date strings from it. Both
 * constructors and Login keep PreferredTags and Dimensions non-null.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Android.Content;
using Android.Widget;
using Newtonsoft.Json.Linq;
using static CydeRio.Core.CydeRio_App;
using static CydeRio.Core.CydeRio_Services;

namespace CydeRio.Core
{
    public class User
    {

        /// <summary>
        /// Shared signature for every event that only needs to pass the user itself.
        /// </summary>
        public delegate void OnUserUpdated(User aUser);
        public event OnUserUpdated onUserUpdated;
        public event OnUserUpdated onUserLogIn;
        /// <summary>
        /// Raised only when a caller invokes UserBansChanged.
        /// </summary>
        public event OnUserUpdated onUserBansChanged;
        public event OnUserUpdated onUserLogOut;
        public event OnUserUpdated onNotificationsChanged;
        public event OnUserUpdated onFriendRequestsCountChanged;
        /// <summary>
        /// Receives a temporary User that carries only the Id of the removed user, built in
        /// FollowingRemoved.
        /// </summary>
        public event OnUserUpdated onFollowingRemoved;
        /// <summary>
        /// Raised after ReloadDimensions has swapped in the fetched Dimensions array.
        /// </summary>
        public event OnUserUpdated onDimensionsReloaded;

        /// <summary>
        /// UpdateStats always passes 0 as aType.
        /// </summary>
        public delegate void OnPointsAward(User aUser, int aPointsAward, int aType);
        public event OnPointsAward onPointsAward;
        public event OnPointsAward onCoinsAward;

        public delegate void OnNewRank(User aUser, int aRank);
        public event OnNewRank onNewRank;

        /// <summary>
        /// The JSON constructor stores GENDER_NONE when user_gender is absent.
        /// </summary>
        public const String GENDER_NONE = "none";
        public const String GENDER_MALE = "male";
        public const String GENDER_FEMALE = "female";


        public int Id { get; set; } //user_id
        public string Firstname { get; set; } //user_firstname
        public string Lastname { get; set; } //user_lastname
        public string Company { get; set; } //user_company
        public string Username { get; set; }
        public string Email { get; set; } //user_email
        public string Token { get; set; } //user_token

        public string FBId { get; set; } //user_facebookid
        public string FBToken { get; set; } //user_facebooktoken

        /// <summary>
        /// Holds user_password_md5 when it is present and non-empty; otherwise the constructor and
        /// Login store the literal "xxxxxx".
        /// </summary>
        public string PasswordMD5 { get; set; }

        public string Icon { get; set; } //user_icon
        public string Avatar { get; set; } //user_avatar

        public string Zip { get; set; } //user_zip
        public string City { get; set; } //user_city
        public string State { get; set; } //user_state
        public string Address { get; set; } //user_address
        public string Phone { get; set; } //user_phone
        public string Gender { get; set; } //user_gender
        public DateTime DateOfBirth { get; set; } //user_dateofbirth
        public int Points { get; set; } //user_points
        public int Coins { get; set; } //user_coins
        

        /// <summary>
        /// The constructor and Login fall back to Points when this parses as 0; the parameterless
        /// constructor starts it at 1000.
        /// </summary>
        public int NextLevelPoints { get; set; } //next_level_points
        public int Rank { get; set; }
        public int Type { get; set; }
        public int Position { get; set; }

        /// <summary>
        /// Set only through UpdateNotifications, which clamps negative values to 0.
        /// </summary>
        public int Notifications { get; set; }
        public int FriendRequestsCount { get; set; }

        public bool ReceiveReplyToNotification { get; set; }

        public bool IsFriend { get; set; }
        public bool IsFollowing { get; set; }
        public bool IsFollower { get; set; }
        public bool YouRequestedFriend { get; set; }
        public bool TheyRequestedFriend { get; set; }
        public bool IsBlocked { get; set; }

        public DateTime DateCreated { get; set; } //user_datecreated

        public JObject AppData { get; set; }
        /// <summary>
        /// The last JSON given to the constructor or Login; it stays null on an instance built with
        /// the parameterless constructor.
        /// </summary>
        public JToken RawData { get; set; }
        /// <summary>
        /// An array of objects with dimension_id and value keys, searched by GetDimensionValue.
        /// </summary>
        public JArray Dimensions { get; set; }

        public List<Tag> PreferredTags { get; set; }


        /// <summary>
        /// Uses the key names that the constructor reads, so the output can be passed back into new
        /// User(JToken). The two dates are copied as raw strings from RawData, not from DateCreated
        /// or DateOfBirth, so changes made to those properties are not written out.
        /// </summary>
        public virtual JToken ToJson()
        {
            JToken lToken = JToken.Parse("{}");
            lToken["user_firstname"] = Firstname;
            lToken["user_lastname"] = Lastname;
            lToken["user_company"] = Company;
            lToken["user_email"] = Email;
            lToken["user_phone"] = Phone;
            lToken["user_city"] = City;
            lToken["user_state"] = State;
            lToken["user_address"] = Address;
            lToken["user_zip"] = Zip;
            lToken["user_icon"] = Icon;
            lToken["user_avatar"] = Avatar;
            lToken["user_token"] = Token;
            lToken["user_password_md5"] = PasswordMD5;
            lToken["user_id"] = Id;
            lToken["user_points"] = Points;
            lToken["user_rank"] = Rank;
            lToken["next_level_points"] = NextLevelPoints;
            lToken["user_coins"] = Coins;
            lToken["is_friend"] = IsFriend;
            lToken["is_following"] = IsFollowing;
            lToken["is_follower"] = IsFollower;
            lToken["is_blocked"] = IsBlocked;
            lToken["you_requested_friend"] = YouRequestedFriend;
            lToken["they_requested_friend"] = TheyRequestedFriend;
            lToken["dimensions"] = Dimensions;
            lToken["user_gender"] = Gender;
            lToken["user_replynotifications"] = ReceiveReplyToNotification;

            // Without RawData the two date keys are left out of the output entirely.
            if(RawData != null)
            {
                lToken["user_datecreated"] = RawData["user_datecreated"];
                lToken["user_dateofbirth"] = RawData["user_dateofbirth"];
            }

            JArray lPreferredTags = JArray.Parse("[]");
            // Relies on PreferredTags being non-null, which both constructors and SetPreferredTags
            // guarantee.
            foreach(Tag tag in PreferredTags)
            {
                lPreferredTags.Add(tag.ToJson());
            }

            lToken["preferred_tags"] = lPreferredTags;
            lToken["app_data"] = AppData;
            lToken["user_facebookid"] = FBId;
            lToken["user_facebooktoken"] = FBToken;
            return lToken;
        }

        /// <summary>
        /// C# concatenation treats null as empty, so Firstname "X" with a null Lastname yields "X "
        /// with a trailing space.
        /// </summary>
        public string FullName()
        {
            
            return Firstname + " " + Lastname;
                
        }

        /// <summary>
        /// Builds a user from a server JSON object. Most keys are optional and fall back to
        /// defaults, but a non-numeric user_rank or user_id throws. A missing key converts to 0,
        /// because Convert.ToInt32 of a null string returns 0.
        /// </summary>
        public User(JToken aData)
        {
            Firstname = HttpUtility.HtmlDecode((string)aData["user_firstname"]);
            Lastname = HttpUtility.HtmlDecode((string)aData["user_lastname"]);
            Company = HttpUtility.HtmlDecode((string)aData["user_company"]);
            Email = HttpUtility.HtmlDecode((string)aData["user_email"]);
            Icon = (string)aData["user_icon"];
            Avatar = (string)aData["user_avatar"];
            Token = (string)aData["user_token"];

            // Rank and Id are parsed together, so the FormatException does not say which of the
            // two failed.
            try
            {
                Rank = Convert.ToInt32((string)aData["user_rank"]);
                Id = Convert.ToInt32((string)aData["user_id"]);
            }
            catch (Exception e)
            {
                throw new System.FormatException("User.cs failed to parse Rank or ID!", e);
            }

            IsFriend = false;
            IsFollower = false;
            IsFollowing = false;
            IsBlocked = false;
            YouRequestedFriend = false;
            TheyRequestedFriend = false;
            // All six flags share one try block, so one unparsable value stops the rest: flags
            // read before it keep their parsed values and the later ones stay false.
            try
            {
                if (aData["is_friend"] != null)
                {
                    IsFriend = Convert.ToBoolean(aData["is_friend"].ToString());
                }

                if(aData["is_follower"] != null)
                {
                    IsFollower = Convert.ToBoolean(aData["is_follower"].ToString());
                }

                if (aData["is_following"] != null )
                {
                    IsFollowing = Convert.ToBoolean(aData["is_following"].ToString());
                }
                if (aData["is_blocked"] != null)
                {
                    IsBlocked = Convert.ToBoolean(aData["is_blocked"].ToString());
                }
                if (aData["you_requested_friend"] != null)
                {
                    YouRequestedFriend = Convert.ToBoolean(aData["you_requested_friend"].ToString());
                }
                if (aData["they_requested_friend"] != null)
                {
                    TheyRequestedFriend = Convert.ToBoolean(aData["they_requested_friend"].ToString());
                }

            }
            catch (Exception e)
            {
                //No friendship setting is found
            }



            // A missing or badly formatted user_datecreated makes TryParseExact fail, and
            // DateCreated becomes default(DateTime).
            DateTime lDate = new DateTime();
            DateTime.TryParseExact((string)aData["user_datecreated"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lDate);

            DateCreated = lDate;

            // Adding "" turns the JToken into its string form before it is parsed as an integer.
            if(aData["user_points"] != null)
            {
                Points = Convert.ToInt32(aData["user_points"] + "");
            }
            if (aData["user_coins"] != null)
            {
                Coins = Convert.ToInt32(aData["user_coins"] + "");
            }

            // HasValues is false for an empty array, so an empty or missing dimensions key ends up
            // as a fresh empty JArray. A non-empty one is stored as the same JArray instance held
            // by aData.
            if (aData["dimensions"] != null && aData["dimensions"].HasValues)
            {
                Dimensions = (JArray)aData["dimensions"];
            }
            else
            {
                Dimensions = JArray.Parse("[]");
            }

            if (aData["user_password_md5"] != null && (string) aData["user_password_md5"] != "" )
            {
                PasswordMD5 = (string)aData["user_password_md5"];
            }
            else
            {
                PasswordMD5 = "xxxxxx";
            }

            // The cast throws InvalidCastException if app_data is present but is not a JSON
            // object.
            if(aData["app_data"] != null)
            {
                AppData = (JObject)aData["app_data"];
            }
            else
            {
                AppData = JObject.Parse("{}");
            }

            // Must run before ToJson or any PreferredTags lookup, because it is what creates the
            // list.
            SetPreferredTags(aData["preferred_tags"]);

            // Defaults to true when the key is missing. Convert.ToBoolean accepts only "true" or
            // "false" in any letter case.
            if(aData["user_replynotifications"] != null)
            {
                ReceiveReplyToNotification = Convert.ToBoolean((string)aData["user_replynotifications"]);
            }
            else
            {
                ReceiveReplyToNotification = true;
            }
           

            RawData = aData;
            FBId = (string)aData["user_facebookid"];
            FBToken = (string)aData["user_facebooktoken"];

            // Contact fields stay null when their keys are absent.
            if (aData["user_phone"] != null)
            {
                 Phone = (string)aData["user_phone"];
            }
            if (aData["user_city"] != null)
            {
                 City = (string)aData["user_city"];
            }
            if (aData["user_state"] != null)
            {
                 State = (string)aData["user_state"];
            }
            if (aData["user_address"] != null)
            {
                 Address = (string)aData["user_address"];
            }
            if (aData["user_zip"] != null)
            {
                 Zip = (string)aData["user_zip"];
            }
            if (aData["user_gender"] != null)
            {
                Gender = (string)aData["user_gender"];
            }
            else
            {
                Gender = GENDER_NONE;
            }
            // "0000-00-00" is treated as no date, so DateOfBirth keeps default(DateTime); a failed
            // parse has the same result.
            if ((aData["user_dateofbirth"] != null) && ((string)aData["user_dateofbirth"] != "0000-00-00"))
            {
                DateTime lTempDOBDate = new DateTime();
                DateTime.TryParseExact((string)aData["user_dateofbirth"], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lTempDOBDate);
                DateOfBirth = lTempDOBDate;
            }

            // When the avatar is null or empty, Icon is used instead, so callers can display
            // Avatar without their own fallback.
            if (Avatar == "" || Avatar == null)
            {
                Avatar = Icon;
            }

            // Example: with user_points "250" and no next_level_points key, the value parses as 0
            // and NextLevelPoints becomes 250.
            NextLevelPoints = Convert.ToInt32((string)aData["next_level_points"]);
            if(NextLevelPoints == 0)
            {
                NextLevelPoints = Points;
            }
        }

        /// <summary>
        /// Used for users built locally, such as in FollowingRemoved. RawData stays null, so
        /// IsDateOfBirthEmpty cannot be called until Login has run.
        /// </summary>
        public User()
        {
            NextLevelPoints = 1000;
            AppData = JObject.Parse("{}");
            Dimensions = JArray.Parse("[]");
            PreferredTags = new List<Tag>();
        }

        /// <summary>
        /// Fetches fresh data for the current Id and applies it through Login, which raises
        /// onUserLogIn and onUserUpdated again. Errors are ignored and leave the object unchanged.
        /// </summary>
        public virtual void ReloadUser()
        {
            CydeRio_Services.INSTANCE.GetUserData(Id,
                                aUser =>
                                {
                                    Login(aUser.RawData);
                                },
                                error =>
                                {
                                    
                                });
        }

        /// <summary>
        /// aOnComplete runs after a successful Login and also on error, so the caller is always
        /// told the request has finished.
        /// </summary>
        public virtual void ReloadUser(Action aOnComplete)
        {
            CydeRio_Services.INSTANCE.GetUserData(Id,
                aUser =>
                {
                    Login(aUser.RawData);
                    aOnComplete?.Invoke();
                },
                error =>
                {
                    aOnComplete?.Invoke();
                });
        }

        /// <summary>
        /// Replaces only Dimensions. DeepClone detaches the array from the fetched user object
        /// before it is stored.
        /// </summary>
        public virtual void ReloadDimensions()
        {
            CydeRio_Services.INSTANCE.GetUserDataBasic(Id,
                                aUser =>
                                {
                                    Dimensions = (JArray)aUser.Dimensions.DeepClone();
                                    onDimensionsReloaded?.Invoke(this);
                                },
                                aError =>
                                {

                                });
        }

        /// <summary>
        /// Always raises onUserLogIn; use the two-argument overload to raise only onUserUpdated.
        /// </summary>
        public virtual void Login(JToken aData)
        {
            Login(aData, true);
        }

        /// <summary>
        /// Rebuilds the list on every call; a null aData gives an empty list rather than keeping
        /// the old tags.
        /// </summary>
        protected virtual void SetPreferredTags(JToken aData)
        {
            PreferredTags = new List<Tag>();
            if (aData != null)
            {
                foreach (JToken lToken in aData.Children())
                {
                    PreferredTags.Add(new Tag(lToken));
                }
            }
        }


        /// <summary>
        /// Overwrites this instance from server JSON, unlike the constructor, which starts from
        /// nothing. Phone, city, state, address, app_data, token and gender keep their previous
        /// values when their keys are absent. Names, Zip, Icon and the Facebook fields are
        /// overwritten with null. IsFollower and IsFollowing are not touched. Rank, Id, Points,
        /// Coins and next_level_points are parsed without a try block, so a non-numeric value
        /// throws before any event is raised.
        /// </summary>
        public virtual void Login(JToken aData, bool aFireLogin)
        {
            // RawData is updated first, so ToJson and IsDateOfBirthEmpty see the new date strings.
            RawData = aData;
            if (aData["user_phone"] != null)
            {
                Phone = (string)aData["user_phone"];
            }
            if (aData["user_city"] != null)
            {
                City = (string)aData["user_city"];
            }
            if (aData["user_state"] != null)
            {
                State = (string)aData["user_state"];
            }
            if (aData["user_address"] != null)
            {
                Address = (string)aData["user_address"];
            }

            Firstname = HttpUtility.HtmlDecode((string)aData["user_firstname"]);
            Lastname = HttpUtility.HtmlDecode((string)aData["user_lastname"]);
            Company = HttpUtility.HtmlDecode((string)aData["user_company"]);
            Email = HttpUtility.HtmlDecode((string)aData["user_email"]);
            Icon = (string)aData["user_icon"];
            Avatar = (string)aData["user_avatar"];
            Zip = (string)aData["user_zip"];
            Coins = Convert.ToInt32((string)aData["user_coins"]);

            DateTime lDate = new DateTime();
            DateTime.TryParseExact((string)aData["user_datecreated"], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lDate);

            DateCreated = lDate;
            FBId = (string)aData["user_facebookid"];
            FBToken = (string)aData["user_facebooktoken"];
            if (aData["app_data"] != null)
            {
                AppData = (JObject)aData["app_data"];
            }

            if (aData["user_replynotifications"] != null)
            {
                ReceiveReplyToNotification = Convert.ToBoolean((string)aData["user_replynotifications"]);
            }
            else
            {
                ReceiveReplyToNotification = true;
            }

            if (aData["dimensions"] != null && aData["dimensions"].HasValues)
            {
                Dimensions = (JArray)aData["dimensions"];
            }
            else
            {
                Dimensions = JArray.Parse("[]");
            }

            SetPreferredTags(aData["preferred_tags"]);

            // Reads the key "token", not the "user_token" key used by the constructor, and changes
            // the token only when that key is present.
            if (aData["token"] != null)
            {
                Token = (string)aData["token"];
            }

            // Uses the same fallback as the constructor: a missing or empty value stores "xxxxxx".
            if (aData["user_password_md5"] != null && (string)aData["user_password_md5"] != "")
            {
                PasswordMD5 = (string)aData["user_password_md5"];
            }
            else
            {
                PasswordMD5 = "xxxxxx";
            }

            Rank = Convert.ToInt32((string)aData["user_rank"]);
            Id = Convert.ToInt32((string)aData["user_id"]);
            IsFriend = false;
            if (aData["is_friend"] != null)
            {
                IsFriend = Convert.ToBoolean(aData["is_friend"].ToString());
            }

            IsBlocked = false;
            if (aData["is_blocked"] != null)
            {
                IsBlocked = Convert.ToBoolean(aData["is_blocked"].ToString());
            }
            YouRequestedFriend = false;
            if (aData["you_requested_friend"] != null)
            {
                YouRequestedFriend = Convert.ToBoolean(aData["you_requested_friend"].ToString());
            }
            TheyRequestedFriend = false;
            if (aData["they_requested_friend"] != null)
            {
                TheyRequestedFriend = Convert.ToBoolean(aData["they_requested_friend"].ToString());
            }
            Points = Convert.ToInt32((string)aData["user_points"]);
            NextLevelPoints = Convert.ToInt32((string)aData["next_level_points"]);

            // Writes debug output to the console only.
            Console.WriteLine("Points {0},{1}", Points, NextLevelPoints);

            if (Avatar == "" || Avatar == null)
            {
                Avatar = Icon;
            }

            Console.WriteLine("AVATAR: " + Avatar);

            if ((aData["user_gender"] != null))
            {
                Gender = (string)aData["user_gender"];
            }

            // Parsed with no presence check; a missing key or "0000-00-00" fails the exact format
            // and sets DateOfBirth to default(DateTime).
            DateTime lTempDOBDate = new DateTime();
            DateTime.TryParseExact((string)aData["user_dateofbirth"], "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out lTempDOBDate);
            DateOfBirth = lTempDOBDate;

            if(NextLevelPoints == 0)
            {
                NextLevelPoints = Points;
            }

            // onUserLogIn is raised before onUserUpdated, so login handlers run on fully updated
            // fields before general listeners do.
            if (aFireLogin)
            {
                onUserLogIn?.Invoke(this);
            }
            onUserUpdated?.Invoke(this);
        }

        public void UserBansChanged()
        {
            onUserBansChanged?.Invoke(this);
        }

        /// <summary>
        /// Clears the identity fields, so IsLoggedIn returns false afterwards. Coins, Avatar,
        /// address fields, tags, AppData and RawData keep their values until the next Login.
        /// </summary>
        public void Logout()
        {
            Firstname = null;
            Lastname = null;
            Email = null;
            Icon = null;
            Token = null;
            Points = 0;
            Rank = 0;
            Id = 0;
            FBId = null;
            FBToken = null;

            onUserLogOut?.Invoke(this);
            onUserUpdated?.Invoke(this);
        }

        /// <summary>
        /// Negative counts are clamped: an input of -3 stores 0 before the change event is raised.
        /// </summary>
        public void UpdateFriendRequestsCount(int aAmount)
        {
            if(aAmount < 0)
            {
                aAmount = 0;
            }
            FriendRequestsCount = aAmount;
            onFriendRequestsCountChanged?.Invoke(this);
        }

        public void FollowingRemoved(int userId)
        {
            // The temporary User is created only when there is at least one subscriber.
            if (onFollowingRemoved != null)
            {
                User lUser = new User();
                lUser.Id = userId;
                onFollowingRemoved(lUser);
            }
        }

        public void UpdateNotifications(int aAmount)
        {
            if (aAmount < 0)
            {
                aAmount = 0;
            }
            Notifications = aAmount;
            onNotificationsChanged?.Invoke(this);
        }

        /// <summary>
        /// Applies a server stats response. xp_reward and coin_reward must be present, since the
        /// (int) casts throw on a missing key. The user sub-object supplies the new totals, and
        /// new_rank is optional. Events fire in this order: onNewRank, onPointsAward, onCoinsAward,
        /// then onUserUpdated.
        /// </summary>
        public void UpdateStats(JToken aUserData)
        {
            int lPointsReward = (int)aUserData["xp_reward"];
            int lCoinsReward = (int)aUserData["coin_reward"];

            System.Collections.Generic.IEnumerable<JToken> lTempTokens = aUserData["activities"].Children();
            int lType = 0;

            int lOldPoints = Points;
            Points = Convert.ToInt32((string)aUserData["user"]["user_points"]);
            NextLevelPoints = Convert.ToInt32((string)aUserData["user"]["next_level_points"]);

            int lOldCoins = Coins;
            Coins = Convert.ToInt32((string)aUserData["user"]["user_coins"]);

            if(aUserData["new_rank"] != null)
            {
                int lRank = Convert.ToInt32((string)aUserData["new_rank"]["rank_id"]);
                Rank = lRank;
                onNewRank?.Invoke(this, lRank);
            }

            // Fires even when the reported reward is 0, as long as the total changed; the reward
            // passed to handlers is the reported one, not the difference.
            if (lPointsReward != 0 || lOldPoints != Points)
            {
                onPointsAward?.Invoke(this, lPointsReward, lType);
            }

            // When coin_reward is 0 the award is worked out from the totals. Example: old Coins
            // 10, new 25, reward 0 gives 15, which is announced. A drop from 25 to 10 gives -15,
            // and no event fires.
            if (lCoinsReward != 0 || lOldCoins != Coins)
            {
                if(lCoinsReward == 0)
                {
                    lCoinsReward = Coins - lOldCoins;
                }
                if(lCoinsReward > 0)
                {
                    onCoinsAward?.Invoke(this, lCoinsReward, lType);
                }
            }

            onUserUpdated?.Invoke(this);
        }


        /// <summary>
        /// Requires both a non-zero Id and a non-null Token; Logout clears both.
        /// </summary>
        public bool IsLoggedIn()
        {
            if(Id != 0 && Token != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new list in the original order, so callers can change it without touching
        /// PreferredTags.
        /// </summary>
        public List<Tag> PreferredTagsOfType(int aType)
        {
            List<Tag> lTempList = new List<Tag>();

            for (int i = 0; i < PreferredTags.Count; i++)
            {
                if (PreferredTags[i].Type == aType)
                {
                    lTempList.Add(PreferredTags[i]);
                }
            }

            return lTempList;
        }

        /// <summary>
        /// Linear scan; stops at the first tag whose Id matches.
        /// </summary>
        public bool HasPrefferedTagId(int aId)
        {
            for (int i = 0; i < PreferredTags.Count; i++)
            {
                if (PreferredTags[i].Id == aId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality.
        /// </summary>
        public bool HasPrefferedTagName(string aTagName)
        {
            for (int i = 0; i < PreferredTags.Count; i++)
            {
                if (PreferredTags[i].Name == aTagName)
                {
                    return true;
                }
            }
            return false;
        }

        public bool HasPrefferedTagType(int aType)
        {
            for (int i = 0; i < PreferredTags.Count; i++)
            {
                if (PreferredTags[i].Type == aType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the value of the first entry whose dimension_id parses as an integer equal to
        /// dimensionId. Entries with a non-numeric id are skipped. Returns null when nothing
        /// matches or Dimensions is null.
        /// </summary>
        public String GetDimensionValue(int dimensionId)
        {
            if(Dimensions == null)
            {
                return null;
            }

            foreach(JToken token in Dimensions)
            {
                int lCurrDimension = -1;
                if (Int32.TryParse((string)token["dimension_id"], out lCurrDimension))
                {
                    if(lCurrDimension == dimensionId)
                    {
                        return (string)token["value"];
                    }
                }

            }

            return null; // dimension not found
        }

        /// <summary>
        /// Checks the raw string in RawData rather than DateOfBirth, so null, empty and
        /// "0000-00-00" all count as empty. RawData must be non-null.
        /// </summary>
        public Boolean IsDateOfBirthEmpty()
        {
            return (RawData["user_dateofbirth"] == null) || (string)RawData["user_dateofbirth"] == "" || (string)RawData["user_dateofbirth"] == "0000-00-00";
        }
    }
}
