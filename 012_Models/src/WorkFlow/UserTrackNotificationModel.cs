namespace Models.WorkFlow
{
    /// <summary>
    /// Whether a user gets the e-mail and mobile notifications of a request type's track (table WF_UserTrackNotification).
    /// No row means both are sent.
    /// </summary>
    public partial class UserTrackNotificationModel
    {
        public int? UserTrackNotificationId { get; set; }
        public int UserId { get; set; }
        public int RequestTypeId { get; set; }
        public int TrackId { get; set; }
        public bool RecieveEmailNotifications { get; set; }
        public bool RecieveMobileNotifications { get; set; }
    }
}
