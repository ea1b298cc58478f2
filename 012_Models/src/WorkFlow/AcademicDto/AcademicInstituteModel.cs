namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An institute of a post-graduate supervision as the academic workflow web API returns it.</summary>
    public partial class AcademicInstituteModel
    {
        public int? InstituteCode { get; set; }
    }
}
