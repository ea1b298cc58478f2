namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic course level (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCourseLevelModel
    {
        public int? LevelCode { get; set; }
    }
}
