/*
 * Holds app-wide settings as public static fields that any code can read or overwrite at run time.
 * Some have defaults: API and web base URLs, feature flags, labels and counters. Others stay null
 * or zero until set elsewhere. Nothing here validates or locks a value. A change takes effect
 * wherever the field is next read, but values copied out earlier keep their old contents, such as
 * a client built from a URL.
 */
using System.Collections.Generic;
using System.Linq;

namespace CydeRio.Core {
    public class Config
    {
        // constants loaded from cloud_defaults (preferences)
        public static string APP_NAME;
        public static string APP_ID;
        public static string APP_LOGO;
        public static string APP_KEY;
        public static string APP_CONFIG;

        // config
        public static string APP_API_LOCATION = "https://www.app.example/api/";
        /// <summary>
        /// APP_API_LOCATION above is the base URL given to RestClient. The services constructor
        /// reads it once for its own client, while both upload methods build a new client per call,
        /// so only the uploads see a later change.
        /// </summary>
        public static string APP_API_ROOT = "https://www.app.example/api/";
        public static string APP_WEB_LOCATION = "https://www.app.example/";
        public static string APP_TRACKING_LOCATION = "https://tracking.example/";
        public static string APP_SHARE_LOCATION = "https://www.app.example/#/";
        public static string APP_EMBEDLOCATION = "https://www.app.example/embed/";
        public static string APP_STYLESHEET = "";
        public static string APP_EXTERNALACCOUNTUPDATE = "https://www.app.example/account";
        public static string S3_IMAGEBUCKET_LOCATION = "https://storage.googleapis.com/example-bucket/";
        /// <summary>
        /// Matches a link on the app's domain (the dot is escaped, so it must be literal), then an
        /// optional "/#/", an optional "/" or "/MB" segment, a slash, a section word, a numeric id
        /// and an optional second numeric segment. For example, "app.example/news/123/45" gives
        /// section "news" in group 4, id "123" in group 5 and "/45" in group 6.
        /// </summary>
        public static string MATCH_STRING = "app\\.example(\\/#/)?(\\/(MB)?)?\\/(news|user|competition|qualifyingcontent|lists|shoppingentry)\\/(\\d+)(\\/\\d+)?";
        public static string APP_LOGO_LOCATION = "https://storage.googleapis.com/example-bucket/storage/apps/hub/assets/app_logo_horizontal.png";
        public static string FACEBOOK_URL = "https://www.facebook.com/exampleapp";
        public static string INSTAGRAM_URL = "https://www.instagram.com/exampleapp/?hl=en";
        public static string TWITTER_URL = "https://twitter.com/exampleapp";
        public static bool SHOW_ICONS = false;

        // FormStack
        public static string FORMSTACK_SUPPORT_URL = "https://www.formstack.com/forms/?SUPPORT_FORM_ID";
        public static string FORMSTACK_INTERESTED_URL;
        public static string FORMSTACK_VALIDATION_URL = "https://www.formstack.com/forms/?VALIDATION_FORM_ID";
        public static string FORMSTACK_NEWSLETTER_URL;
        public static string FORMSTACK_SUGGESTION_URL = "https://www.formstack.com/forms/index.php?form=SUGGESTION_FORM_ID";
        public static string FORMSTACK_RESET_CODE;
        public static string FORMSTACK_SIGNUP_URL;

        public static string SHARE_APP_URL = "";

        // Google Analytics
        public static string GA_URL;
        public static string GA_ID;
        public static string GA_NAME;

        // Zoom maps
        public static string ZOOMCAT_PARTICIPANTS_URL;

        // Resources Information:
        public static string RESOURCES_AREA = "Browse Program Resources";
        public static string RESOURCES_CATEGORIES = "Program Resource";
        public static string RESOURCES_ACTIONS = "Resource Downloaded";
        public static string RESOURCES_TITLE = "Program Resource";
        public static bool PIN_APP_RESOURCES_CATEGORIES = false;
        public static bool USE_APP_RESOURCES_PROTOTYPE = false;
        public static int RESOURCES_TAG_GROUP_SELECTOR = 16;

