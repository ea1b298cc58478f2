using System.Collections.Generic;
using Models.Base;

namespace Models.Common
{
    /// <summary>
    /// What the filter panel of a report shows: the report, the filters it takes and the other styles it may be printed in.
    /// </summary>
    public class ReportFilterModel
    {
        public int ReportCode { get; set; }
        public string ReportName { get; set; }
        public bool ShowMonthAndYear { get; set; }
        public List<ParameterModel> Parameters { get; set; } = new List<ParameterModel>();
        public List<LookupModel> OtherReportStyles { get; set; }
    }
}
