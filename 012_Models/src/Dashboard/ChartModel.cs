namespace Models.Dashboard
{
    /// <summary>
    /// One slice/bar of a dashboard chart: the field's code (sent back when the slice is clicked, to list its rows),
    /// its name in the user's language and its figure. PARTIAL: a dashboard that needs more adds them in its own part.
    /// </summary>
    public partial class ChartModel
    {
        public int FieldCode { get; set; }

        public string FieldName { get; set; }

        public decimal Value { get; set; }
    }
}
