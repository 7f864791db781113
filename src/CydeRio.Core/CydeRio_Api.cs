using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace CydeRio.Core
{
    // HTTP transport of the JSON API: a form POST to Config.APP_API_LOCATION + endpoint (or to a full url),
    // with the signed-in user's credentials added, the answer parsed and handed back on the UI thread.
    public class CydeRio_Api
    {
        /// <summary>
        /// Both Request and RawGetRequest call this through CydeRio_Tools.RunOnUIThread, never on
        /// the network callback thread.
        /// </summary>
        public delegate void OnApiComplete(JToken aResponse);

        // Endpoint paths: "api_" + the name after API_ in lower case + ".php" (the backend stand-in uses the same rule).
        public const string API_ACTION_COMPLETE = "api_action_complete.php";
        public const string API_ACTION_UNCOMPLETE = "api_action_uncomplete.php";
        public const string API_AD_GET = "api_ad_get.php";
        public const string API_BADGE_COMPLETED_LIST = "api_badge_completed_list.php";
        public const string API_BADGE_GET = "api_badge_get.php";
        public const string API_BADGE_LIST = "api_badge_list.php";
        public const string API_BADGE_LISTCURRENT = "api_badge_listcurrent.php";
        public const string API_BADGE_REWARD = "api_badge_reward.php";
        public const string API_CONFIG_GET = "api_config_get.php";
        public const string API_CONTENT_CREATE = "api_content_create.php";
        public const string API_CONTENT_DELETE = "api_content_delete.php";
        public const string API_CONTENT_GET = "api_content_get.php";
        public const string API_CONTENT_GETBYSLUG = "api_content_getbyslug.php";
        public const string API_CONTENT_LIST = "api_content_list.php";
        public const string API_CONTENT_LISTACTIONCOMPLETE = "api_content_listactioncomplete.php";
        public const string API_CONTENT_LISTACTIONCOMPLETEBYTAGS = "api_content_listactioncompletebytags.php";
        public const string API_CONTENT_LISTACTIONUNCOMPLETE = "api_content_listactionuncomplete.php";
        public const string API_CONTENT_LISTACTIONUNCOMPLETEBYTAGS = "api_content_listactionuncompletebytags.php";
        public const string API_CONTENT_LISTBYACTION = "api_content_listbyaction.php";
        public const string API_CONTENT_LISTBYAUTHOR = "api_content_listbyauthor.php";
        public const string API_CONTENT_LISTBYITERATOR = "api_content_listbyiterator.php";
        public const string API_CONTENT_LISTBYMULTIPLETAGIDS = "api_content_listbymultipletagids.php";
        public const string API_CONTENT_LISTBYPOPULARITY = "api_content_listbypopularity.php";
        public const string API_CONTENT_LISTBYTAGS = "api_content_listbytags.php";
        public const string API_CONTENT_LISTBYUSERLIST = "api_content_listbyuserlist.php";
        public const string API_CONTENT_LISTBYUSERLISTS = "api_content_listbyuserlists.php";
        public const string API_CONTENT_LISTCOMMENTED = "api_content_listcommented.php";
        public const string API_CONTENT_LISTLIVE = "api_content_listlive.php";
        public const string API_CONTENT_LISTPREFERRED = "api_content_listpreferred.php";
        public const string API_CONTENT_LISTTHREADED = "api_content_listthreaded.php";
        public const string API_CONTENT_PRIVACY = "api_content_privacy.php";
        public const string API_CONTENT_REPORT = "api_content_report.php";
        public const string API_CONTENT_SEARCH = "api_content_search.php";
        public const string API_CONTENT_SEARCH_BUCKETS = "api_content_search_buckets.php";
        public const string API_CONTENT_UPDATE = "api_content_update.php";
        public const string API_FOLLOW_SUGGESTIONS = "api_follow_suggestions.php";
        public const string API_FRIENDREQUESTS_COUNT = "api_friendrequests_count.php";
        public const string API_FRIEND_REMOVE = "api_friend_remove.php";
        public const string API_ITERATOR_CHANGESTATE = "api_iterator_changestate.php";
        public const string API_ITERATOR_CREATE = "api_iterator_create.php";
        public const string API_ITERATOR_GET = "api_iterator_get.php";
        public const string API_ITERATOR_GETLATEST = "api_iterator_getlatest.php";
        public const string API_ITERATOR_GETLATESTBYCONTENT = "api_iterator_getlatestbycontent.php";
        public const string API_ITERATOR_INCREMENT = "api_iterator_increment.php";
        public const string API_ITERATOR_LIST = "api_iterator_list.php";
        public const string API_ITERATOR_REMOVE = "api_iterator_remove.php";
        public const string API_ITERATOR_SETPOSITION = "api_iterator_setposition.php";
        public const string API_NOTIFICATIONS_COUNT = "api_notifications_count.php";
        public const string API_NOTIFICATIONS_DELETEUSER = "api_notifications_deleteuser.php";
        public const string API_NOTIFICATIONS_LIST = "api_notifications_list.php";
        public const string API_NOTIFICATIONS_MARKASREAD = "api_notifications_markasread.php";
        public const string API_PHOTO_UPLOAD = "api_photo_upload.php";
        public const string API_STORE_GET = "api_store_get.php";
        public const string API_STORE_LISTEXPIRINGITEMS = "api_store_listexpiringitems.php";
        public const string API_STORE_LISTITEMS = "api_store_listitems.php";
        public const string API_STORE_LISTUSER = "api_store_listuser.php";
        public const string API_STORE_PURCHASEITEM = "api_store_purchaseitem.php";
        public const string API_TAGS_LIST_BY_TYPE = "api_tags_list_by_type.php";
        public const string API_TAG_GET = "api_tag_get.php";
        public const string API_THREAD_ADD = "api_thread_add.php";
        public const string API_THREAD_DELETE = "api_thread_delete.php";
        public const string API_THREAD_DISLIKE = "api_thread_dislike.php";
        public const string API_THREAD_GET = "api_thread_get.php";
        public const string API_THREAD_LIKE = "api_thread_like.php";
        public const string API_THREAD_LIST = "api_thread_list.php";
        public const string API_THREAD_LISTBYPARENT = "api_thread_listbyparent.php";
        public const string API_THREAD_LISTPOPULARITY = "api_thread_listpopularity.php";
        public const string API_THREAD_LISTUSERBYTYPE = "api_thread_listuserbytype.php";
        public const string API_THREAD_MARKASREAD = "api_thread_markasread.php";
        public const string API_THREAD_UNREAD_COUNT = "api_thread_unread_count.php";
        public const string API_THREAD_UPDATE = "api_thread_update.php";
        public const string API_USERLIST_ADDUSER = "api_userlist_adduser.php";
        public const string API_USERLIST_CHANGELEVEL = "api_userlist_changelevel.php";
        public const string API_USERLIST_CHANGENAME = "api_userlist_changename.php";
        public const string API_USERLIST_CREATE = "api_userlist_create.php";
        public const string API_USERLIST_DEACTIVATE = "api_userlist_deactivate.php";
        public const string API_USERLIST_LISTNOTIFICATIONS = "api_userlist_listnotifications.php";
        public const string API_USERLIST_LISTUSERLISTS = "api_userlist_listuserlists.php";
        public const string API_USERLIST_REMOVEUSER = "api_userlist_removeuser.php";
        public const string API_USER_ADDDEVICE = "api_user_adddevice.php";
        public const string API_USER_ADDDEVICENOPUSHWOOSH = "api_user_adddevicenopushwoosh.php";
        public const string API_USER_ADDPREFERREDTAGBYNAME = "api_user_addpreferredtagbyname.php";
        public const string API_USER_ADDPREFFEREDTAG = "api_user_addprefferedtag.php";
        public const string API_USER_AUTHENTICATE = "api_user_authenticate.php";
        public const string API_USER_BLOCK = "api_user_block.php";
        public const string API_USER_CREATEACCOUNT = "api_user_createaccount.php";
        public const string API_USER_GET = "api_user_get.php";
        public const string API_USER_GETBASIC = "api_user_getbasic.php";
        public const string API_USER_LISTACTIVITY = "api_user_listactivity.php";
        public const string API_USER_LISTACTIVITYBYACTIONTYPE = "api_user_listactivitybyactiontype.php";
        public const string API_USER_LISTACTIVITYBYTYPE = "api_user_listactivitybytype.php";
        public const string API_USER_LISTBYPREFERREDTAG = "api_user_listbypreferredtag.php";
        public const string API_USER_LOGIN = "api_user_login.php";
        public const string API_USER_LOGINWITHFACEBOOK = "api_user_loginwithfacebook.php";
        public const string API_USER_MERGEWITHFACEBOOK = "api_user_mergewithfacebook.php";
        public const string API_USER_MESSAGE = "api_user_message.php";
        public const string API_USER_MESSAGE_LIST = "api_user_message_list.php";
        public const string API_USER_REMOVEPREFFEREDTAGBYNAME = "api_user_removeprefferedtagbyname.php";
        public const string API_USER_REPORT = "api_user_report.php";
        public const string API_USER_RESETPASSWORD = "api_user_resetpassword.php";
        public const string API_USER_SYNCTAGSOFTYPE = "api_user_synctagsoftype.php";
        public const string API_USER_UPDATEACCOUNT = "api_user_updateaccount.php";
        public const string API_USER_UPLOADPHOTO = "api_user_uploadphoto.php";
        public const string API_USER_UPLOADPHOTOS3 = "api_user_uploadphotos3.php";

        // Successful answers of reads (get, list, search, count) are kept this long per url and parameters;
        // any other call changes the backend, so its answer is not kept and what was kept is dropped.
        public static int CACHE_SECONDS = 60;

        /// <summary>
        /// Only the last path segment is tested, and the regex has no anchors.
        /// "api_content_getbyslug.php" and "api_userlist_listnotifications.php" count as reads.
        /// "api_action_complete.php" and "api_userlist_adduser.php" do not, because "list" there
        /// has no underscore right before it.
        /// </summary>
        static bool IsRead(string aUrl)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(aUrl.Substring(aUrl.LastIndexOf('/') + 1), "_(get|list|search|count|suggestions)");
        }

        /// <summary>
        /// The credentials are read from this user on every call, so a login or logout on the same
        /// object applies to the next request.
        /// </summary>
        protected User mUser;
        /// <summary>
        /// Maps the cache key to (UTC expiry, answer). Answers are written from RestSharp's
        /// callback thread, so every access takes the lock.
        /// </summary>
        protected Dictionary<string, KeyValuePair<DateTime, JToken>> mCache = new Dictionary<string, KeyValuePair<DateTime, JToken>>();

        public CydeRio_Api(User aUser)
        {
            mUser = aUser;
        }

        public virtual void Request(string aUrl, Dictionary<string, string> aParams, OnApiComplete aOnComplete)
        {
            Request(aUrl, aParams, aOnComplete, false);
        }

        // aSkipCache: always ask the server and keep nothing (used for the user's own record).
        public virtual void Request(string aUrl, Dictionary<string, string> aParams, OnApiComplete aOnComplete, bool aSkipCache)
        {
            // Works on a copy, so the implicit parameters below never show up in the caller's
            // dictionary.
            Dictionary<string, string> lParams = aParams != null ? new Dictionary<string, string>(aParams) : new Dictionary<string, string>();
            // A value the caller already set for any of these names is kept.
            AddImplicitParam(lParams, "user_id", mUser.Id.ToString());
            AddImplicitParam(lParams, "user_password", mUser.PasswordMD5);
            AddImplicitParam(lParams, "token", mUser.Token);
            AddImplicitParam(lParams, "salt", Config.APP_KEY);
            AddImplicitParam(lParams, "app", Config.APP_ID);

            // Sorting ordinally makes the key independent of insertion order: {b=2, a=1} on
            // "api_x_get.php" keys as "api_x_get.php?a=1&b=2&..." The credentials are part of the
            // key, so each user gets separate entries.
            string lKey = aUrl + "?" + string.Join("&", lParams.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
            bool lRead = IsRead(aUrl);
            if (!aSkipCache && lRead)
            {
                JToken lCached = null;
                lock (mCache)
                {
                    KeyValuePair<DateTime, JToken> lEntry;
                    // An expired entry is skipped but not removed; it stays until it is
                    // overwritten or the cache is cleared.
                    if (mCache.TryGetValue(lKey, out lEntry) && lEntry.Key > DateTime.UtcNow)
                    {
                        // Callers get a clone, so changing an answer never alters the kept copy.
                        lCached = lEntry.Value.DeepClone();
                    }
                }
                if (lCached != null)
                {
                    // A cached answer skips OnAnswer, so stats and messages in it are not applied
                    // a second time.
                    CydeRio_Tools.RunOnUIThread(() => aOnComplete?.Invoke(lCached));
                    return;
                }
            }

            // A full url is posted to as given, and Config.APP_API_LOCATION is ignored for it.
            bool lAbsolute = aUrl.StartsWith("http://") || aUrl.StartsWith("https://");
            RestClient lClient = new RestClient(lAbsolute ? aUrl : Config.APP_API_LOCATION);
            RestRequest lRequest = lAbsolute ? new RestRequest(Method.POST) : new RestRequest(aUrl, Method.POST);
            foreach (KeyValuePair<string, string> p in lParams)
            {
                // A null value is sent as an empty string.
                lRequest.AddParameter(p.Key, p.Value ?? "");
            }

            lClient.ExecuteAsync(lRequest, response =>
            {
                JToken lResult = Parse(response);
                // Any non-read answer, failed or not and even with aSkipCache, empties the whole
                // cache. For reads, only answers with success "true" are kept, so a failure is
                // retried over the network.
                if (!lRead)
                {
                    ClearUrlCache();
                }
                else if (!aSkipCache && (string)lResult["success"] == "true")
                {
                    lock (mCache)
                    {
                        // The expiry is fixed when the answer is stored, e.g. now + 60 s. Changing
                        // CACHE_SECONDS later affects only new entries.
                        mCache[lKey] = new KeyValuePair<DateTime, JToken>(DateTime.UtcNow.AddSeconds(CACHE_SECONDS), lResult.DeepClone());
                    }
                }
                CydeRio_Tools.RunOnUIThread(() =>
                {
                    // OnAnswer runs first, so the user's stats and the messages are already
                    // handled when the caller's callback sees the answer.
                    OnAnswer(lResult);
                    aOnComplete?.Invoke(lResult);
                });
            });
        }

        // What a fresh answer brings besides its data: the user's new stats (an action's or a purchase's
        // xp_reward, coin_reward and user) and the messages to show (a badge's progress, a track step).
        protected virtual void OnAnswer(JToken aResult)
        {
            // Success is compared as the string "true", which is why Failure also writes a string.
            if ((string)aResult["success"] != "true") return;
            // Stats change only when both coin_reward and user are present, and only for the app's
            // current user. An instance built for another user leaves them alone.
            if (aResult["coin_reward"] != null && aResult["user"] != null && CydeRio_App.INSTANCE != null && mUser == CydeRio_App.INSTANCE.currentUser) mUser.UpdateStats(aResult);
            if (aResult["messages"] is JArray && CydeRio_App.INSTANCE != null && CydeRio_App.INSTANCE.ProcessMessageDelegate != null)
            {
                // Every element of "messages" becomes one UserMessage, and they are handed over
                // together as a single list.
                CydeRio_App.INSTANCE.ProcessMessageDelegate(aResult["messages"].Select(m => new UserMessage(m)).ToList());
            }
        }

        // A plain GET of any url: no parameters, no cache; a body that is not JSON comes back as its message.
        public virtual void RawGetRequest(string aUrl, OnApiComplete aOnComplete)
        {
            // No credentials, no cache and no OnAnswer are involved here; only Parse and the
            // UI-thread hand-off are shared with Request.
            new RestClient(aUrl).ExecuteAsync(new RestRequest(Method.GET), response =>
            {
                JToken lResult = Parse(response);
                CydeRio_Tools.RunOnUIThread(() => aOnComplete?.Invoke(lResult));
            });
        }

        public virtual void ClearUrlCache()
        {
            lock (mCache)
            {
                mCache.Clear();
            }
        }

        /// <summary>
        /// The "?" keeps the match exact: clearing "api_thread_list.php" leaves
        /// "api_thread_listbyparent.php" entries alone.
        /// </summary>
        public virtual void ClearUrlCache(string aUrl)
        {
            lock (mCache)
            {
                foreach (string lKey in mCache.Keys.Where(k => k.StartsWith(aUrl + "?")).ToList())
                {
                    mCache.Remove(lKey);
                }
            }
        }

        /// <summary>
        /// A key the caller set, even to null, is left as it is.
        /// </summary>
        protected static void AddImplicitParam(Dictionary<string, string> aParams, string aName, string aValue)
        {
            if (!aParams.ContainsKey(aName))
            {
                aParams[aName] = aValue ?? "";
            }
        }

        // Always an object with "success": a failed request or a body that is not a JSON object gives success "false".
        public static JToken Parse(IRestResponse aResponse)
        {
            // This covers a transport error or an empty body. With no error message, the text is
            // "No Network Connection".
            if (aResponse.ErrorException != null || string.IsNullOrEmpty(aResponse.Content))
            {
                return Failure(aResponse.ErrorMessage ?? "No Network Connection");
            }
            try
            {
                JToken lToken = JToken.Parse(aResponse.Content);
                // A JSON array or scalar body is also a failure, with the raw body as its message.
                return lToken is JObject ? lToken : Failure(aResponse.Content);
            }
            catch (Exception)
            {
                return Failure(aResponse.Content);
            }
        }

        protected static JObject Failure(string aMessage)
        {
            return new JObject { ["success"] = "false", ["message"] = aMessage };
        }
    }
}
