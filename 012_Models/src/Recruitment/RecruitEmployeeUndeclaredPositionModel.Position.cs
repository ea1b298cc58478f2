namespace Models.Recruitment
{
    /// <summary>A position a candidate asks to be considered for though no recruit job declares it (table RecruitEmployeeUndeclaredPosition).</summary>
    public partial class RecruitEmployeeUndeclaredPositionModel
    {
        public int? RecruitEmployeeUndeclaredPositionCode { get; set; }
        public int RecruitEmployeeCode { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        /// <summary>The candidate has since applied for a recruit job of the position: the choice can no longer be removed.</summary>
        public bool IsAppliedForJob { get; set; }
    }
}