        /// <summary>
        /// The six bucket keys of DEFAULT_INCREMENTORS below must stay distinct. The collection
        /// initializer calls Add, which throws on a duplicate key when Config is first initialized.
        /// </summary>
        public static bool USE_INCREMENTORS;

        // converted the incrementors to a dictionary and added a (0) init to fix the dynamic app requirement
        public static Dictionary<string, int> DEFAULT_INCREMENTORS = new Dictionary<string, int>()
        {
            { CydeRio_Defaults.BUCKET_COMMUNITY, 0 },
            { CydeRio_Defaults.BUCKET_FEATURED, 0 },
            { CydeRio_Defaults.BUCKET_CONTENT, 0 },
            { CydeRio_Defaults.BUCKET_CONTENT_POLL, 0 },
            { CydeRio_Defaults.BUCKET_CONTENT_QUIZ, 0 },
            { CydeRio_Defaults.BUCKET_GRADE, 0 }
        };

        public static bool PUSH_NOTIFICATIONS = false;

        // Other Settings:
        public static int BUCKETS_MAX = CydeRio_Defaults.API_PER_PAGE_MAX;
        /// <summary>
        /// BUCKETS_MAX above is a copy of CydeRio_Defaults.API_PER_PAGE_MAX taken at type
        /// initialization, not a live link to it.
        /// </summary>
        public static bool DISPLAY_BY_USER = false;
        /// <summary>
        /// Read by Login: when true, the password goes out as its 32-character MD5 hex digest
        /// instead of as typed.
        /// </summary>
        public static bool ENCRYPTPASSWORD = false;
        /// <summary>
        /// UploadUserImage compares against this: IMAGE_TYPE_S3 selects the S3 upload endpoint, and
        /// any other value selects the plain one.
        /// </summary>
        public static int IMAGE_TYPE = CydeRio_Defaults.IMAGE_TYPES.IMAGE_TYPE_S3;
        public static string APP_VERSION_NUMBER;
        public static bool GO_TO_HOME = true;
        public static bool SHOW_HOME_INTRO = false;
        public static bool SHOW_HOME_SEARCH_BAR = false;
        public static bool IMAGES_CACHED = false;
        public static bool DESATURATE_ICONS = false;

        public static bool ATTACHABLE_PHOTOS = true; //and take a photo

        public static bool REWARD_PLAY_SOUNDS = true;

        // Navigation: the start page, and a deep link waiting to be opened (push, intent).
        public static string APP_OPENURL = "/" + (int)PageTypes.FEATURED;
        /// <summary>
        /// APP_OPENURL above is "/" followed by the numeric value of PageTypes.FEATURED. If that
        /// member were 3, it would be "/3".
        /// </summary>
        public static string APP_CUSTOMURL;

        /// <summary>
        /// A single shared list. Code that adds to it changes what every reader sees, and nothing
        /// here copies or guards it.
        /// </summary>
        public static List<Tag> TAGS = new List<Tag>();
        public static int HELP_RESOURCE_ID;
        public static int ABOUT_PARTNER_ID;
        public static int STORE_RESOURCE_ID;
        public static int HOVERVIEWCOUNT = 3;
        /// <summary>
        /// Held as text, not an int, so readers must parse it. It is paired with the flag on the
        /// next line.
        /// </summary>
        public static string MAX_COMMENT_LENGTH = "500";
        public static bool MAX_COMMENT_LENGTH_ENABLED = false;
        public static bool TAGGING_ENABLED = false;
        public static string ANDROID_COPY_PASTE_BLOCK = "";
        /// <summary>
        /// Both flags here are the strings "true"/"false", not bools, so comparisons must be made
        /// on text.
        /// </summary>
        public static string LOADCOMPLETEUSERDATA = "false";
        public static string LOADDETAILEDUSERDATA = "false";
        public static string FACEBOOK_ONCOMPLETESTRING_ANDROID = "dialog/close_window";
        public static string TWITTER_ONCOMPLETESTRING_ANDROID = "intent/tweet/complete";

        public enum SHARE_TYPE
        {
            /// <summary>
            /// Reuses the numeric value of PageTypes.ROADMAP, so the two compare equal once cast to
            /// int.
            /// </summary>
            ITERATORSINGLE = (int)PageTypes.ROADMAP
        }
    }
}
