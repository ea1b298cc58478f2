namespace Models.Personal
{
    public partial class VacationTypeModel
    {
        /// <summary>The kind the vacation counts against (1 annual, 2 day off, 3 holiday, 4 other).</summary>
        public int? VacationCollectCode { get; set; }

        /// <summary>The colour the calendar shows the vacation in, as a BGR number.</summary>
        public double? MYColor { get; set; }
    }
}
