namespace Models.Common
{
    /// <summary>
    /// The search of the notifications list: the user's notifications, of one type when given, read (status 1) or
    /// not (status 0) when a status is given.
    /// </summary>
    public class NotificationSearch
    {
        public int UserCode { get; set; }

        public int? NotificationTypeCode { get; set; }

        public int? NotificationStatus { get; set; }

        public bool? IsReaded { get; set; }
    }
}
