using System;
using System.Collections.Generic;

namespace Models.Common
{
    /// <summary>
    /// A notification shown to users (table Notification): what it is about (its type and the code of the
    /// entity), its text and link, and its users. In the list of a user's active notifications each item
    /// stands for one type, NotificationsCount being the number of unread notifications of that type.
    /// </summary>
    public class NotificationModel
    {
        public long NotificationCode { get; set; }
        public int NotificationTypeCode { get; set; }
        public long? EntityCode { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string NotificationUrl { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreationDate { get; set; }
        public int NotificationsCount { get; set; }
        public List<NotificationUserModel> NotificationUsers { get; set; } = new List<NotificationUserModel>();
    }
}
