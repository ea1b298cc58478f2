namespace Models.Common
{
    /// <summary>A column a report can be grouped by (table ReportGroupColumn).</summary>
    public class ReportGroupColumnModel
    {
        public int ReportGroupColumnCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
    }
}
