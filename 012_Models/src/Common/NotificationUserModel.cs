namespace Models.Common
{
    /// <summary>A user a notification goes to, and whether the user has read it (table NotificationUser).</summary>
    public class NotificationUserModel
    {
        public int? UserCode { get; set; }
        public bool IsReaded { get; set; }
    }
}
