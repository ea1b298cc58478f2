namespace Models.Dashboard.Personnel
{
    /// <summary>
    /// The filter of the expiry/missed notification screens and charts: the dashboard filter (sections, employees, dates) plus
    /// the document category chosen (68-81, CommonHelper.GetExpiryNotificationsCategories; all when empty) and the chart's
    /// search type (eDashboardStatisticsType). Partial.
    /// </summary>
    public partial class ExpiryNotificationSearch : DashboardModelSearch
    {
        public int? ExpiryNotificationCode { get; set; }

        public int SearchType { get; set; }
    }

    /// <summary>The two charts of the expiry notifications on the personnel dashboard.</summary>
    public enum eDashboardStatisticsType
    {
        BecomeExpired = 1,
        Missed = 2
    }
}
