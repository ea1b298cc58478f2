namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic project type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicProjectTypeModel
    {
        public int? ProjectTypeCode { get; set; }
    }
}
