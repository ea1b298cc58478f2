namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A research profile type as the academic workflow web API returns it.</summary>
    public partial class AcademicResearchProfileTypeModel
    {
        public int? ResearchProfileTypeCode { get; set; }
    }
}
