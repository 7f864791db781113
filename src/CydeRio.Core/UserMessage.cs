/*
 * Parses a message from a JSON object. The text is HTML-decoded and the integer message_type is
 * cast to MESSAGE_TYPE. Each optional attachment (badge, action, iterator, campaign or generic
 * data) is built only when its key is present, and the rest stay null. The raw token is kept in a
 * protected field.
 */
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public class UserMessage
    {
        protected JToken mRawData;

        public string Message { get; set; }

        public CydeRio_Defaults.MESSAGE_TYPE MessageType { get; set; }

        public Badge AttachedBadge { get; set; }

        public UserAction AttachedAction { get; set; }

        public ContentIterator AttachedIterator { get; set; }

        public Campaign AttachedCampaign { get; set; }

        public JToken GenericData { get; set; }

        public UserMessage()
        {
        }

        public UserMessage(JToken aData)
        {
            mRawData = aData;
            Message = HttpUtility.HtmlDecode((string)aData["message"]);
            // Unlike the other fields, this one is converted straight to int, so a missing
            // message_type key throws instead of becoming 0.
            MessageType = (CydeRio_Defaults.MESSAGE_TYPE)((int)aData["message_type"]);

            if (aData["badge"] != null)
                AttachedBadge = new Badge(aData["badge"]);

            if (aData["action"] != null)
                AttachedAction = new UserAction(aData["action"]);

            if (aData["iterator"] != null)
                AttachedIterator = new ContentIterator(aData["iterator"]);

            if (aData["campaign"] != null)
                AttachedCampaign = new Campaign(aData["campaign"]);

            if (aData["data"] != null)
                GenericData = aData["data"];
        }
    }
}
