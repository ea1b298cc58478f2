namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic semester (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicSemesterModel
    {
        public int? SemesterCode { get; set; }
    }
}
