using System.Collections.Generic;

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
        public bool DependOnFinancialPrivilege { get; set; }
        public bool ShowGroup { get; set; }
        public int? DefaultTableGroupPrefix { get; set; }
        public bool Sortable { get; set; }
        public bool ShowMonthAndYear { get; set; }
        public bool ShowMonthAndYear2 { get; set; }
        public string FixedFormula { get; set; }
        public List<ReportsFormulaModel> ReportsFormulas { get; set; }
    }
}
