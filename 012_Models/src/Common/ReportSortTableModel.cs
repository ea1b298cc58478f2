namespace Models.Common
{
    /// <summary>A column a report can be sorted by (table ReportSortTable), in each language.</summary>
    public class ReportSortTableModel
    {
        public int ReportSortTableCode { get; set; }
        public string TableName { get; set; }
        public string ColumnNameEn { get; set; }
        public string ColumnNameAr { get; set; }
    }
}
