using System;

namespace Models.Personal
{
    /// <summary>A month whose pay slips were sent (table PaySlipNotification).</summary>
    public class PaySlipNotificationModel
    {
        public int Id { get; set; }
        public int PYear { get; set; }
        public int Period { get; set; }
        public int SendBy { get; set; }
        public DateTime SendDate { get; set; }
    }
}
