using Newtonsoft.Json.Linq;

namespace CydeRio.Core
{
    public interface ICreateContentPanel
    {
    }

    public class AlarmEntry
    {
    }

    public class UserListNotificaiton
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Date { get; set; }
        public JToken RawData { get; set; }

        public UserListNotificaiton(JToken aData)
        {
            RawData = aData;
            Id = System.Convert.ToInt32((string)aData["notification_id"]);
            Title = System.Web.HttpUtility.HtmlDecode((string)aData["notification_title"]);
            Date = (string)aData["notification_date"];
        }
    }
}
