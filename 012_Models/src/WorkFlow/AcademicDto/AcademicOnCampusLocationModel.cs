namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic on campus location (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicOnCampusLocationModel
    {
        public int? OnCampusLocationCode { get; set; }
    }
}
