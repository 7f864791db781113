/*
 * Holds shared constants: bucket name strings, a per-page maximum of 50, two image-type codes, and
 * enums for notification and message kinds. The notification values are cast from PageTypes
 * members, so a notification and the page it opens carry the same number.
 */
namespace CydeRio.Core
{
    public class CydeRio_Defaults
    {
        public const string BUCKET_COMMUNITY = "Community";
        public const string BUCKET_FEATURED = "Featured";
        public const string BUCKET_CONTENT = "Content";
        public const string BUCKET_CONTENT_POLL = "ContentPoll";
        public const string BUCKET_CONTENT_QUIZ = "ContentQuiz";
        public const string BUCKET_GRADE = "Grade";

        public const int API_PER_PAGE_MAX = 50;

        public static class IMAGE_TYPES
        {
            public const int IMAGE_TYPE_S3 = 1;
            public const int IMAGE_TYPE_LOCAL = 2;
        }

        // A notification's type is the page id its link opens (see PageTypes).
        public enum NOTIFICATION_TYPE
        {
            NOTIFCATION_ID_HOME = (int)PageTypes.FEATURED,
            NOTIFCATION_ID_CONTENT = (int)PageTypes.CARD,
            /// <summary>
            /// Page id 14 has no PageTypes member, unlike the two values above, so it is written as
            /// a bare number and will not follow a change to PageTypes.
            /// </summary>
            NOTIFCATION_ID_USERLIST = 14
        }

        public enum MESSAGE_TYPE
        {
            MESSAGE_TYPE_BADGE = 1,
            MESSAGE_TYPE_ITERATOR = 2,
            MESSAGE_TYPE_GENERIC_DATA = 3,
            MESSAGE_TYPE_ACTION = 4,
            MESSAGE_TYPE_CAMPAIGN = 5
        }

        public enum ACTIVITY_TYPE
        {
        }
    }
}
