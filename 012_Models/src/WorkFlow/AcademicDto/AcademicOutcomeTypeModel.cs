namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic outcome type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicOutcomeTypeModel
    {
        public int? OutcomeTypeCode { get; set; }
    }
}
