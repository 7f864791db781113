/*
 * Defines the numeric page ids used in navigation and ties members of other enums to them by
 * casting. Because of this, a menu element, UI interface id, screen or notification type compares
 * equal to its page when both are read as ints. ITERATOR_TYPE and Stats.Type are not tied to
 * PageTypes.
 */
namespace CydeRio.Core
{
    // The page ids of the navigation urls "/<id>/<args>?<query>" (CydeRio_App.NavigateToUrl).
    // Every other page-id name below is an alias of these.
    public enum PageTypes
    {
        FEATURED = 1,
        CARD = 2,
        LIST = 3,
        SEARCH = 4,
        NOTIFICATIONS = 5,
        STORE = 6,
        CREATE = 7,
        /// <summary>
        /// The values jump from 7 to 11. An int from 8 to 10 can still be cast to PageTypes, but it
        /// matches no name.
        /// </summary>
        ROADMAP = 11,
        MEDITATE = 12,
        ITERATOR_CHILD = 13
    }

    public class MenuElements
    {
        public enum ENMenuElement
        {
            VIEW_CONTENT = (int)PageTypes.CARD,
            LIST_RESOURCES = (int)PageTypes.LIST,
            POST_NEW = (int)PageTypes.CREATE,
            VIEW_ITERATOR = (int)PageTypes.ROADMAP,
            /// <summary>
            /// Despite its name, VIEW_LIST shares the value 12 with MEDITATE, so it opens the
            /// meditate page id.
            /// </summary>
            VIEW_LIST = (int)PageTypes.MEDITATE
        }
    }

    public class CydeRio_UI
    {
        public enum Interface_ID
        {
            CONTENT_CARD = (int)PageTypes.CARD,
            CONTENT_ITERATOR = (int)PageTypes.ROADMAP
        }
    }

    public enum AppScreensEnum
    {
        Survey = (int)PageTypes.ROADMAP
    }

    public enum ITERATOR_TYPE
    {
        NONE = 0
    }

    public class Stats
    {
        public enum Type
        {
            AccountCreated = 1
        }
    }
}

namespace CydeRio.Enums
{
    public enum Screens
    {
        /// <summary>
        /// This enum is in the CydeRio.Enums namespace, so it needs the fully qualified name to
        /// reach PageTypes; Conversation is the CARD id 2.
        /// </summary>
        Conversation = (int)CydeRio.Core.PageTypes.CARD
    }
}
