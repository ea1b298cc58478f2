namespace ERPWeb.Helper
{
    /// <summary>The query string of a report request: which report, its language, filter and period.</summary>
    public class ReportQueryString
    {
        public string ReportCode { get; set; }
        public string ReportName { get; set; }
        public string ReportArea { get; set; }
        public string LangId { get; set; }
        public string SelectionFormula { get; set; }
        public string DefaultGroupCode { get; set; }
        public string SeparatePage { get; set; }
        public string SortableByCode { get; set; }
        public string SrchYear { get; set; }
        public string SrchMonth { get; set; }
        public string SrchYear2 { get; set; }
        public string SrchMonth2 { get; set; }
        public string ReadPayRoll { get; set; }
        public string CalcNo { get; set; }
        public string IsConsolidatedReport { get; set; }
        public string Notes { get; set; }
        public bool IsEmployeePrivilege { get; set; } = true;
    }
}
