namespace Models.Dashboard
{
    public partial class ChartModel
    {
        /// <summary>The field's code when it is not a number (division, department or section code), sent back on a drill-down.</summary>
        public string Code { get; set; }
    }
}
