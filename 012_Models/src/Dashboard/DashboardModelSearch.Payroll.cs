namespace Models.Dashboard
{
    public partial class DashboardModelSearch
    {
        /// <summary>The payroll year and month (period) of the payroll dashboards; no month means the whole year.</summary>
        public int? Year { get; set; }
        public int? Month { get; set; }
        /// <summary>The promotion reasons picked, comma separated.</summary>
        public string SrcPromotionReasons { get; set; }
    }
}
