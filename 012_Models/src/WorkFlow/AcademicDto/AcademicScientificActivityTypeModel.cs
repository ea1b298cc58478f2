namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A scientific activity type as the academic workflow web API returns it.</summary>
    public partial class AcademicScientificActivityTypeModel
    {
        public int? ScientificActivityTypeCode { get; set; }
    }
}
