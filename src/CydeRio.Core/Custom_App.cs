/*
 * Application controller subclass for this app. The constructor records it as CINSTANCE, and the
 * services object it creates is a Custom_Services. When configs load, it hooks screen and event
 * tracking into CydeRio_Tracker before the base applies the config. TrackCustomScreen sends a GET
 * request with the screen, device and login details in its query string to the tracking path under
 * Config.APP_TRACKING_LOCATION, and ignores the answer. The constants name the buckets, button
 * actions, custom urls, tag type and action ids used by the panels. GetSortListDelegate maps a
 * list's first bucket to the sort options shown for that list.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using BrateLin;
using System.Web;
using Android.Support.V4.App;
using Android.OS;
using Android;
using Android.Content;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Newtonsoft.Json.Linq;
using Android.Media;
using Square.Picasso;
using Android.Runtime;
using Java.Lang;
using CydeRio.Core;
using static Android.Widget.EditText;
using Android.Provider;

namespace CydeRio.Core
{
    public class Custom_App : CydeRio_App
    {
        /// <summary>
        /// The same object as CydeRio_App.INSTANCE, typed as Custom_App; set in the constructor.
        /// </summary>
        public static Custom_App CINSTANCE;
        public event CydeRio_Services.OnRawReturn OnPlayerMetadata;

        /// <summary>
        /// These style values keep their trailing semicolon so they can be placed directly into CSS
        /// declarations.
        /// </summary>
        public static string HTML_FONT_FAMILY = "Helvetica;";
        public static string HTML_FONT_SIZE = "16px;";
        public static string HTML_FONT_SIZE_LARGE = "22px;";
        public static string HTML_EDGEPADDING_SIZE = "17px;";
        public static bool IsIPhoneX = false;

        public const string BUTTON_ACTION_STARTITERATOR = "StartIterator";
        public const string BUTTON_ACTION_CONTINUEITERATOR = "ContinueIterator";
        public const string BUTTON_ACTION_FOCUS5 = "focus5";
        public const string BUTTON_ACTION_EDITPOST = "edit_post";
        public const string BUTTON_ACTION_IPRAYED = "iPrayed";
        public const string BUTTON_ACTION_PRAISEREPORT = "PraiseReport";
        public const string BUTTON_ACTION_ADDCOMMITMENT = "create_commitment";
        public const string BUTTON_ACTION_EDITCOMMITMENT = "edit_commitment";

        public const string BUCKET_QUESTIONS = "Questions";
        public const string BUCKET_RESOURCES = "Resources";
        public const string BUCKET_CONTENT = "Content";
        public const string BUCKET_SHAREWALL = "ShareWall";
        public const string BUCKET_TRACKS = "Tracks";
        public const string BUCKET_TRACKSCHILDREN = "TracksChildren";
        public const string BUCKET_HELP = "Help";
        public const string BUCKET_PARTNERS = "Partners";
        public const string BUCKET_LIVEEVENT = "LiveEvent";
        public const string BUCKET_DAILYDEVOTIONAL = "DailyDevotional";
        public const string BUCKET_700CI = "700ci";
        public const string BUCKET_CBNDAILYDEVOTIONAL = "ZALVALINDailyDevotional";

        public const string CUSTOMURL_BADGES = "Badges";
        public const string CUSTOMURL_MEDITATE = "Meditate";
        public const string CUSTOMURL_MEDITATION_JOURNALS = "MediationJournals";
        public const string CUSTOMURL_LIVEEVENT = "LiveEvent";
        public const string CUSTOMURL_LEADERBOARDS = "Leaderboards";
        public const string CUSTOMURL_SHAKEITOUT = "Shake";
        public const string CUSTOMURL_DAILYVERSE = "DailyVerse";


        /// <summary>
        /// Tag.Type value of prayer categories. It drives the subscribe popup, the share-wall tag
        /// sorts and the preferred-tag sync.
        /// </summary>
        public const int TAGTYPE_PRAYERCATEGORY = 4;
        /// <summary>
        /// Action ids. ACTION_COMPLETE, ACTION_FAVORITE, ACTION_FOLLOW and ACTION_PRAY feed the
        /// by-action sorts in GetSortListDelegate.
        /// </summary>
        public const int ACTION_COMPLETE = 1;
        public const int ACTION_FAVORITE = 2;
        public const int ACTION_FOLLOW = 3;
        public const int ACTION_STARTITERATOR = 4;
        public const int ACTION_SHARE = 5;
        public const int ACTION_TWEET = 6;
        public const int ACTION_COMPLETEITERATOR = 7;
        public const int ACTION_PRAY = 8;
        public const int ACTION_POLL = 9;
        public const int ACTION_DISCUSS = 10;
        public const int ACTION_ADDSHARE = 11;
        public const int ACTION_FOCUS5 = 12;
        public const int ACTION_PRAISEREPORT = 13;

        /// <summary>
        /// Last tracked screen name, URL-path encoded; it holds "/" until the first
        /// TrackCustomScreen call.
        /// </summary>
        public string mLastScreen = "/";

        public Custom_App() : base()
        {
            // The base constructor has already set INSTANCE; this keeps a typed handle to the same
            // object.
            CINSTANCE = this;
            CydeRio_WebHelper.DEBUG = false;
        }

        protected override void CreateServices()
        {
            // Base Init calls this, so mServices is a Custom_Services and
            // Custom_Services.DINSTANCE is set before the configs are requested.
            mServices = new Custom_Services(this.currentUser);
        }

        public void TrackCustomScreen(string aScreenName)
        {
            // UrlPathEncode escapes spaces as %20, so "Prayer Wall" is stored and sent as
            // "Prayer%20Wall".
            mLastScreen = HttpUtility.UrlPathEncode(aScreenName);

            // Already escaped, because it goes into the query string unchanged.
            string appname = "myZALVALIN%20App";

            // Values sent for a signed-out user.
            var isLoggedIn = "false";
            var zalvalinId = "0";

            var vendorId = Android.OS.Build.Serial;
            // The manufacturer name is escaped; the SDK level is a number. For example, SDK 28
            // gives "<manufacturer>-28".
            var useragent = HttpUtility.UrlPathEncode(Android.OS.Build.Manufacturer) + "-" + Android.OS.Build.VERSION.SdkInt;

            var os_version = Android.OS.Build.VERSION.SdkInt;

            // Package info of the running app; only VersionName is used, in the url below.
            var info = ProjectMainActivity.PINSTANCE.PackageManager.GetPackageInfo(ProjectMainActivity.PINSTANCE.PackageName, 0);




            if (this.currentUser.IsLoggedIn())
            {
                isLoggedIn = "true";

                // A zalvalin_id in the user's raw data takes precedence; otherwise the user's own
                // Id is sent.
                if (this.currentUser.RawData["zalvalin_id"] != null)
                {
                    zalvalinId = (string)this.currentUser.RawData["zalvalin_id"];
                }
                else
                {
                    zalvalinId = this.currentUser.Id.ToString() ?? "";
                }
            }

            // The eventname, resolution, os and language fields are fixed and go with every screen
            // hit.
            var url = Config.APP_TRACKING_LOCATION + "custom/api/omni_postback_apps.php?appname=" + appname + "&useragent=" + useragent + "&screenname=" + mLastScreen + "&cbnid=" + zalvalinId + "&eventname=none&logged=" + isLoggedIn + "&vid=" + vendorId + "&os=android&os-version=" + os_version + "&resolution=none&app_version=" + info.VersionName + "&language=english";
            Console.WriteLine("ScreenTrack " + url);

            // The response callback is empty, so both the answer and any failure are dropped.
            CydeRio_Services.INSTANCE.api.RawGetRequest(url, delegate (JToken response)
            {
            });
        }

        public void TrackCustomEvent(string aCategory, string aEventName, string aEventLabel)
        {
            // A null name or label is replaced, so the text joined below always has defined parts.
            if (aEventName == null)
            {
                aEventName = "No Name";
            }
            if (aEventLabel == null)
            {
                aEventLabel = "";
            }
            var assetId = HttpUtility.UrlPathEncode(aCategory + " - " + aEventName + " " + aEventLabel);

        }

        public void GetPlayerMetadata(bool ignoreCache)
        {

        }

        public override void OnConfigsLoaded(string aJson)
        {
            // The tracker handlers are hooked before the base call applies the config and the app
            // launches.
            CydeRio_Tracker.onTrackCustomScreen += TrackCustomScreen;
            CydeRio_Tracker.onTrackCustomEvent += TrackCustomEvent;

            base.OnConfigsLoaded(aJson);
        }


        /// <summary>
        /// Builds the sort options for a list from its first bucket. aBuckets must have at least
        /// one entry, and a bucket not listed below gives an empty list.
        /// </summary>
        public List<SortType> GetSortListDelegate(List<string> aBuckets, List<string> aTags)
        {
            List<SortType> sortTypes = new List<SortType>();

            List<string> tagsList = new List<string>(Lang.TAGS_LIST.Split(','));
            switch (aBuckets[0])
            {
                case BUCKET_LIVEEVENT:
                    sortTypes.Add(new SortType("Recent", SortType.SOURCE_CONTENT.LIVE));
                    sortTypes.Add(new SortType("Commented On", SortType.SOURCE_CONTENT.THREADED));
                    break;
                case BUCKET_PARTNERS:
                    sortTypes.Add(new SortType("All", SortType.SOURCE_CONTENT.NONE));
                    sortTypes.Add(new SortType("Commented On", SortType.SOURCE_CONTENT.THREADED));
                    break;
                case BUCKET_QUESTIONS:
                    sortTypes.Add(new SortType("Newest", SortType.SOURCE_CONTENT.NONE));
                    // Recommended lists content the user has not yet completed, keyed by
                    // ACTION_COMPLETE.
                    sortTypes.Add(new SortType("Recommended", SortType.SOURCE_CONTENT.BYACTION_UNCOMPLETE, ACTION_COMPLETE));
                    sortTypes.Add(new SortType("Commented On", SortType.SOURCE_CONTENT.THREADED));
                    sortTypes.Add(new SortType("Favorites", SortType.SOURCE_CONTENT.BYACTION_COMPLETE, ACTION_FAVORITE));

                    // Each tag of Type 2 adds a by-tag sort limited to the Questions bucket.
                    for (int i = 0; i < Config.TAGS.Count; i++)
                    {
                        if (Config.TAGS[i].Type == 2)
                        {
                            sortTypes.Add(new SortType(Config.TAGS[i].Name, SortType.SOURCE_CONTENT.BYTAG, Custom_App.BUCKET_QUESTIONS, Config.TAGS[i].Name));
                        }
                    }

                    break;
                case BUCKET_700CI:
                    sortTypes.Add(new SortType("Newest", SortType.SOURCE_CONTENT.NONE));
                    sortTypes.Add(new SortType("Commented On", SortType.SOURCE_CONTENT.THREADED));
                    sortTypes.Add(new SortType("My Favorites", SortType.SOURCE_CONTENT.BYACTION_COMPLETE, ACTION_FAVORITE));

                    // WATCH_TAG_NAMES holds a JSON array of strings. For example,
                    // ["Faith","Family"] adds two by-tag sorts; null or empty text adds none.
                    string watchTags = Lang.WATCH_TAG_NAMES;

                    if (watchTags != null)
                    {
                        if (watchTags.Length > 0)
                        {
                            // JArray.Parse throws on text that is not a JSON array.
                            foreach (string element in JArray.Parse(watchTags).Children())
                                sortTypes.Add(new SortType(element, SortType.SOURCE_CONTENT.BYTAG, Custom_App.BUCKET_700CI, element));
                        }
                    }

                    break;
                case BUCKET_CONTENT:
                case BUCKET_RESOURCES:
                    sortTypes.Add(new SortType("Newest", SortType.SOURCE_CONTENT.NONE));
                    sortTypes.Add(new SortType("Commented On", SortType.SOURCE_CONTENT.THREADED));
                    sortTypes.Add(new SortType("My Favorites", SortType.SOURCE_CONTENT.BYACTION_COMPLETE, ACTION_FAVORITE));

                    for (int i = 0; i < Config.TAGS.Count; i++)
                    {
                        if (Config.TAGS[i].Type == 2)
                        {
                            // Uses the list's own bucket, so Content and Resources each filter by
                            // tag within themselves.
                            sortTypes.Add(new SortType(Config.TAGS[i].Name, SortType.SOURCE_CONTENT.BYTAG, aBuckets[0], Config.TAGS[i].Name));
                        }
                    }
                    break;
                case BUCKET_SHAREWALL:
                    sortTypes.Add(new SortType("Newest", SortType.SOURCE_CONTENT.NONE));
                    sortTypes.Add(new SortType("Commented On", SortType.SOURCE_CONTENT.THREADED));
                    // The share wall sorts by ACTION_PRAY and by author, and its tag sorts use
                    // prayer categories instead of Type 2.
                    sortTypes.Add(new SortType("Shares I've Prayed For", SortType.SOURCE_CONTENT.BYACTION_COMPLETE, ACTION_PRAY));
                    sortTypes.Add(new SortType("My Shares", SortType.SOURCE_CONTENT.AUTHOR));

                    for (int i = 0; i < Config.TAGS.Count; i++)
                    {
                        if (Config.TAGS[i].Type == TAGTYPE_PRAYERCATEGORY)
                        {
                            sortTypes.Add(new SortType(Config.TAGS[i].Name, SortType.SOURCE_CONTENT.BYTAG, Custom_App.BUCKET_SHAREWALL, Config.TAGS[i].Name));
                        }
                    }

                    break;
                case BUCKET_TRACKS:
                    sortTypes.Add(new SortType("Newest", SortType.SOURCE_CONTENT.NONE));
                    break;
                case BUCKET_TRACKSCHILDREN:
                    sortTypes.Add(new SortType("Sort By Newest", SortType.SOURCE_CONTENT.NONE));
                    // Lists events the user follows, keyed by ACTION_FOLLOW.
                    sortTypes.Add(new SortType("Events I'm Following", SortType.SOURCE_CONTENT.BYACTION_COMPLETE, ACTION_FOLLOW));
                    break;

            }

            return sortTypes;
        }
    }
}
