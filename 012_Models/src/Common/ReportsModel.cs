namespace Models.Common
{
    /// <summary>A report of the reports screen (table Reports).</summary>
    public class ReportsModel
    {
        public int? ReportCode { get; set; }
        public int? AppModuleCode { get; set; }
        public string ReportName { get; set; }
        public string ReportNameEn { get; set; }
        public int? SecurityPrivilegeCode { get; set; }
        public bool AllClient { get; set; }
        public string FixedFormulaKey { get; set; }
        public string OtherReportStyles { get; set; }
    }
}
