/*
 * Declares an empty panel interface, an empty alarm class and a notification model read from a
 * JSON object.
 */
using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public interface ICreateContentPanel
    {
    }

    public class AlarmEntry
    {
    }

    public class UserListNotification
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Date { get; set; }
        public JToken RawData { get; set; }

        /// <summary>
        /// A missing notification_id gives Id 0 and a non-numeric one throws; the title is
        /// HTML-decoded, so "A &amp;amp; B" becomes "A &amp; B".
        /// </summary>
        public UserListNotification(JToken aData)
        {
            RawData = aData;
            Id = System.Convert.ToInt32((string)aData["notification_id"]);
            Title = System.Web.HttpUtility.HtmlDecode((string)aData["notification_title"]);
            Date = (string)aData["notification_date"];
        }
    }
}
