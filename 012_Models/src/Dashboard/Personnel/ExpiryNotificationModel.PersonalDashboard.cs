using System;

namespace Models.Dashboard.Personnel
{
    /// <summary>An employee's document of one expiry category (68-81) and the date it expires (or none when it is missing).</summary>
    public partial class ExpiryNotificationModel
    {
        public int ExpiryNotificationCode { get; set; }
        public string ExpiryNotificationName { get; set; }
        public DateTime ExpireDate { get; set; }
        public string DocumentNumber { get; set; }
    }
}
