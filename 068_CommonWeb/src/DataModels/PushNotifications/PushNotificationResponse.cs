using System.Collections.Generic;

namespace Common.Web.DataModels.PushNotifications
{
    /// <summary>
    /// The notification server's answer: the notifications to show and when to ask again, as Unix
    /// timestamps in seconds.
    /// </summary>
    public class PushNotificationResponse
    {
        public long Next { get; set; }

        public List<PushNotificationItem> Result { get; set; } = new List<PushNotificationItem>();
    }

    public class PushNotificationItem
    {
        public long Start { get; set; }

        public long End { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }
    }
}
