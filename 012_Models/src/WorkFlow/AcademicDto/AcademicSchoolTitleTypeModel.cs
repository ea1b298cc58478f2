namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic school title type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicSchoolTitleTypeModel
    {
        public int? SchoolTitleTypeCode { get; set; }
    }
}
