/*
 * Holds the app's shared text as public static string fields on one class: menu, section, button,
 * sort, loading and error labels, long dialog descriptions, tag names, and a few stream addresses
 * and key-like tokens. Callers read them directly as Lang.FIELD, with no instance involved. The
 * fields are not readonly, so any code can reassign one at runtime, for instance to localize it,
 * and every later reader sees the new text. Values built from other fields are computed once, when
 * the type initializes, in declaration order.
 */
using System;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
	/// <summary>
	/// A global class that holds instances of commonly used strings, to be localized and used throughout the app
	/// </summary>
	public class Lang
	{
		/// <summary>
		/// Every member is static, so a Lang instance carries no state and is never needed to read
		/// the strings.
		/// </summary>
		public Lang() 
		{
		}

		public static string MEDITATE_FEATURED_BUTTON_TITLE = "Meditate";
		public static string MEDITATE_FEATURED_BUTTON_SUBTITLE = "Journal, Pray and Read Scripture";
		public static string DEFAULT_HOME_ALARM_TEXT = "Swipe to complete today's tasks!";
		public static string DEFAULT_HOME_ALARM_QUESTION = "View today's tasks now?";
		public static string DISCARD_COMMENT_HEADING = "Discard entry?";
		public static string DISCARD_COMMENT_DESCRIPTION = "";
		/// <summary>
		/// The value equals the field's own name, unlike the wording around it. Treat it as an
		/// identifier to keep stable rather than text to translate.
		/// </summary>
		public static string WATCH_TAG_NAMES = "WATCH_TAG_NAMES";
		/// <summary>
		/// DEFAULT_STATION and MEDITATION_STATION below are built from this base plus a query
		/// string. Static initializers run top to bottom, so the base must stay declared above
		/// them. If it were moved below, it would still be null when they run, and each would hold
		/// only its query part, such as "?station=praise&amp;popup=yes".
		/// </summary>
		public static string DEFAULT_STATION_BASE = "http://media.example/media/radio-embed/player.php";
		/// <summary>
		/// The concatenation happens once, during type initialization. Reassigning
		/// DEFAULT_STATION_BASE later leaves this field and MEDITATION_STATION holding the old
		/// base.
		/// </summary>
		public static string DEFAULT_STATION = ( Lang.DEFAULT_STATION_BASE + "?station=praise&popup=yes" );
		public static string MEDITATION_STATION = ( Lang.DEFAULT_STATION_BASE + "?station=selah&popup=yes" );
		/// <summary>
		/// The second base follows the same pattern, so it too must stay above the two fields built
		/// from it.
		/// </summary>
		public static string NEW_DEFAULT_STATION_BASE = "https://media.example/sites/all/libraries/radio/radio_player.php";
		public static string NEW_DEFAULT_STATION = (Lang.NEW_DEFAULT_STATION_BASE + "?station=contemporary&mode=expanded&app=mycbnapp");
		/// <summary>
		/// Ends with an empty station parameter so a caller appends the station name directly;
		/// appending praise makes the last parameter station=praise. No separator or encoding is
		/// added here, so a caller must escape a name containing spaces or an ampersand.
		/// </summary>
		public static string NEW_STATIONLESS_RADIO_URL = (Lang.NEW_DEFAULT_STATION_BASE + "?mode=expanded&app=mycbnapp&station=");
		/// <summary>
		/// A complete fixed stream address that is not built from either base, so changes to the
		/// base fields do not reach it.
		/// </summary>
		public static string NEW_MEDITATION_STATION = "https://00-selahlite-128.akacast.akamaistream.net/7/208/218874/v1/00.akacast.akamaistream.net/00-selahlite-128";
		/// <summary>
		/// CURRENT_STATION through SONG_NAME are lowercase stream_ tokens rather than sentences,
		/// and PLAYSTATE_PLAYING is a bare state word. Keep them unchanged when translating labels,
		/// because they read as identifiers, not display text.
		/// </summary>
		public static string CURRENT_STATION = "stream_current_station";
		public static string PLAYER_STATE = "stream_player_state";
		public static string ALBUM_ARTWORK = "stream_album_artwork";
		public static string ARTIST_NAME = "stream_artist_name";
		public static string SONG_NAME = "stream_song_name";
		public static string PLAYSTATE_PLAYING = "playing";
		/// <summary>
		/// Ends with a slash, so a relative artwork path can be added with plain concatenation. A
		/// path that itself starts with a slash would produce a double slash.
		/// </summary>
		public static string ALBUM_BASEURL = "http://media.example/sites/all/libraries/radio/";

		public static string TODAY_LABEL = "Today on myZALVALIN";
		public static string GOALS_LABEL = "Your Growth Goals";
		public static string ADS_LABEL = "Advertisement";
		/// <summary>
		/// A number held as text. Code that needs the numeric value has to parse it, and int.Parse
		/// throws if the text is ever changed to a non-number.
		/// </summary>
		public static string REGISTER_BADGE = "7";

		//menu buttons
		public static String MENU_BUTTON_HOME = "Home";
		/// <summary>
		/// String here and string elsewhere are the same System.String type, so the capitalisation
		/// makes no difference to callers.
		/// </summary>
		public static String MENU_BUTTON_RESOURCES = "Resource Library";
		public static String MENU_BUTTON_CHALLENGE = "Challenge";
		/// <summary>
		/// The field name keeps the HURDLES term while the text says Community Wall. When tracing a
		/// menu entry, search by field name rather than by the visible label.
		/// </summary>
		public static String MENU_BUTTON_HURDLES = "Community Wall";
		public static String MENU_BUTTON_HELP = "Help";
		public static String MENU_BUTTON_LOGIN = "Login";
		public static String MENU_BUTTON_LOGOUT = "Logout";
		public static String MENU_BUTTON_GROUPS = "Groups";
		public static String MENU_BUTTON_BADGES = "Badges";
		public static String MENU_BUTTON_MYHISTORY = "My History";
		public static String MENU_BUTTON_DAILYPROGRAMS = "Daily Programs";
		public static String MENU_BUTTON_DAILYDEVOS = "Daily Devotionals";
		public static String MENU_BUTTON_SEARCH = "Search";
		public static String MENU_BUTTON_STORE = "Rewards";
		public static String MENU_BUTTON_PARTNERS = "Partnerships";
		public static String MENU_BUTTON_EVENTS = "Events";
		public static String MENU_BUTTON_QUESTIONS = "Polls & Questions";
		public static String MENU_BUTTON_ABOUT = "About";
		public static String MENU_BUTTON_GIZMO = "ZALVALIN Spark";

		public static string DEFAULT_CHALLENGE_BACKGROUND = "ChallengeDefaultBGPic.jpg";

		public static string DEFAULT_TALK_BACKGROUND = "TalkDefaultBGPic.jpg";

		/// <summary>
		/// An id kept as text, like REGISTER_BADGE. Compare it as a string, or parse it before any
		/// numeric use.
		/// </summary>
		public static string ABOUT_ID = "11";

		/// <summary>
		/// The TAG_ fields are single-word labels. TAGS_LIST below is a separate set and contains
		/// none of them.
		/// </summary>
		public static string TAG_HUNGER = "Hunger";
		public static string TAG_EDUCATION = "Education";
		public static string TAG_EMPLOYMENT = "Employment";
		public static string TAG_EMPOWERMENT = "Empowerment";
		public static string TAG_CHALLENGE = "Challenge";
		public static string TAG_TAB = "Tab";
		public static string LOGINTOEARNPOINTS = "Login To Earn Points";

		/// <summary>
		/// Comma-separated with no spaces after the commas, so Split(',') gives exactly five
		/// entries that need no trimming: Bible Study, Culture, Life Challenges, Faith,
		/// Relationships. A tag name that contains a comma would split into two entries.
		/// </summary>
		public static string TAGS_LIST = "Bible Study,Culture,Life Challenges,Faith,Relationships";

		public static string COMPLETING = "Completing";

		/// <summary>
		/// Each DESCRIPTION_ field here pairs by suffix with a TAG_ field above (HUNGER, EDUCATION,
		/// EMPLOYMENT, EMPOWERMENT). Adding a tag that is shown with its description means adding
		/// both fields.
		/// </summary>
		public static string DESCRIPTION_HUNGER = "Nutritious food opens doors for education, clean water, a sense of hope and much more.";
		public static string DESCRIPTION_EDUCATION = "Parents place a higher value on education when they know their children will be fed a meal in school.";
		public static string DESCRIPTION_EMPLOYMENT = "Each year, tens of thousands of meals are harvested for children’s feeding and income is generated for farmers.";
		/// <summary>
		/// This value ends with a space, so an equality check against trimmed text will not match
		/// it.
		/// </summary>
		public static string DESCRIPTION_EMPOWERMENT = "Encourage women to realize their value and reach their potential through job training and education. ";

		/// <summary>
		/// Unlike the tag descriptions above, this text is unrelated to any TAG_ field, so it is
		/// not part of that suffix pairing.
		/// </summary>
		public static string DESCRIPTION_LOGIN = "Login or create an account to track your awarness levels!";

		public static string ONMONEYGIVENSTRING = "";

		public static string DONATIONS_PAGE = "https://donations.example/Donations.aspx";


		//DATA NAMES - these are what on-screen titles display
		public static string CHALLENGE = "Challenge";
		/// <summary>
		/// These are the display names for each data type. A field name and its shown text can
		/// differ: HURDLE shows Share and PARTNER shows Partnership. Screen titles can therefore
		/// change here without renaming anything.
		/// </summary>
		public static string HURDLE = "Share";
		public static string RESOURCE = "Resource";
		public static string GROUP = "Group";
		public static string EVENT = "Event";
		public static string POLL = "Poll";
		public static string PARTNER = "Partnership";
		public static string FEATURED = "Featured";

		//SORTING - text on the sort option dialogs
		public static string SORT_RESOURCE_NEWEST = "Show Newest";
		public static string SORT_RESOURCE_FAVORITES = "Show My Favorites";
		public static string SORT_RESOURCE_POPULAR = "Show Most Popular";
		public static string SORT_RESOURCE_RECOMMENDED = "Show Recommended";
		public static string SORT_RESOURCE_READ = "Show Resources I've Read";
		public static string SORT_RESOURCE_COMMENTED = "Show Resources I've Commented On";

		/// <summary>
		/// The text Show Newest appears in the resource, challenge, history, hurdle, question and
		/// store groups, so a label is unique only within its own group. Map a chosen option back
		/// to its field within one dialog, not across dialogs.
		/// </summary>
		public static string SORT_CHALLENGE_NEWEST = "Show Newest";
		public static string SORT_CHALLENGE_ACCEPTED = "Show My Challenges";

		public static string SORT_EVENTS_UPCOMMING = "Show Upcomming Events";
		public static string SORT_EVENTS_ATTENDING = "Show My Events";

		public static string SORT_EVENTSESSIONS_UPCOMMING = "Show Upcomming Sessions";
		public static string SORT_EVENTSESSIONS_COMMENTEDON = "Show Sessions I've Commented On";
		public static string SORT_EVENTSESSIONS_USER = "Show Sessions I'm Following";

		public static string SORT_HISTORY_NEWEST = "Show Newest";
		public static string SORT_HISTORY_COMMENTS = "Show My Comments";
		public static string SORT_HISTORY_RESOURCE = "Show Resource Activity";
		public static string SORT_HISTORY_EVENTS = "Show Event Activity";
		public static string SORT_HISTORY_QUESTIONS = "Show Polls Activity";
		public static string SORT_HISTORY_STORE = "Show Store Activity";
		public static string SORT_HISTORY_CHALLENGE = "Show Challenge Activity";
		public static string SORT_HISTORY_SHARE = "Show Community Wall Activity";
		public static string SORT_HISTORY_GROUP = "Show Group Activity";

		public static string SORT_HURDLE_NEWEST = "Show Newest";
		public static string SORT_HURDLE_POPULAR = "Show Most Popular";
		public static string SORT_HURDLE_RECOMMENDED = "Show Recommended";
		public static string SORT_HURDLE_MYHURDLES = "Show My Shares";
		public static string SORT_HURDLE_COMMENTED = "Show Shares I've Commented On";

		public static string SORT_QUESTION_NEWEST = "Show Newest";
		public static string SORT_QUESTION_POPULAR = "Show Most Popular";
		public static string SORT_QUESTION_ANSWERED = "Show Polls I've Taken";

		/// <summary>
		/// The group sort texts drop the Show prefix that the other groups use, so Newest here
		/// never equals Show Newest from another group.
		/// </summary>
		public static string SORT_GROUP_RECOMMENDED = "Recommended";
		public static string SORT_GROUP_NEWEST = "Newest";
		public static string SORT_GROUP_POPULAR = "Most Popular";
		public static string SORT_GROUP_CLOSEST = "Closest To Me";
		public static string SORT_GROUP_SEARCH = "Search Groups...";
		public static string SORT_GROUP_CODE = "Enter Group Code...";

		/// <summary>
		/// The store fields' text does not follow their names: SORT_STORE_ALL shows Show Newest and
		/// SORT_STORE_EXPIRING shows Show All. Go by the value, not the name, when matching what
		/// the user sees.
		/// </summary>
		public static string SORT_STORE_ALL = "Show Newest";
		public static string SORT_STORE_PURCHASES = "Show My Purchases";
		public static string SORT_STORE_EXPIRING = "Show All";

		//generic headings
		public static string HEADING_THISWEEK = "This Week On myZALVALIN";
		public static string HEADING_POPULAR = "Popular";
		public static string HEADING_AD = "Highlights";
		public static string HEADING_RECENTACTIVITY = "Recent Activity";
		public static string HEADING_UPNEXT = "UP NEXT";
		public static string HEADING_ADDRESPONSE = "ADD RESPONSE";
		public static string HEADING_MYGROUPS = "MY GROUPS";
		public static string HEADING_DISCUSSIONTOPICS = "DISCUSSION TOPICS";

		//section headers
		public static string SECTIONHEADER_FEATURED = "Home";
		public static string SECTIONHEADER_CHALLENGES = "Challenges";
		public static string SECTIONHEADER_CHALLENGE = "Challenge";
		/// <summary>
		/// SECTIONHEADER_POSTHURDLE and SECTIONHEADER_HURDLE hold the same text, so the header
		/// alone does not show which of the two screens is open.
		/// </summary>
		public static string SECTIONHEADER_POSTHURDLE = "Share";
		public static string SECTIONHEADER_HURDLES = "Share Wall";
		public static string SECTIONHEADER_HURDLE = "Share";
		public static string SECTIONHEADER_MYHISTORY = "My History";
		public static string SECTIONHEADER_RESOURCES = "Resources";
		public static string SECTIONHEADER_RESOURCE = "Resource";
		public static string SECTIONHEADER_GROUPS = "Groups";
		public static string SECTIONHEADER_BADGES = "Badges";
		public static string SECTIONHEADER_EVENTS = "Events";
		public static string SECTIONHEADER_EVENT = "Event";
		public static string SECTIONHEADER_EVENTSESSIONS = "Event Sessions";
		public static string SECTIONHEADER_EVENTDETAILS = "Event Details";
		public static string SECTIONHEADER_GIZMO = "ZALVALIN Spark";
		public static string SECTIONHEADER_SEARCHGROUPS = "SEARCH GROUPS";
		public static string SECTIONHEADER_POSTTOPIC = "POST TOPIC";
		public static string SECTIONHEADER_MANAGEGROUP = "MANAGE GROUP";
		public static string SECTIONHEADER_CREATEGROUP = "CREATE GROUP";
		public static string SECTIONHEADER_PARTNERS = "PARTNERSHIPS";
		/// <summary>
		/// The header value differs from the field's name (ABOUT ME for MYACCOUNT). Change the
		/// value to retitle the screen, and leave the name as the handle callers use.
		/// </summary>
		public static string SECTIONHEADER_MYACCOUNT = "ABOUT ME";
		public static string SECTIONHEADER_NOTIFICATIONS = "NOTIFICATIONS";
		public static string SECTIONHEADER_TOPIC = "TOPIC";
		public static string SECTIONHEADER_EVENTTOPIC = "Event Topic";
		public static string SECTIONHEADER_GROUPSOPTIONS = "GROUP OPTIONS";
		public static string SECTIONHEADER_STORE = "REWARDS";
		public static string SECTIONHEADER_STOREITEM = "REWARD";
		public static string SECTIONHEADER_QUESTIONS = "QUESTIONS";


		//button text
		public static string BUTTON_JOINTHECONVERSATION = "Follow Session";
		public static string BUTTON_LEAVETHECONVERSATION = "Following Session";
		/// <summary>
		/// BUTTON_IWANTTOGO and BUTTON_IMGOING hold identical text, so the shown label alone does
		/// not reveal which of the two was used.
		/// </summary>
		public static string BUTTON_IWANTTOGO = "I'm Attending";
		public static string BUTTON_IMGOING = "I'm Attending";
		public static string BUTTON_VIEWSESSIONS = "View Schedule";
		public static string BUTTON_VIEWDETAILS = "View Details & Map";
		public static string LABEL_CREDITS = "CREDITS";
		public static string LABEL_PURCHASED = "PURCHASED";
		public static string LABEL_PURCHASE = "PURCHASE";
		/// <summary>
		/// LABEL_MORE shows BUY, so here too it is the value, not the name, that appears on screen.
		/// </summary>
		public static string LABEL_MORE = "BUY";
		public static string LABEL_VIEW = "VIEW";
		public static string BUTTON_POSTHURDLE = "SHARE";
		public static string BUTTON_VIEWPARTNER = "VIEW PARTNER";
		public static string BUTTON_VIEWRESOURCESBYPARTNER = "VIEW RESOURCES BY PARTNERSHIP";
		public static string BUTTON_ACCEPTCHALLENGE = "I ACCEPT";
		public static string BUTTON_CHALLENGEACCEPTED = "ACCEPTED";
		public static string BUTTON_ADDRESPONSE = "ADD RESPONSE";
		public static string BUTTON_FINDORGROUP = "FIND/CREATE GROUP";
		public static string BUTTON_LEARNMORE = "LEARN MORE";
		//share on social media, invite email
		public static string BUTTON_INVITEUSERS = "INVITE FRIENDS";
		//change group settings
		public static string BUTTON_MANAGEGROUP = "MANAGE GROUP";
		//(group manager)
		public static string BUTTON_ADDTOPIC = "ADD TOPIC";
		//(click on group, choose to join)
		public static string BUTTON_JOINGROUP = "JOIN GROUP";
		//(in manage group)
		public static string BUTTON_LEAVEGROUP = "LEAVE GROUP";
		public static string BUTTON_PURCHASE = "PURCHASE";
		public static string BUTTON_RESEND = "RESEND";
		public static string BUTTON_VIEWRESOURCE = "VIEW RESOURCE";
		public static string BUTTON_NOTNOW = "NOT NOW";
		public static string BUTTON_REPORTUSER = "Report Member";
		public static string BUTTON_CANCEL = "Cancel";
		public static string BUTTON_EMAILUSER = "Email Member";
		public static string BUTTON_LIVEEVENT = "Live Event";
		public static string BUTTON_ADDGROUP = "ADD GROUP";
		public static string BUTTON_LOCATENEARBYGROUPS = "LOCATE NEARBY GROUPS";
		public static string BUTTON_RESETGROUPPOSITION = "RESET GROUP POSITION";
		public static string BUTTON_CHOOSENEWIMAGE = "CHOOSE NEW IMAGE";
		public static string BUTTON_TAKENEWIMAGE = "TAKE NEW IMAGE";
		public static string BUTTON_SAVECHANGES = "SAVE CHANGES";
		public static string BUTTON_ENTERGROUPCODE = "ENTER GROUP CODE";
		public static string BUTTON_STARTAGROUP = "START A GROUP";
		public static string BUTTON_FINDORCREATEGROUP = "FIND NEARBY GROUPS";

		//long descriptions
		public static string DESCRIPTION_POSTHURDLE = "Want to share what’s on your mind? Post on the Share Wall and connect with others this way.\n\nIf you have push notifications enabled, you will be notified of any responses on what you’ve shared.\n\nYour post may take up to 1 minute to appear on the share wall.\n\nIf you need immediate help or want to talk to a Prayer Line Pastor, please call 1-800-555-0100.";
		/// <summary>
		/// The long descriptions use \n\n for paragraph breaks. A view that does not render line
		/// breaks would run the paragraphs together.
		/// </summary>
		public static string DESCRIPTION_POSTTOPIC = "Post a new discussion topic for your group.  The group will be notified of the new topic by push notifications.\n\nIf you have push notifications enabled, you will be notified of any responses on your topic.\n\nTopics may take up to 1 minute to appear in the group list.";
		public static string DESCRIPTION_POSTGROUP = "Create a public group to meet new people with similar interests or struggles in your area.  \n\nPrivate groups are useful for families, dicipleship and accountability partners and small groups.\n\nNew users can be invited through a code once the group has been created.\n\nPrivate groups will not show up in any searches.";
		/// <summary>
		/// Quoted button names are escaped with \", and the text ends in two newlines, so it leaves
		/// blank space after its last paragraph if shown as is. The quoted names must match the
		/// real button captions for the instructions to make sense.
		/// </summary>
		public static string DESCRIPTION_GROUPSOPTIONS = "Welcome to Groups!  Enjoy sharing and getting to know like minded and hearted people from all walks of life, all over the world.\n\nTo find a location or topic based group, tap \"Find A Group.\"\n\nJoin a friends group by entering their group code after tapping \"Enter Group Code.\"\n\nPress \"Start A Group\" and create a new group to connect with friends near and far.\n\n";
		public static string DESCRIPTION_LEVELUP = "Congratulations!  You Leveled Up!  Go to the store for new unlocked items!";
		public static string DESCRIPTION_DELETEHURDLE = "Are you sure you want to delete your share?";
		public static string DESCRIPTION_DELETECOMMENT = "Are you sure you want to remove this comment?";
		public static string DESCRIPTION_REPORTHURDLE = "Would you like to report this member for posting an offensive or abusive share?";
		public static string DESCRIPTION_MODERATORNOTIFIED = "A moderator was notified";

		//loading messages
		public static string LOADING = "LOADING";
		public static string LOADING_UPLOADING = "UPLOADING ITEM";
		public static string LOADING_SUCCESS = "SUCCESS";
		public static string LOADING_UPDATING = "UPDATING";
		public static string LOADING_HURDLE = "LOADING SHARE";
		public static string LOADING_HURDLES = "LOADING SHARE WALL";
		public static string LOADING_RESOURCE = "LOADING RESOURCE";
		public static string LOADING_FAVORITERESOURCE = "ADDING RESOURCE TO FAVORITES";
		public static string LOADING_COMPLETERESOURCE = "COMPLETING RESOURCE";
		public static string LOADING_RESOURCES = "LOADING RESOURCES";
		public static string LOADING_CHALLENGE = "LOADING CHALLENGE";
		public static string LOADING_ACCEPTINGCHALLENGE = "ACCEPTING CHALLENGE";
		public static string LOADING_CHALLENGES = "LOADING";
		public static string LOADING_GROUP = "LOADING GROUP";
		public static string LOADING_GROUPS = "LOADING GROUPS";
		public static string LOADING_JOINGROUP = "JOINING GROUP";
		public static string LOADING_LEAVEGROUP = "LEAVING GROUP";
		public static string LOADING_FINDINGNEWGROUPS = "FINDING NEW GROUPS";
		/// <summary>
		/// This value is identical to LOADING_FINDINGNEWGROUPS. LOADING_CHALLENGES is likewise just
		/// LOADING and LOADING_POSTHURDLE just SHARE, so several distinct operations display the
		/// same loading text.
		/// </summary>
		public static string LOADING_FINDINGNEARBYGROUPS = "FINDING NEW GROUPS";
		public static string LOADING_SEARCHINGALLGROUPS = "SEARCHING ALL GROUPS";
		public static string LOADING_CREATEGROUP = "CREATING GROUP";
		public static string LOADING_POSTHURDLE = "SHARE";
		public static string LOADING_POSTTOPIC = "POSTING TOPIC";
		public static string LOADING_TOPIC = "LOADING TOPIC";
		public static string LOADING_ADDRESPONSE = "ADDING COMMENT";
		public static string LOADING_FEATURED = "GETTING WHAT'S NEW";
		public static string LOADING_PARTNER = "LOADING PARTNERSHIP";
		public static string LOADING_PARTNERS = "LOADING PARTNERSHIPS";
		public static string LOADING_QUESTION = "LOADING QUESTION";
		public static string LOADING_ANSWERINGQUESTION = "ANSWERING QUESTION";
		public static string LOADING_STORE = "LOADING STORE";
		public static string LOADING_DELETERESPONSE = "REMOVING CONTENT";
		public static string LOADING_PURCHASINGITEM = "PURCHASING ITEM";

		//backend error messages
		public static string ERROR_LOCATIONSERVICESDISABLED = "Your location services are turned off for myZALVALIN, please enable location services in Settings->Privacy";
		/// <summary>
		/// A short form of the same condition as the field above. Changing the wording of one does
		/// not update the other.
		/// </summary>
		public static string ERROR_LOCATIONSERVICESDISABLEDSHORT = "Location Services Disabled";
	}
}
