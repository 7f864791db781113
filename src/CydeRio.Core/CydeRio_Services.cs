/*
 * Acts as the client-side gateway to the app's web API. Almost every public method follows one
 * path: it builds a string-to-string parameter dictionary, passes it with an endpoint constant to
 * mApi.Request, and in the callback tests the reply's "success" field against "true". A success is
 * turned into model objects (User, Content, CHThread and so on) for the success delegate; a
 * failure sends the server's "message" to OnError. The two photo uploads instead post multipart
 * forms through RestSharp directly, attaching the session credentials, and dispatch results
 * through CydeRio_Tools.RunOnUIThread. The class also keeps a cache of PageState objects keyed by
 * screen id. The privacy, action and thread-add methods patch Content objects inside those cached
 * data sets so lists change without a reload, while DeleteContent and ResetPageStates discard the
 * whole cache. Calls that return the signed-in user feed the reply into the shared mUser via its
 * Login method rather than replacing it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serialization;
using RestSharp.Deserializers;
using System.IO;

namespace CydeRio.Core {
    /// <summary>
    /// Nearly every method is virtual, so a subclass can replace single calls or the CreateUser
    /// factory without touching the rest.
    /// </summary>
    public class CydeRio_Services {
        /// <summary>
        /// Each constructor call overwrites this, so it points at the most recently built services
        /// object. The tag-preference methods send their requests through it rather than through
        /// this object's own mApi.
        /// </summary>
        public static CydeRio_Services INSTANCE;

        /// <summary>
        /// Callback shapes for the request methods below. Each request reports through one typed
        /// success delegate or through OnError, which receives the server's message text.
        /// </summary>
        public delegate void OnUser(User aUser);
        public delegate void OnUserUpdate(JToken aUpdate);
        public delegate void OnError(string aError);
        public delegate void OnSuccess(string aStatus);
        public delegate void OnRawReturn(JToken aReturn);
        public delegate void OnTags(List<Tag> aTags);
        public delegate void OnTag(Tag aTag);
        public delegate void OnContent(Content aContent);
        public delegate void OnStoreItems(List<StoreItem> aStoreItems);
        public delegate void OnStoreItem(StoreItem aStoreItem);
        public delegate void OnAd(Ad aAd);
        public delegate void OnUsers(List<User> aUsers);
        public delegate void OnIteratorList(List<ContentIterator> aIteratorList);
        public delegate void OnContentList(List<Content> aContent);
        public delegate void OnActivity(List<UserActivity> aUserActivity);
        public delegate void OnListOfUsers(List<User> aList);
        public delegate void OnNotifications(List<Notification> aNotification);
        public delegate void OnInt(int aInt);
        public delegate void OnCount(int aCount);
        public delegate void OnIterator(ContentIterator aIterator);
        public delegate void OnBadge(Badge aBadge);
        public delegate void OnBadgeList(List<Badge> aBadges);
        public delegate void OnThreads(List<CHThread> aThreads);
        public delegate void OnThread(CHThread aThread);

        public delegate void OnUserList(UserList aList);
        public delegate void OnUserLists(List<UserList> aList);
        public delegate void OnUserListNotifications(List<UserListNotification> aList);
        public delegate void OnUserListNotification(UserListNotification aItem);

        /// <summary>
        /// Sends every parameterized request in this class except the two uploads. It also owns the
        /// URL cache that ResetPageStates and the AddThread overloads clear.
        /// </summary>
        protected CydeRio_Api mApi = null;

        public CydeRio_Api api
        {
            get { return mApi; }
        }

        /// <summary>
        /// The session user given at construction. Login-style calls hand the returned user JSON to
        /// its Login method and pass this same object back, so all holders share one reference.
        /// </summary>
        protected User mUser;
        /// <summary>
        /// Built from APP_API_LOCATION as it stood at construction. The upload methods create their
        /// own clients instead of reusing this one.
        /// </summary>
        protected RestClient mClient;
        protected string mTimeZone;

        public event OnUserUpdate onUserUpdate;

        /// <summary>
        /// The API wrapper is built around the same user object held in mUser. The constructor also
        /// starts a fresh, empty page-state cache. Publishing to INSTANCE last means a second
        /// services object takes over the static reference and its empty cache.
        /// </summary>
        public CydeRio_Services(User aUser)
        {
            mUser = aUser;
            mApi = new CydeRio_Api(mUser);
            mClient = new RestClient(Config.APP_API_LOCATION);
            mPageStates = new Dictionary<string, PageState>();
            CydeRio_Services.INSTANCE = this;
        }

        /// <summary>
        /// The per-screen paging and scroll cache keyed by a caller-chosen id. The DataSet lists
        /// kept here are scanned and edited in place by UpdatePrivacy, CompleteAction,
        /// UnCompleteAction and AddThread.
        /// </summary>
        protected Dictionary<string, PageState> mPageStates = null;
        /// <summary>
        /// Creates the entry the first time an id is stored. Later calls overwrite all five fields
        /// on the existing PageState, so any object already returned by GetPageState sees the new
        /// values. For example, storing "feed" with page 1 and then page 2 leaves one entry whose
        /// LastPage is 2 and whose DataSet is the caller's latest list reference.
        /// </summary>
        public virtual void StorePageStateById(string aId, int aLastId, int aLastPage, int aLastSource, float aScroll, List<object> aDataSet)
        {
            if (!mPageStates.ContainsKey(aId))
            {
                mPageStates[aId] = new PageState(aId, aLastId, aLastPage, aLastSource, aScroll, aDataSet);
            }
            else
            {
                PageState lState = mPageStates[aId];
                lState.LastId = aLastId;
                lState.LastPage = aLastPage;
                lState.LastSource = aLastSource;
                lState.DataSet = aDataSet;
                lState.LastScroll = aScroll;
            }
        }

        /// <summary>
        /// Goes through GetPageState, so resetting an id that was never stored first creates an
        /// empty entry and then resets it. What Reset clears is decided by PageState.
        /// </summary>
        public virtual void ResetPageState(string aId)
        {
            GetPageState(aId).Reset();
        }

        /// <summary>
        /// Removes only the entry for aId. An unknown id is ignored, because Dictionary.Remove
        /// returns false rather than throwing. A null id throws ArgumentNullException.
        /// </summary>
        public virtual void DeleteAllPageStates(string aId)
        {
            mPageStates.Remove(aId);
        }

        /// <summary>
        /// Clears the API URL cache first, so reloads fetch fresh data, then swaps in a new
        /// dictionary instead of clearing the old one. PageState objects already handed out keep
        /// their contents but can no longer be found by id.
        /// </summary>
        public virtual void ResetPageStates()
        {
            mApi.ClearUrlCache();
            mPageStates = new Dictionary<string, PageState>();
            Console.WriteLine("PAGE STATES RESET");
        }

        /// <summary>
        /// Never returns null. A missing id gets a new PageState(aId) that is stored immediately,
        /// so a later StorePageStateById updates that same object instead of making another.
        /// </summary>
        public virtual PageState GetPageState(string aId)
        {
            if (mPageStates.ContainsKey(aId))
            {
                return mPageStates[aId];
            }
            else
            {
                PageState lNewState = new PageState(aId);
                mPageStates[aId] = lNewState;

                return lNewState;
            }
        }

        #region HELPFUL FUNCTIONS

        /// <summary>
        /// Hashes the UTF-8 bytes of the input. Null and empty input are both swapped for a single
        /// space first, so they produce the same digest as " ". The result is always 32 lowercase
        /// hex characters.
        /// </summary>
        public static string GetMd5Hash(string input)
        {
            if (input == "" || input == null)
            {
                input = " ";
            }
            // Convert the input string to a byte array and compute the hash
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input));
            
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();
            
            for (int i = 0; i < data.Length; i++)
            {
                // The "x2" format pads each byte to two lowercase digits, so byte 10 becomes "0a"
                // and every byte takes the same width.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        
        #endregion

        #region API FUNCTIONS

        #region AUTH

        /// <summary>
        /// On success, the returned user JSON is loaded into mUser through Login and that same
        /// object is passed to aOnComplete. On failure, the server's message goes to aOnError.
        /// Config.ENCRYPTPASSWORD decides whether the password is sent as typed or as its MD5 hex
        /// digest.
        /// </summary>
        public virtual void Login(string aEmail, string aPassword, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_email", aEmail);
            
            if (Config.ENCRYPTPASSWORD) {
                parameters.Add("user_password", CydeRio_Services.GetMd5Hash(aPassword));
            } else {
                parameters.Add("user_password", aPassword);
            }
            // The trailing true argument also appears on the user-fetch calls below. Its effect is
            // decided inside CydeRio_Api.Request.
            mApi.Request(CydeRio_Api.API_USER_LOGIN, parameters, delegate (JToken response) {
                // The success field is compared as text. A missing field casts to null and, like
                // any value other than "true", takes the error branch, which then reads message.
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"]);
                    aOnComplete(mUser);
                } else {
                    aOnError((string)response["message"]);
                }
            }, true);
        }

        /// <summary>
        /// The factory every lookup and list method uses to build User objects, so a subclass
        /// override changes them all. Login paths bypass it because they refresh mUser instead.
        /// </summary>
        public virtual User CreateUser(JToken aData) {
            return new User(aData);
        }

        /// <summary>
        /// Builds a separate User from the reply and leaves mUser untouched. It differs from
        /// GetUserData only in the endpoint constant; both send the id as load_user_id.
        /// </summary>
        public virtual void GetUserDataBasic(int aUserId, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("load_user_id", aUserId.ToString());
            mApi.Request(CydeRio_Api.API_USER_GETBASIC, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(CreateUser(response["user"]));
                } else {
                    aOnError((string)response["message"]);
                }
            }, true);
        }

        /// <summary>
        /// Fetches any user by id into a new object from CreateUser. The session user is not
        /// modified even when aUserId is its own id.
        /// </summary>
        public virtual void GetUserData(int aUserId, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("load_user_id", aUserId.ToString());
            mApi.Request(CydeRio_Api.API_USER_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(CreateUser(response["user"]));
                } else {
                    aOnError((string)response["message"]);
                }
            }, true);
        }

        /// <summary>
        /// Follows the same flow as Login, but the only credential sent is aToken under
        /// user_facebooktoken. On success the reply overwrites mUser's data through Login.
        /// </summary>
        public virtual void LoginWithFacebook(string aToken, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_facebooktoken", aToken);

            mApi.Request(CydeRio_Api.API_USER_LOGINWITHFACEBOOK, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"]);
                    aOnComplete(mUser);
                } else {
                    aOnError((string)response["message"]);
                }
            }, true);
        }

        /// <summary>
        /// Posts a multipart form through a new RestClient on APP_API_LOCATION, bypassing mApi. The
        /// image is sent as the photo field, with the two sizes and the session credentials as form
        /// parameters. Unlike UploadUserImage, it hands back the raw reply JSON and leaves mUser
        /// alone.
        /// </summary>
        public virtual void UploadPhoto(byte[] aUserImage, int aSmallSize, int aLargeSize, OnRawReturn aOnComplete, OnError aOnError)
        {
            RestRequest request = new RestRequest(CydeRio_Api.API_PHOTO_UPLOAD, Method.POST);
            
            request.AddParameter("small_size", aSmallSize);
            request.AddParameter("large_size", aLargeSize);
            request.AddParameter("user_id", mUser.Id);
            request.AddParameter("user_password", mUser.PasswordMD5);
            request.AddParameter("token", mUser.Token);
            // Both salt and app come from static Config fields that have no default value, so they
            // must be set before the first upload.
            request.AddParameter("salt", Config.APP_KEY);
            request.AddParameter("app", Config.APP_ID);

            // The file is always labelled photo.jpg with type image/jpeg, whatever format the
            // bytes actually hold.
            request.AddFile("photo", aUserImage, "photo.jpg", "image/jpeg");

            new RestClient(Config.APP_API_LOCATION).ExecuteAsync(request, response => {

                aUserImage = null;
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect(); // this seems to work in keeping memory low

                Console.WriteLine("UPLOAD COMPLETE:::" + response.Content);
                // The response is parsed before switching threads, so only the decoded token is
                // captured by the callback queued below.
                JToken lJsonObject = CydeRio_Api.Parse(response);
                // Both outcomes run inside CydeRio_Tools.RunOnUIThread rather than directly in the
                // ExecuteAsync callback, which fires when the HTTP response arrives.
                CydeRio_Tools.RunOnUIThread(() => {
                    if ((string)lJsonObject["success"] == "true")
                    {
                        aOnComplete(lJsonObject);
                    }
                    else
                    {
                        aOnError((string)lJsonObject["message"]);
                    }
                });
            });
        }

        /// <summary>
        /// Picks the endpoint from Config.IMAGE_TYPE: the S3 variant for IMAGE_TYPE_S3 (the
        /// default), and the plain upload endpoint for any other value. It sends the same
        /// credential set as UploadPhoto but no sizes, and on success refreshes mUser from the
        /// returned user.
        /// </summary>
        public virtual void UploadUserImage(byte[] aUserImage, OnUser aOnComplete, OnError aOnError) {
            
            RestRequest request;
            
            if (Config.IMAGE_TYPE == CydeRio_Defaults.IMAGE_TYPES.IMAGE_TYPE_S3) {
                request = new RestRequest(CydeRio_Api.API_USER_UPLOADPHOTOS3, Method.POST);
            } else {
                request = new RestRequest(CydeRio_Api.API_USER_UPLOADPHOTO, Method.POST);
            }
            
            request.AddParameter("user_id", mUser.Id);
            request.AddParameter("user_password", mUser.PasswordMD5);
            request.AddParameter("token", mUser.Token);
            request.AddParameter("salt", Config.APP_KEY);
            request.AddParameter("app", Config.APP_ID);
            request.AddFile("photo", aUserImage, "photo.jpg", "image/jpeg");

            new RestClient(Config.APP_API_LOCATION).ExecuteAsync(request, response => {

                Console.WriteLine("UPLOAD COMPLETE:::" + response.Content);

                JToken lJsonObject = CydeRio_Api.Parse(response);
                // Like UploadPhoto, this switches to RunOnUIThread before Login runs, so mUser is
                // updated on the same path as the callback.
                CydeRio_Tools.RunOnUIThread(() => {
                    if ((string)lJsonObject["success"] == "true") {
                        mUser.Login(lJsonObject["user"]);
                        aOnComplete(mUser);
                    } else {
                        aOnError((string)lJsonObject["message"]);
                    }
                });
            });
        }

        /// <summary>
        /// Sends paging, tag and sort as decimal strings. A success reply is expected to carry a
        /// users array, since Children() is called on it directly. Each entry goes through
        /// CreateUser, so the list keeps its server order.
        /// </summary>
        public virtual void LoadUsersByPreferredTags(int aTagId, int aSort, int aPageNumber, int aNumPerPage, OnUsers aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPageNumber.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());
            parameters.Add("tag_id", aTagId.ToString());
            parameters.Add("sort", aSort.ToString());
            mApi.Request(CydeRio_Api.API_USER_LISTBYPREFERREDTAG, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<User> lUsers = new List<User>();
                    foreach (JToken lData in response["users"].Children()) {
                        lUsers.Add(CreateUser(lData));
                    }
                    aOnComplete(lUsers);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Re-validates a stored session by sending the token, the already-hashed password and the
        /// stored id. On success, mUser is refreshed with Login(…, false), and the caller receives
        /// only the fixed status text, not the user.
        /// </summary>
        public virtual void Authenticate(int aStoredId, string aToken, string aMD5Password, OnSuccess aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_token", aToken);
            parameters.Add("user_password", aMD5Password);
            parameters.Add("user_authentication_id", aStoredId.ToString());
            mApi.Request(CydeRio_Api.API_USER_AUTHENTICATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"], false);
                    aOnComplete("Authenticated!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void SyncPreferredTagsOfType(List<int> aPreferredIds, int aTagType, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The ids are joined with commas, so [3, 7, 12] is sent as "3,7,12" and an empty list
            // as an empty string.
            parameters["tags"] = String.Join(",", aPreferredIds.ToArray());
            parameters["tag_type"] = aTagType.ToString();

            // Uses the static INSTANCE's API and the app's currentUser rather than this object's
            // mApi and mUser. The same holds for the three tag methods that follow.
            INSTANCE.api.Request(CydeRio_Api.API_USER_SYNCTAGSOFTYPE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    CydeRio_App.INSTANCE.currentUser.Login(response["user"], false);
                    aOnComplete("Complete");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends one tag id. On success the app's current user is reloaded from the returned user
        /// JSON with Login(…, false), and a fixed "Complete" is reported.
        /// </summary>
        public virtual void AddPreferredTag(int aTagId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["tag_id"] = aTagId.ToString();
            
            INSTANCE.api.Request(CydeRio_Api.API_USER_ADDPREFFEREDTAG, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    CydeRio_App.INSTANCE.currentUser.Login(response["user"], false);
                    aOnComplete("Complete");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// A null name is sent as an empty string rather than left out. On success the app's
        /// current user is reloaded from the reply, as in AddPreferredTag.
        /// </summary>
        public virtual void AddPreferredTagByName(string aTagName, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["tag_name"] = aTagName ?? "";

            INSTANCE.api.Request(CydeRio_Api.API_USER_ADDPREFERREDTAGBYNAME, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true")
                {
                    CydeRio_App.INSTANCE.currentUser.Login(response["user"], false);
                    aOnComplete("Complete");
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The counterpart of AddPreferredTagByName: it sends the same null-to-empty name and
        /// refreshes currentUser from the reply the same way, through a removal endpoint.
        /// </summary>
        public virtual void RemovePreferredTagByName(string aTagName, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["tag_name"] = aTagName ?? "";

            INSTANCE.api.Request(CydeRio_Api.API_USER_REMOVEPREFFEREDTAGBYNAME, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true")
                {
                    CydeRio_App.INSTANCE.currentUser.Login(response["user"], false);
                    aOnComplete("Complete");
                }
                else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Passes the whole reply, turned back into JSON text with ToString, to aOnComplete,
        /// leaving parsing to the caller. The parameterless overload does the same but sends no
        /// config_id.
        /// </summary>
        public virtual void GetConfigs(int aConfigId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("config_id", aConfigId.ToString());
            mApi.Request(CydeRio_Api.API_CONFIG_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(response.ToString());
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends an empty parameter set to the same endpoint as the overload above.
        /// </summary>
        public virtual void GetConfigs(OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_CONFIG_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(response.ToString());
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// device_offset is the local UTC offset in seconds at the moment of the call. A device at
        /// UTC−5 sends -18000, and because DateTime.Now is used, daylight saving in force at
        /// registration is included.
        /// </summary>
        public virtual void RegisterDevice(string aDeviceToken, string aDeviceId, int aType, OnSuccess aOnComplete, OnError aOnError) {
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("device_device_token", aDeviceToken);
            parameters.Add("device_type", aType.ToString());
            parameters.Add("device_identifier", aDeviceId);
            parameters.Add("device_offset", utcOffset.TotalSeconds.ToString());
            mApi.Request(CydeRio_Api.API_USER_ADDDEVICE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Device Added!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Builds exactly the same parameters as RegisterDevice, including the current UTC offset
        /// in seconds. Only the endpoint constant differs.
        /// </summary>
        public virtual void RegisterDeviceNoPushwoosh(string aDeviceToken, string aDeviceId, int aType, OnSuccess aOnComplete, OnError aOnError) {
            TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("device_device_token", aDeviceToken);
            parameters.Add("device_type", aType.ToString());
            parameters.Add("device_identifier", aDeviceId);
            parameters.Add("device_offset", utcOffset.TotalSeconds.ToString());
            mApi.Request(CydeRio_Api.API_USER_ADDDEVICENOPUSHWOOSH, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Device Added!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        
        /// <summary>
        /// Sends only the e-mail address. On success the caller gets a fixed confirmation string
        /// rather than the server's message.
        /// </summary>
        public virtual void ResetPassword(string aEmail, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_email", aEmail);
            mApi.Request(CydeRio_Api.API_USER_RESETPASSWORD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Password Reset!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// aUserId is sent in the to field. aMessage goes out as given with no null substitution,
        /// unlike the user-id string in MessageUserList.
        /// </summary>
        public virtual void MessageUser(int aUserId, string aMessage, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("to", aUserId.ToString());
            parameters.Add("message", aMessage);
            mApi.Request(CydeRio_Api.API_USER_MESSAGE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Message Sent!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// aUserList is sent as one preformatted string under userIds, with null becoming empty.
        /// Subject and message pass through unchanged.
        /// </summary>
        public virtual void MessageUserList(string aUserList, string aSubject, string aMessage, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("userIds", aUserList??"");
            parameters.Add("message", aMessage);
            parameters.Add("subject", aSubject);
            mApi.Request(CydeRio_Api.API_USER_MESSAGE_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Message Sent!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends only friend_id and reports a fixed "User Removed!" on success. No cached page
        /// state is touched.
        /// </summary>
        public virtual void RemoveFriend(int aFriendId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("friend_id", aFriendId.ToString());
            mApi.Request(CydeRio_Api.API_FRIEND_REMOVE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("User Removed!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// aType and aLink travel as reported_type and reported_link next to the user id. Their
        /// meaning is decided by the server.
        /// </summary>
        public virtual void ReportUser(int aUserId, int aType, int aLink, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("reported_user", aUserId.ToString());
            parameters.Add("reported_type", aType.ToString());
            parameters.Add("reported_link", aLink.ToString());
            mApi.Request(CydeRio_Api.API_USER_REPORT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("User Reported To Moderator!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// aBlock is sent via bool.ToString, so it arrives as "True" or "False" with a capital
        /// letter, unlike the lower-cased flags elsewhere.
        /// </summary>
        public virtual void BlockUser(int aUserId, bool aBlock, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("blocked_user", aUserId.ToString());
            parameters.Add("block", aBlock.ToString());
            mApi.Request(CydeRio_Api.API_USER_BLOCK, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    // The confirmation text follows aBlock. The local-cache reset flag and
                    // UserBansChanged on the app's current user run after aOnComplete has already
                    // returned.
                    if (aBlock) {
                        aOnComplete("User blocked!");
                    } else {
                        aOnComplete("User unblocked!");
                    }

                    CydeRio_WebHelper.RESET_LOCAL_CACHE = true;
                    CydeRio_App.INSTANCE.currentUser.UserBansChanged();
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The password is sent exactly as passed, never through GetMd5Hash. Dimensions are added
        /// only when the dictionary has entries, serialized as a JSON object with the int keys as
        /// strings, so {3: "x"} becomes {"3":"x"}. On success mUser is loaded from the new account.
        /// </summary>
        public virtual void CreateAccount(string aFirstname, string aLastname, string aEmail, string aPassword, string aZipCode, string aGender, string aDateOfBirth, Dictionary<int, string> aDimensions, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_firstname", aFirstname);
            parameters.Add("user_lastname", aLastname);
            parameters.Add("user_email", aEmail);
            parameters.Add("user_dateofbirth", aDateOfBirth);                   
            parameters.Add("user_gender", aGender);
            parameters.Add("user_password", aPassword);
            parameters.Add("user_zip", aZipCode);           

            if (aDimensions != null && aDimensions.Count > 0) {
                parameters.Add("dimensions", Newtonsoft.Json.JsonConvert.SerializeObject(aDimensions));
            }
            mApi.Request(CydeRio_Api.API_USER_CREATEACCOUNT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"]);
                    Console.WriteLine("Account Created!");
                    aOnComplete(mUser);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Pairs the current mUser.Email with aToken, then reloads mUser from the returned user
        /// record.
        /// </summary>
        public virtual void MergeWithFacebook(string aToken, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_email", mUser.Email);
            parameters.Add("user_facebooktoken", aToken);
            mApi.Request(CydeRio_Api.API_USER_MERGEWITHFACEBOOK, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"]);
                    aOnComplete(mUser);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// user_password is added only for a non-empty new password, and is always MD5-hashed here
        /// regardless of Config.ENCRYPTPASSWORD. aOldPassword goes out as passed. On success this
        /// overload calls Login(…, false), while the longer overload below calls Login with one
        /// argument.
        /// </summary>
        public virtual void UpdateAccount(string aFirstname, string aLastname, string aEmail, string aZip,
                string aPassword, string aOldPassword, string aReceiveReplyTo, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_firstname", aFirstname);
            parameters.Add("user_lastname", aLastname);
            parameters.Add("user_zip", aZip);
            parameters.Add("user_email", aEmail);
            parameters.Add("user_old_password", aOldPassword);
            parameters.Add("user_replynotifications", aReceiveReplyTo);
            
            if (aPassword != null && aPassword != "") {
                parameters.Add("user_password", GetMd5Hash(aPassword));
            }

            mApi.Request(CydeRio_Api.API_USER_UPDATEACCOUNT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"], false);
                    aOnComplete(mUser);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Not virtual, unlike its shorter sibling, so a subclass cannot override it. It adds
        /// phone, address, city, state and company fields and the optional dimensions JSON, all
        /// sent to the same update endpoint.
        /// </summary>
        public void UpdateAccount(string aFirstname, string aLastname, string aEmail, string aCompany, string aPhone, string aAddress, string aCity, string aState,
                string aZip, string aPassword, string aOldPassword, string aReceiveReplyTo, Dictionary<int, string> aDimensions, OnUser aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("user_firstname", aFirstname);
            parameters.Add("user_lastname", aLastname);
            parameters.Add("user_phone", aPhone);
            parameters.Add("user_city", aCity);
            parameters.Add("user_state", aState);
            parameters.Add("user_address", aAddress);
            parameters.Add("user_zip", aZip);
            parameters.Add("user_email", aEmail);
            parameters.Add("user_company", aCompany);
            parameters.Add("user_old_password", aOldPassword);
            parameters.Add("user_replynotifications", aReceiveReplyTo);
            if (aPassword != null && aPassword != "") {
                parameters.Add("user_password", GetMd5Hash(aPassword));
            }
            if (aDimensions != null && aDimensions.Count > 0) {
                parameters.Add("dimensions", Newtonsoft.Json.JsonConvert.SerializeObject(aDimensions));
            }
            mApi.Request(CydeRio_Api.API_USER_UPDATEACCOUNT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    mUser.Login(response["user"]);
                    aOnComplete(mUser);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region STORE

        /// <summary>
        /// A success reply whose ad is missing or has no values is reported as aOnComplete(null),
        /// so callers must treat null as "no ad" rather than as an error.
        /// </summary>
        public virtual void GetAd(OnAd aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_AD_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    if (response["ad"]!= null && response["ad"].HasValues) { 
                        aOnComplete(new Ad(response["ad"]));
                    } else {
                        aOnComplete(null);
                    }
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the item id as store_id and wraps the item object from the reply in a StoreItem.
        /// </summary>
        public virtual void GetStoreItem(int aItem, OnStoreItem aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("store_id", aItem.ToString());
            mApi.Request(CydeRio_Api.API_STORE_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new StoreItem(response["item"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Posts to whatever endpoint the caller passes in aUrl. On success the message field, not
        /// a fixed string, is handed to aOnComplete, so the useful payload travels in message for
        /// both outcomes.
        /// </summary>
        public virtual void GetStoreExternalUrl(int aItemId, string aUrl, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("store_id", aItemId.ToString());
            mApi.Request(aUrl, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete((string)response["message"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Expects an items array in a success reply and converts every child to a StoreItem in
        /// server order. The expiring-items and user-items calls below differ only in endpoint.
        /// </summary>
        public virtual void GetStoreItems(OnStoreItems aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_STORE_LISTITEMS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<StoreItem> lItems = new List<StoreItem>();
                    foreach (JToken lData in response["items"].Children()) {
                        lItems.Add(new StoreItem(lData));
                    }
                    aOnComplete(lItems);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Same shape as GetStoreItems, sent to the expiring-items endpoint with no parameters.
        /// </summary>
        public virtual void GetExpiringStoreItems(OnStoreItems aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_STORE_LISTEXPIRINGITEMS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<StoreItem> lItems = new List<StoreItem>();
                    foreach (JToken lData in response["items"].Children()) {
                        lItems.Add(new StoreItem(lData));
                    }
                    aOnComplete(lItems);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Same shape again, through the user's own store-items endpoint, with no user id sent.
        /// </summary>
        public virtual void GetUsersStoreItems(OnStoreItems aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_STORE_LISTUSER, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<StoreItem> lItems = new List<StoreItem>();
                    foreach (JToken lData in response["items"].Children()) {
                        lItems.Add(new StoreItem(lData));
                    }
                    aOnComplete(lItems);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// On success the callback receives the success field's own text, which at that point is
        /// always "true".
        /// </summary>
        public virtual void PurchaseItem(int aItemId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("store_id", aItemId.ToString());
            mApi.Request(CydeRio_Api.API_STORE_PURCHASEITEM, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete((string)response["success"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region ACTIONS

        /// <summary>
        /// Patches every cached Content with this id across all page states before the request is
        /// sent. It sets both the Privacy property and content_private in RawData so that later
        /// reads of either agree. The local edit stays even if the server then reports an error.
        /// Both callbacks may be null here.
        /// </summary>
        public virtual void UpdatePrivacy(int aContentId, string aPrivacy, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContentId.ToString());
            parameters.Add("privacy", aPrivacy??"");

            // Walks every page's DataSet. Null sets are skipped, and entries that are not Content
            // fail the is test and are ignored.
            foreach (KeyValuePair<string, PageState> lPageStateEntry in mPageStates) {
                if (lPageStateEntry.Value.DataSet != null) {
                    for (int i = 0; i < lPageStateEntry.Value.DataSet.Count; i++) {
                        if (lPageStateEntry.Value.DataSet[i] is Content) {
                            Content lCont = (Content)lPageStateEntry.Value.DataSet[i];
                            if (lCont.Id == aContentId) {
                                lCont.Privacy = aPrivacy;
                                lCont.RawData["content_private"] = new JValue(aPrivacy);
                            }
                        }
                    }
                }
            }

            mApi.Request(CydeRio_Api.API_CONTENT_PRIVACY, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    if (aOnComplete != null) {
                        aOnComplete("Success");
                    }
                } else {
                    if (aOnError != null) {
                        aOnError((string)response["message"]);
                    }
                }
            });
        }

        /// <summary>
        /// Before contacting the server, each matching action in the cached Content is marked done
        /// for this user and its TotalCompleted goes up by one, so a count of 4 shows 5 at once.
        /// SetRawActionComplete mirrors the flag into the raw data. Both callbacks may be null.
        /// </summary>
        public virtual void CompleteAction(int aActionId, int aContentId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContentId.ToString());
            parameters.Add("action_id", aActionId.ToString());

            //let the current page set handle the change properly (not the best way do do this but works for a quick hack)

            foreach (KeyValuePair<string, PageState> lPageStateEntry in mPageStates) {
                if (lPageStateEntry.Value.DataSet != null) {
                    for (int i = 0; i < lPageStateEntry.Value.DataSet.Count; i++) {
                        if (lPageStateEntry.Value.DataSet[i] is Content) {
                            Content lCont = (Content)lPageStateEntry.Value.DataSet[i];
                            if (lCont.Id == aContentId) {
                                for (int lj = 0; lj < lCont.Actions.Count; lj++) {
                                    if (lCont.Actions[lj].Id == aActionId) {
                                        lCont.Actions[lj].UserCompleted = true;
                                        lCont.Actions[lj].TotalCompleted++;

                                        lCont.SetRawActionComplete(aActionId, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            mApi.Request(CydeRio_Api.API_ACTION_COMPLETE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    // Reads the ids back out of parameters, so the tracked event carries exactly
                    // the strings that were sent.
                    CydeRio_Tracker.TrackEvent("ActionComplete", parameters["action_id"], parameters["content_id"]);
                    if (aOnComplete != null) {
                        aOnComplete("Success");
                    }
                } else {
                    if (aOnError != null) {
                        aOnError((string)response["message"]);
                    }
                }
            });
        }

        /// <summary>
        /// The mirror of CompleteAction: it clears UserCompleted and lowers TotalCompleted in every
        /// cached copy, so 5 shows as 4, then records ActionUncomplete with the tracker once the
        /// server confirms.
        /// </summary>
        public virtual void UnCompleteAction(int aActionId, int aContentId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContentId.ToString());
            parameters.Add("action_id", aActionId.ToString());

            //let the current page set handle the change properly (not the best way do do this but works for a quick hack)
            foreach (KeyValuePair<string, PageState> lPageStateEntry in mPageStates) {
                if (lPageStateEntry.Value.DataSet != null) {
                    for (int i = 0; i < lPageStateEntry.Value.DataSet.Count; i++) {
                        if (lPageStateEntry.Value.DataSet[i] is Content) {
                            Content lCont = (Content)lPageStateEntry.Value.DataSet[i];
                            if (lCont.Id == aContentId) {
                                for (int lj = 0; lj < lCont.Actions.Count; lj++) {
                                    if (lCont.Actions[lj].Id == aActionId) {
                                        lCont.Actions[lj].UserCompleted = false;
                                        lCont.Actions[lj].TotalCompleted--;

                                        lCont.SetRawActionComplete(aActionId, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            mApi.Request(CydeRio_Api.API_ACTION_UNCOMPLETE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    CydeRio_Tracker.TrackEvent("ActionUncomplete", parameters["action_id"], parameters["content_id"]); 
                    if (aOnComplete != null) {
                        aOnComplete("Success");
                    }
                } else {
                    if (aOnError != null) {
                        aOnError((string)response["message"]);
                    }
                }
            });
        }
        #endregion

        #region ITERATOR

        /// <summary>
        /// Sends iterator_id and wraps the reply's iterator object in a new ContentIterator.
        /// </summary>
        public virtual void GetIterator(int aIteratorId, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the same request as GetIterator but passes the iterator JSON on unparsed, for
        /// callers that read fields themselves.
        /// </summary>
        public virtual void GetIteratorJson(int aIteratorId, OnRawReturn aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(response["iterator"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Owner, content, type and state are all sent as decimal strings. The created iterator
        /// comes back from the reply.
        /// </summary>
        public virtual void CreateIterator(int aOwnerId, int aContentId, int aTypeId, int aState, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("owner_id", aOwnerId.ToString());
            parameters.Add("content_id", aContentId.ToString());
            parameters.Add("type_id", aTypeId.ToString());
            parameters.Add("state", aState.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_CREATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends iterator, content and type ids, and reports a fixed "Deleted" on success. Cached
        /// page states are left as they are.
        /// </summary>
        public virtual void DeleteIterator(int aIteratorId, int aIteratorType, int aContentId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            parameters.Add("content_id", aContentId.ToString());
            parameters.Add("type_id", aIteratorType.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_REMOVE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Deleted");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Unlike ListIterators, this sends the type as iterator_type together with the id, and
        /// returns a single ContentIterator.
        /// </summary>
        public virtual void GetLatestIterator(int aIteratorId, int aIteratorType, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            parameters.Add("iterator_type", aIteratorType.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_GETLATEST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// As in GetAd, a success reply whose iterator is missing or empty becomes
        /// aOnComplete(null). Callers must therefore handle "no iterator yet" as a normal result.
        /// </summary>
        public virtual void GetLatestIteratorByContentId(int aOwner, int aContentId, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_content_id", aContentId.ToString());
            parameters.Add("iterator_owner", aOwner.ToString());

            mApi.Request(CydeRio_Api.API_ITERATOR_GETLATESTBYCONTENT, parameters, delegate (JToken response)
            {
                if ((string)response["success"] == "true")
                {
                    if (response["iterator"] != null && response["iterator"].HasValues)
                    {
                        aOnComplete(new ContentIterator(response["iterator"]));
                    }
                    else 
                    {
                        aOnComplete(null);
                    }
                }
                else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Builds a new ContentIterator from the reply. The overload taking a ContentIterator
        /// instead refreshes that object in place.
        /// </summary>
        public virtual void IncrementIterator(int aIteratorId, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_INCREMENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void IncrementIterator(int aIteratorId, bool aAutoComplete, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            // bool.ToString gives "True"/"False", and ToLower turns that into "true"/"false".
            parameters.Add("auto_complete", aAutoComplete.ToString().ToLower());
            mApi.Request(CydeRio_Api.API_ITERATOR_INCREMENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the new position and returns a freshly built iterator. The ContentIterator
        /// overload below updates an existing object instead.
        /// </summary>
        public virtual void SetIteratorPosition(int aIteratorId, int aIteratorPostion, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            parameters.Add("iterator_position", aIteratorPostion.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_SETPOSITION, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Calls Process on the caller's own object with the reply and passes that same instance to
        /// aOnComplete, so every holder of the iterator sees the advanced state.
        /// </summary>
        public virtual void IncrementIterator(ContentIterator aIterator, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIterator.Id.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_INCREMENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aIterator.Process(response["iterator"]);
                    aOnComplete(aIterator);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Like the ContentIterator IncrementIterator overload, this updates aIterator in place
        /// through Process rather than allocating a new object.
        /// </summary>
        public virtual void SetIteratorPosition(ContentIterator aIterator, int aIteratorPostion, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIterator.Id.ToString());
            parameters.Add("iterator_position", aIteratorPostion.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_SETPOSITION, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aIterator.Process(response["iterator"]);
                    aOnComplete(aIterator);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Always asks for 50 suggestions; there is no paging parameter. Each entry of follow_users
        /// goes through CreateUser.
        /// </summary>
        public virtual void GetFollowSuggestions(OnUsers aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["num_suggestions"] = "50";
            mApi.Request(CydeRio_Api.API_FOLLOW_SUGGESTIONS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<User> lUsers = new List<User>();
                    foreach (JToken lData in response["follow_users"].Children()) {
                        lUsers.Add(CreateUser(lData));
                    }
                    aOnComplete(lUsers);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the same request as GetFollowSuggestions but hands the follow_users JSON array
        /// back unconverted.
        /// </summary>
        public virtual void GetFollowSuggestionsRaw(OnRawReturn aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["num_suggestions"] = "50";
            mApi.Request(CydeRio_Api.API_FOLLOW_SUGGESTIONS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(response["follow_users"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the new state value as iterator_state and returns the iterator rebuilt from the
        /// reply.
        /// </summary>
        public virtual void ChangeIteratorState(int aIteratorId, int aIteratorState, OnIterator aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("iterator_id", aIteratorId.ToString());
            parameters.Add("iterator_state", aIteratorState.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_CHANGESTATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new ContentIterator(response["iterator"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The iterators come back under the content key, not an iterators key, and are converted
        /// in server order.
        /// </summary>
        public virtual void ListIterators(int aPage, int aOwner, int aType, OnIteratorList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("iterator_owner", aOwner.ToString());
            parameters.Add("iterator_type", aType.ToString());
            mApi.Request(CydeRio_Api.API_ITERATOR_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<ContentIterator> lIterators = new List<ContentIterator>();
                    foreach (JToken lData in response["content"].Children()) {
                        lIterators.Add(new ContentIterator(lData));
                    }
                    aOnComplete(lIterators);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region BADGE

        /// <summary>
        /// Sends badge_id and wraps the reply's badge object in a Badge.
        /// </summary>
        public virtual void GetBadge(int aBadgeId, OnBadge aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("badge_id", aBadgeId.ToString());
            mApi.Request(CydeRio_Api.API_BADGE_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new Badge(response["badge"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Uses the same parameter and reply shape as GetBadge, against the reward endpoint.
        /// </summary>
        public virtual void RewardBadge(int aBadgeId, OnBadge aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("badge_id", aBadgeId.ToString());
            mApi.Request(CydeRio_Api.API_BADGE_REWARD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new Badge(response["badge"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Reads the badges array from the reply, one page at a time.
        /// </summary>
        public virtual void ListBadges(int aPage, OnBadgeList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            mApi.Request(CydeRio_Api.API_BADGE_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Badge> lBadges = new List<Badge>();
                    foreach (JToken lData in response["badges"].Children()) {
                        lBadges.Add(new Badge(lData));
                    }
                    aOnComplete(lBadges);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void ListCurrentBadges(int aBadgeId, int aPage, OnBadgeList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            mApi.Request(CydeRio_Api.API_BADGE_LISTCURRENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Badge> lBadges = new List<Badge>();
                    foreach (JToken lData in response["badges"].Children()) {
                        lBadges.Add(new Badge(lData));
                    }
                    aOnComplete(lBadges);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// for_user chooses whose completed badges are listed, and per_page sets the page size.
        /// </summary>
        public virtual void ListCompletedBadges(int aPage, int aPerPage, int aUserId, OnBadgeList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("for_user", aUserId.ToString());
            parameters.Add("per_page", aPerPage.ToString());
            mApi.Request(CydeRio_Api.API_BADGE_COMPLETED_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Badge> lBadges = new List<Badge>();
                    foreach (JToken lData in response["badges"].Children()) {
                        lBadges.Add(new Badge(lData));
                    }
                    aOnComplete(lBadges);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region CONTENT

        /// <summary>
        /// Name and both descriptions are sent exactly as passed. A null image or icon becomes an
        /// empty string. The updated Content is returned as a new object and is not patched into
        /// cached page states.
        /// </summary>
        public virtual void UpdateContentNameSocialImageAndDescription(int id, string aNewContentName, string aNewSocial, string aNewDescription, string aNewImage, string aNewIcon, OnContent aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", id.ToString());
            parameters.Add("content_name", aNewContentName);
            parameters.Add("content_description", aNewDescription);
            parameters.Add("content_social_description", aNewSocial);
            parameters.Add("content_image", aNewImage??"");
            parameters.Add("content_icon", aNewIcon??"");
            mApi.Request(CydeRio_Api.API_CONTENT_UPDATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new Content(response["content"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The mutator goes out under the key "mutator" here, while GetContentList sends its
        /// mutator under "mutation". A null mutator becomes an empty string.
        /// </summary>
        public virtual void GetContent(int aContentId, string aMutator, OnContent aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContentId.ToString());
            parameters.Add("mutator", aMutator??"");

            mApi.Request(CydeRio_Api.API_CONTENT_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new Content(response["content"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Fills in "Content" as the mutator.
        /// </summary>
        public virtual void GetContent(int aContentId, OnContent aOnComplete, OnError aOnError) {
            GetContent(aContentId, "Content", aOnComplete, aOnError);
        }

        /// <summary>
        /// Both slug and mutator fall back to empty strings when null.
        /// </summary>
        public virtual void GetContentBySlug(string aContentSlug, string aMutator, OnContent aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("slug", aContentSlug??"");
            parameters.Add("mutator", aMutator??"");
            
            mApi.Request(CydeRio_Api.API_CONTENT_GETBYSLUG, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new Content(response["content"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends content_id and reports a fixed confirmation string rather than the server's
        /// message.
        /// </summary>
        public virtual void ReportContent(int aUserId, int aContentId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContentId.ToString());
            mApi.Request(CydeRio_Api.API_CONTENT_REPORT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Reported To Moderator!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Drops every page state and the URL cache before the request, so all lists reload on next
        /// view even if the delete then fails.
        /// </summary>
        public virtual void DeleteContent(int aUserId, int aContentId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("content_id", aContentId.ToString());
            ResetPageStates();
            mApi.Request(CydeRio_Api.API_CONTENT_DELETE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Successfully Removed!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// A null search term is sent as an empty string. Content comes back under the content key.
        /// </summary>
        public virtual void SearchContentList(string aSearch, int aPage, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("search", aSearch??"");
            mApi.Request(CydeRio_Api.API_CONTENT_SEARCH, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The buckets are comma-joined, so ["a","b"] becomes "a,b". and_tags uses bool.ToString,
        /// giving "True" or "False". A null bucket list throws inside string.Join.
        /// </summary>
        public virtual void GetUserPreferredContent(int aPage, System.Collections.Generic.List<string> aBuckets, bool aAndTags, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("buckets", string.Join(",",aBuckets) ?? "");
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("and_tags", aAndTags.ToString());
            mApi.Request(CydeRio_Api.API_CONTENT_LISTPREFERRED, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Uses the same endpoint as SearchContentList with a comma-joined bucket list added.
        /// </summary>
        public virtual void SearchContentListExtended(List<string> aBuckets, string aSearch, int aPage, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("buckets", string.Join(",",aBuckets) ?? "");
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("search", aSearch??"");
            mApi.Request(CydeRio_Api.API_CONTENT_SEARCH, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Takes the buckets already formatted and targets the bucket-search endpoint instead.
        /// aBuckets is passed on without a null fallback.
        /// </summary>
        public virtual void SearchContentListExtended(string aBuckets, string aSearch, int aPage, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("buckets", aBuckets);
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("search", aSearch??"");
            mApi.Request(CydeRio_Api.API_CONTENT_SEARCH_BUCKETS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Posts to a caller-chosen endpoint. Buckets and tags must be non-null lists, because
        /// String.Join throws on a null collection.
        /// </summary>
        public virtual void GetContentListCustomUrl(string aUrl, int aPage, List<string> aBuckets, List<string> aTags, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            parameters.Add("sort", aSort.ToString());
            mApi.Request(aUrl, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Fills in "Content" as the mutator.
        /// </summary>
        public virtual void GetContentList(int aPage, int aNumPerPage, List<string> aBuckets, List<string> aTags, int aSort, OnContentList aOnComplete, OnError aOnError) {
            GetContentList(aPage, aNumPerPage, aBuckets, aTags, aSort, "Content", aOnComplete, aOnError);
        }

        /// <summary>
        /// The mutation key is added only for a non-null aMutator, so passing null omits it rather
        /// than sending an empty value.
        /// </summary>
        public virtual void GetContentList(int aPage, int aNumPerPage, List<string> aBuckets, List<string> aTags, int aSort, string aMutator, OnContentList aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());

            if (aMutator != null)
            {
                parameters.Add("mutation", aMutator??"");   
            }

            mApi.Request(CydeRio_Api.API_CONTENT_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Tags are added only when aTags is not null, so null leaves out the tag filter instead of
        /// throwing.
        /// </summary>
        public virtual void GetContentListByListId(int aPage, List<string> aTags, int aListId, int aNumPerPage, int aSort, OnContentList aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("list_id", aListId.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());
       
            if (aTags != null) {
                parameters.Add("tags", String.Join(",", aTags)??"");
            }

            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYUSERLIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The list ids are comma-joined under lists. Tags are optional, as in
        /// GetContentListByListId.
        /// </summary>
        public virtual void GetContentListByLists(int aPage, List<string> aTags, List<string> aLists, int aNumPerPage, int aSort, OnContentList aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("lists", String.Join(",", aLists)??"");
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());

            if (aTags != null) {
                parameters.Add("tags", String.Join(",", aTags)??"");
            }

            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYUSERLISTS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Buckets are required, while tags are optional and sent only when non-null.
        /// </summary>
        public virtual void GetContentByIterator(int aPage, List<string> aBuckets, List<string> aTags, int aNumPerPage, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            if (aTags != null) { 
                parameters.Add("tags", String.Join(",", aTags)??"");
            }

            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYITERATOR, parameters, delegate (JToken response)
            {
                if ((string)response["success"] == "true")
                {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children())
                    {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                }
                else
                {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The window in seconds and the popularity field name are passed straight through. The
        /// usual paging, bucket, tag and sort parameters go with them.
        /// </summary>
        public virtual void GetContentListByPopularity(int aPage, int aNumPerPage, int aSeconds, string aPopularityField, List<string> aBuckets, List<string> aTags, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());
            parameters.Add("popularity_field", aPopularityField);
            parameters.Add("seconds", aSeconds.ToString());

            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYPOPULARITY, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends no per_page, so the server's default page size applies.
        /// </summary>
        public virtual void GetLiveContentList(int aPage, List<string> aBuckets, List<string> aTags, int aSort, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            parameters.Add("sort", aSort.ToString());
            mApi.Request(CydeRio_Api.API_CONTENT_LISTLIVE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Always lists content by mUser, since the author id comes from the session user and not
        /// from an argument.
        /// </summary>
        public virtual void GetContentListByAuthor(int aPage, List<string> aBuckets, List<string> aTags, int aSort, CydeRio_Services.OnContentList aOnComplete, CydeRio_Services.OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("author", mUser.Id.ToString());
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            parameters.Add("sort", aSort.ToString());
            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYAUTHOR, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Buckets and tags are both comma-joined, and per_page sets the page size.
        /// </summary>
        public virtual void GetContentListByTags(int aPage, List<string> aBuckets, List<string> aTags, int aSort, int aNumPerPage, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());
            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYTAGS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void GetContentListByMultipleTagIds(bool requireAllTags, int aPage, List<string> aBuckets, List<string> aTagIds, int aSort, int aNumPerPage, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTagIds)??"");
            parameters.Add("sort", aSort.ToString());
            parameters.Add("per_page", aNumPerPage.ToString());
            // Lower-cased, so the flag arrives as "true" or "false".
            parameters.Add("require_all_tags", requireAllTags.ToString().ToLower());
            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYMULTIPLETAGIDS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends no sort or tags: only the page, buckets and action id.
        /// </summary>
        public virtual void GetContentListByAction(int aPage, List<string> aBuckets, int aActionId, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("action_id", aActionId.ToString());
            mApi.Request(CydeRio_Api.API_CONTENT_LISTBYACTION, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        
        /// <summary>
        /// Writes a console line before sending and another when the reply arrives, so the trace
        /// shows whether a response came back.
        /// </summary>
        public virtual void GetContentListByActionCompleted(int aPage, int aActionId, int aSort, List<string> aBuckets, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("action_id", aActionId.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            Console.WriteLine("GetContentListByActionCompleted");
            mApi.Request(CydeRio_Api.API_CONTENT_LISTACTIONCOMPLETE, parameters, delegate (JToken response) {
                Console.WriteLine("GetContentListByActionCompleted 1");
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The not-completed counterpart of the method above, with the same parameters and no
        /// console tracing.
        /// </summary>
        public virtual void GetContentListByActionUnCompleted(int aPage, int aActionId, int aSort, List<string> aBuckets, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("action_id", aActionId.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");

            mApi.Request(CydeRio_Api.API_CONTENT_LISTACTIONUNCOMPLETE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Adds a comma-joined tag filter to the completed-action list. Like its untagged sibling,
        /// it logs before the request and on reply.
        /// </summary>
        public virtual void GetContentListByActionCompletedByTags(int aPage, int aActionId, int aSort, List<string> aBuckets, List<string> aTags, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("action_id", aActionId.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            Console.WriteLine("GetContentListByActionCompletedByTags");
            mApi.Request(CydeRio_Api.API_CONTENT_LISTACTIONCOMPLETEBYTAGS, parameters, delegate (JToken response) {
                Console.WriteLine("GetContentListByActionCompletedByTags 1");
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The not-completed variant with tags. Buckets and tags must both be non-null lists.
        /// </summary>
        public virtual void GetContentListByActionUnCompletedByTags(int aPage, int aActionId, int aSort, List<string> aBuckets, List<string> aTags, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("action_id", aActionId.ToString());
            parameters.Add("sort", aSort.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");

            mApi.Request(CydeRio_Api.API_CONTENT_LISTACTIONUNCOMPLETEBYTAGS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends no sort or page size, only paging, buckets and tags.
        /// </summary>
        public virtual void GetContentListCommentedOn(int aPage, List<string> aBuckets, List<string> aTags, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            mApi.Request(CydeRio_Api.API_CONTENT_LISTCOMMENTED, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));                        
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Takes the same parameters as GetContentListCommentedOn, against the threaded-content
        /// endpoint.
        /// </summary>
        public virtual void GetContentListThreadedOn(int aPage, List<string> aBuckets, List<string> aTags, OnContentList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("buckets", String.Join(",", aBuckets)??"");
            parameters.Add("tags", String.Join(",", aTags)??"");
            mApi.Request(CydeRio_Api.API_CONTENT_LISTTHREADED, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Content> lContent = new List<Content>();
                    foreach (JToken lData in response["content"].Children()) {
                        lContent.Add(new Content(lData));
                    }
                    aOnComplete(lContent);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region USER LIST

        /// <summary>
        /// Reads the list array from the reply and wraps each entry in a UserList.
        /// </summary>
        public virtual void ListUserLists(OnUserInput_SelectUserListList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_USERLIST_LISTUSERLISTS, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<UserList> lLists = new List<UserList>();
                    foreach (JToken lData in response["list"].Children()) {
                        lLists.Add(new UserList(lData));
                    }
                    aOnComplete(lLists);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the list id and page. The notification entries also come back under the list key.
        /// </summary>
        public virtual void ListUserListsNotifications(int aListId, int aPageId, OnUserInput_SelectUserListNotifications aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["list_id"] = aListId.ToString();
            parameters["page_num"] = aPageId.ToString();
            mApi.Request(CydeRio_Api.API_USERLIST_LISTNOTIFICATIONS, parameters, delegate (JToken response) {

                if ((string)response["success"] == "true") {
                    List<UserListNotification> lItems = new List<UserListNotification>();
                    foreach (JToken lData in response["list"].Children()) {
                        lItems.Add(new UserListNotification(lData));
                    }
                    aOnComplete(lItems);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// A null name is sent as an empty string. The renamed list is rebuilt from the reply.
        /// </summary>
        public virtual void ChangeListName(string aListname, int aListId, OnUserInput_SelectUserList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["list_name"] = aListname??"";
            parameters["list_id"] = aListId.ToString();

            mApi.Request(CydeRio_Api.API_USERLIST_CHANGENAME, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new UserList(response["list"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Joins by list code rather than list id. The user level and referral id are sent as
        /// decimal strings.
        /// </summary>
        public virtual void AddUserToList(int aReferralId, string aListCode, int aUserLevel, OnUserInput_SelectUserList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["list_code"] = aListCode??"";
            parameters["user_level"] = aUserLevel.ToString();
            parameters["referral_id"] = aReferralId.ToString();

            mApi.Request(CydeRio_Api.API_USERLIST_ADDUSER, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new UserList(response["list"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Latitude and longitude are formatted with the invariant culture, so 40.7128 is sent as
        /// "40.7128" even where the local culture writes "40,7128".
        /// </summary>
        public virtual void CreateUserList(string aName, string aDescription, string aImage, decimal aLat, decimal aLong, int aMax, OnUserInput_SelectUserList aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["list_name"] = aName??"";
            parameters["list_description"] = aDescription??"";
            parameters["list_image"] = aImage??"";
            parameters["list_lat"] = aLat.ToString(System.Globalization.CultureInfo.InvariantCulture);
            parameters["list_long"] = aLong.ToString(System.Globalization.CultureInfo.InvariantCulture);
            parameters["list_max"] = aMax.ToString();
            
            mApi.Request(CydeRio_Api.API_USERLIST_CREATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new UserList(response["list"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Reports the literal "True" on success rather than the server's message.
        /// </summary>
        public virtual void ChangeUserLevel(int aUserToUpdate, int aListId, int aNewLevel, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("update_user_id", aUserToUpdate.ToString());
            parameters.Add("list_id", aListId.ToString());
            parameters.Add("new_level", aNewLevel.ToString());

            mApi.Request(CydeRio_Api.API_USERLIST_CHANGELEVEL, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("True");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the user to remove and the list id, and reports a fixed "True" on success.
        /// </summary>
        public virtual void RemoveUserFromList(int aUserToRemove, int aListId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("remove_id", aUserToRemove.ToString());
            parameters.Add("list_id", aListId.ToString());

            mApi.Request(CydeRio_Api.API_USERLIST_REMOVEUSER, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("True");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends only list_id and reports a fixed "True" on success.
        /// </summary>
        public virtual void DeactivateList(int aListId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("list_id", aListId.ToString());

            mApi.Request(CydeRio_Api.API_USERLIST_DEACTIVATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("True");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region NOTIFICATIONS

        /// <summary>
        /// Sends no parameters and wraps each entry of notifications in a Notification.
        /// </summary>
        public virtual void GetNotifications(OnNotifications aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_NOTIFICATIONS_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Notification> lNotifications = new List<Notification>();
                    foreach (JToken lData in response["notifications"].Children()) {
                        lNotifications.Add(new Notification(lData));
                    }
                    aOnComplete(lNotifications);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// unlimited defaults to true, which adds unlimited=true. Passing false leaves the key out
        /// entirely rather than sending "false". The count field must be present and integral for
        /// the int cast.
        /// </summary>
        public virtual void GetNotificationsCount(OnCount aOnComplete, OnError aOnError, bool unlimited = true) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (unlimited)
            {
                parameters.Add("unlimited", "true");
            }
            mApi.Request(CydeRio_Api.API_NOTIFICATIONS_COUNT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete((int)response["count"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Returns the count field cast to int, with no parameters sent.
        /// </summary>
        public virtual void GetUnreadConversationsCount(OnCount aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_THREAD_UNREAD_COUNT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete((int)response["count"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Has the same shape as GetUnreadConversationsCount, against the friend-request endpoint.
        /// </summary>
        public virtual void GetFriendRequestsCount(OnCount aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_FRIENDREQUESTS_COUNT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete((int)response["count"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends no parameters, so the server decides the scope from the session. A fixed
        /// confirmation goes back on success.
        /// </summary>
        public virtual void NotificationsDeleteUser(OnSuccess aOnComplete, OnError aOnError)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            mApi.Request(CydeRio_Api.API_NOTIFICATIONS_DELETEUSER, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Notifications Deleted");
                }
                else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends notification_id and reports a fixed confirmation on success.
        /// </summary>
        public virtual void NotificationMarkAsRead(int aNotificationId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("notification_id", aNotificationId.ToString());
            mApi.Request(CydeRio_Api.API_NOTIFICATIONS_MARKASREAD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Notification Marked!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region THREAD
        /// <summary>
        /// Sends type, link, filter and page. The threads come back in a threads array.
        /// </summary>
        public virtual void ListThreadsByUserAndType(int aThreadType, int aThreadLink, int aThreadFilter, int aPage, OnThreads aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_type", aThreadType.ToString());
            parameters.Add("thread_link", aThreadLink.ToString());
            parameters.Add("thread_filter", aThreadFilter.ToString());
            parameters.Add("page_num", aPage.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_LISTUSERBYTYPE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<CHThread> lThreads = new List<CHThread>();
                    foreach (JToken lData in response["threads"].Children()) {
                        lThreads.Add(new CHThread(lData));
                    }
                    aOnComplete(lThreads);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Lists replies under one parent thread, one page at a time.
        /// </summary>
        public virtual void ListThreadsByParent(int aThreadParent, int aPage, OnThreads aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_parent", aThreadParent.ToString());
            parameters.Add("page_num", aPage.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_LISTBYPARENT, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<CHThread> lThreads = new List<CHThread>();
                    foreach (JToken lData in response["threads"].Children()) {
                        lThreads.Add(new CHThread(lData));
                    }
                    aOnComplete(lThreads);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Passes sort 0 to the overload below.
        /// </summary>
        public virtual void ListThreads(int aThreadType, int aThreadLink, int aThreadFilter, int aPage, OnThreads aOnComplete, OnError aOnError) {
            ListThreads(aThreadType, aThreadLink, aThreadFilter, aPage, 0, aOnComplete, aOnError);
        }

        /// <summary>
        /// Builds the same parameters as ListThreadsByUserAndType plus sort, against the general
        /// thread-list endpoint.
        /// </summary>
        public virtual void ListThreads(int aThreadType, int aThreadLink, int aThreadFilter, int aPage, int aSort, OnThreads aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_type", aThreadType.ToString());
            parameters.Add("thread_link", aThreadLink.ToString());
            parameters.Add("thread_filter", aThreadFilter.ToString());
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("sort", aSort.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_LIST, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<CHThread> lThreads = new List<CHThread>();
                    foreach (JToken lData in response["threads"].Children()) {
                        lThreads.Add(new CHThread(lData));
                    }
                    aOnComplete(lThreads);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Hands back a list even for a single id, because the reply is read from a threads array.
        /// </summary>
        public virtual void GetThread(int aThreadId, OnThreads aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_id", aThreadId.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<CHThread> lThreads = new List<CHThread>();
                    foreach (JToken lData in response["threads"].Children()) {
                        lThreads.Add(new CHThread(lData));
                    }
                    aOnComplete(lThreads);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The success callback takes no arguments.
        /// </summary>
        public virtual void MarkThreadAsRead(int aThreadId, OnUserInput_Empty aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_id", aThreadId.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_MARKASREAD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete();
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Uses the popularity endpoint with the same filters as ListThreads, but sends no sort.
        /// </summary>
        public virtual void ListPopularThreads(int aThreadType, int aThreadLink, int aThreadFilter, int aPage, OnThreads aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_type", aThreadType.ToString());
            parameters.Add("thread_link", aThreadLink.ToString());
            parameters.Add("thread_filter", aThreadFilter.ToString());
            parameters.Add("page_num", aPage.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_LISTPOPULARITY, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<CHThread> lThreads = new List<CHThread>();
                    foreach (JToken lData in response["threads"].Children()) {
                        lThreads.Add(new CHThread(lData));
                    }
                    aOnComplete(lThreads);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Reports the fixed text "Honor Complete!" on success.
        /// </summary>
        public virtual void LikeThread(int aThreadId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_id", aThreadId.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_LIKE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Honor Complete!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Reports the same fixed text as LikeThread.
        /// </summary>
        public virtual void DislikeThread(int aThreadId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_id", aThreadId.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_DISLIKE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete("Honor Complete!");
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Passes the success field's text to aOnComplete. Cached response counts are not lowered.
        /// </summary>
        public virtual void DeleteThread(int aThreadId, OnSuccess aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_id", aThreadId.ToString());
            mApi.Request(CydeRio_Api.API_THREAD_DELETE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete((string)response["success"]);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Image and description are sent as passed, with no null fallback.
        /// </summary>
        public virtual void UpdateThread(int aThreadId, string aDescription, string aImage, OnThread aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_id", aThreadId.ToString());
            parameters.Add("thread_image", aImage);
            parameters.Add("thread_description", aDescription);
            mApi.Request(CydeRio_Api.API_THREAD_UPDATE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new CHThread(response["thread"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The URL cache is cleared before sending, even if the request later fails. On success,
        /// every cached Content whose Id equals the new thread's Link gets NumResponses plus one
        /// and Commented set, so 7 replies show as 8, and this happens before aOnComplete runs.
        /// </summary>
        public virtual void AddThread(Dictionary<string, string> aParams, OnThread aOnComplete, OnError aOnError) {
            mApi.ClearUrlCache();
            mApi.Request(CydeRio_Api.API_THREAD_ADD, aParams, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    CHThread lThread = new CHThread(response["thread"]);

                    foreach (KeyValuePair<string, PageState> lPageStateEntry in mPageStates) {
                        if (lPageStateEntry.Value.DataSet != null) {
                            for (int i = 0; i < lPageStateEntry.Value.DataSet.Count; i++) {
                                if (lPageStateEntry.Value.DataSet[i] is Content) {
                                    Content lCont = (Content)lPageStateEntry.Value.DataSet[i];
                                    if (lCont.Id == lThread.Link) {
                                        lCont.NumResponses++;
                                        lCont.Commented = true;
                                    }
                                }
                            }
                        }
                    }
                    aOnComplete(lThread);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Builds the parameter set itself and then follows the same cache-clear and count-patch
        /// path as the dictionary overload.
        /// </summary>
        public virtual void AddThread(int aLink, int aType, int aParent, int aFilter, string aComment, string aImage, OnThread aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_description", aComment);
            parameters.Add("thread_image", aImage);
            parameters.Add("thread_link", aLink.ToString());
            parameters.Add("thread_type", aType.ToString());
            parameters.Add("thread_filter", aFilter.ToString());
            parameters.Add("thread_parent", aParent.ToString());
            mApi.ClearUrlCache();
            mApi.Request(CydeRio_Api.API_THREAD_ADD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    CHThread lThread = new CHThread(response["thread"]);

                    foreach (KeyValuePair<string, PageState> lPageStateEntry in mPageStates) {
                        if (lPageStateEntry.Value.DataSet != null) {
                            for (int i = 0; i < lPageStateEntry.Value.DataSet.Count; i++) {
                                if (lPageStateEntry.Value.DataSet[i] is Content) {
                                    Content lCont = (Content)lPageStateEntry.Value.DataSet[i];
                                    if (lCont.Id == lThread.Link) {
                                        lCont.NumResponses++;
                                        lCont.Commented = true;
                                    }
                                }
                            }
                        }
                    }

                    aOnComplete(lThread);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Identical to the overload above except for the added thread_video field.
        /// </summary>
        public virtual void AddThread(int aLink, int aType, int aParent, int aFilter, string aComment, string aImage, string aVideo, OnThread aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("thread_description", aComment);
            parameters.Add("thread_image", aImage);
            parameters.Add("thread_video", aVideo);
            parameters.Add("thread_link", aLink.ToString());
            parameters.Add("thread_type", aType.ToString());
            parameters.Add("thread_filter", aFilter.ToString());
            parameters.Add("thread_parent", aParent.ToString());
            mApi.ClearUrlCache();
            mApi.Request(CydeRio_Api.API_THREAD_ADD, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    CHThread lThread = new CHThread(response["thread"]);

                    foreach (KeyValuePair<string, PageState> lPageStateEntry in mPageStates) {
                        if (lPageStateEntry.Value.DataSet != null) {
                            for (int i = 0; i < lPageStateEntry.Value.DataSet.Count; i++) {
                                if (lPageStateEntry.Value.DataSet[i] is Content) {
                                    Content lCont = (Content)lPageStateEntry.Value.DataSet[i];
                                    if (lCont.Id == lThread.Link) {
                                        lCont.NumResponses++;
                                        lCont.Commented = true;
                                    }
                                }
                            }
                        }
                    }

                    aOnComplete(lThread);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }
        #endregion

        #region TAGS

        /// <summary>
        /// Returns the same mUser object that the login-style calls refresh in place.
        /// </summary>
        public virtual User GetUser() {
            return mUser;
        }
        #endregion

        #region ACTIVITY

        /// <summary>
        /// Sends only the page number and wraps each activity entry in a UserActivity.
        /// </summary>
        public virtual void GetUserActivity(int aPage, OnActivity aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            mApi.Request(CydeRio_Api.API_USER_LISTACTIVITY, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<UserActivity> lActivities = new List<UserActivity>();
                    foreach (JToken lData in response["activity"].Children()) {
                        lActivities.Add(new UserActivity(lData));
                    }
                    aOnComplete(lActivities);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        public virtual void GetUserActivityByTypes(int aPage, string aActivityTypes, OnActivity aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            // The types are wrapped in parentheses, so "1,4" becomes "(1,4)". A null value gives
            // "()", because string concatenation treats null as empty.
            parameters.Add("activity_types", "(" + aActivityTypes + ")");
            mApi.Request(CydeRio_Api.API_USER_LISTACTIVITYBYTYPE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<UserActivity> lActivities = new List<UserActivity>();
                    foreach (JToken lData in response["activity"].Children()) {
                        lActivities.Add(new UserActivity(lData));
                    }
                    aOnComplete(lActivities);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Wraps the action types in parentheses the same way, but sends them under action_types to
        /// a different endpoint.
        /// </summary>
        public virtual void GetUserActivityByActionTypes(int aPage, string aActivityTypes, OnActivity aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("page_num", aPage.ToString());
            parameters.Add("action_types", "(" + aActivityTypes + ")");
            mApi.Request(CydeRio_Api.API_USER_LISTACTIVITYBYACTIONTYPE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<UserActivity> lActivities = new List<UserActivity>();
                    foreach (JToken lData in response["activity"].Children()) {
                        lActivities.Add(new UserActivity(lData));
                    }
                    aOnComplete(lActivities);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// The tag id is taken and sent as a string, unchanged.
        /// </summary>
        public virtual void GetTagById(string aTagId, OnTag aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("tag_id", aTagId);
            mApi.Request(CydeRio_Api.API_TAG_GET, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    aOnComplete(new Tag(response["tag"]));
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        /// <summary>
        /// Sends the tag type as given. The tags come back under the content key.
        /// </summary>
        public virtual void GetTagsOfType(string aTagType, OnTags aOnComplete, OnError aOnError) {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("tag_type", aTagType);
            mApi.Request(CydeRio_Api.API_TAGS_LIST_BY_TYPE, parameters, delegate (JToken response) {
                if ((string)response["success"] == "true") {
                    List<Tag> lTag = new List<Tag>();
                    foreach (JToken lData in response["content"].Children()) {
                        lTag.Add(new Tag(lData));
                    }
                    aOnComplete(lTag);
                } else {
                    aOnError((string)response["message"]);
                }
            });
        }

        #endregion

        #endregion
    }
}
