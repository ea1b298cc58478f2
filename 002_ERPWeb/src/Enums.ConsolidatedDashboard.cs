namespace ERPWeb
{
    public static partial class Enums
    {
        /// <summary>The consolidated expiry chart's choice: documents expiring in the dates, or documents missing (as Models.Dashboard.Personnel.eDashboardStatisticsType).</summary>
        public enum ExpiryNotificationSearchType
        {
            Expired = 1,
            Missed = 2
        }
    }
}
