namespace Models.Common
{
    /// <summary>A table a report can be grouped by (table ReportGroupTable).</summary>
    public class ReportGroupTableModel
    {
        public int ReportGroupTableCode { get; set; }
        public string Name { get; set; }
    }
}
