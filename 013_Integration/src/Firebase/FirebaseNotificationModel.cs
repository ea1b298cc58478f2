using System.Collections.Generic;

namespace SST.Firebase.Models
{
    /// <summary>One push notification to the mobile devices (FCM tokens) of one user.</summary>
    public class FirebaseNotificationModel
    {
        public List<string> UserFcmTokenLst { get; set; } = new List<string>();
        public int Status { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        /// <summary>Extra data (JSON) the mobile application reads to open the request.</summary>
        public string MoreDataJson { get; set; }
    }
}
