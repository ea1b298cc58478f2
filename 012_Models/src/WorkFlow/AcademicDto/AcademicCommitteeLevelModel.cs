namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic committee level (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCommitteeLevelModel
    {
        public int? CommitteeLevelCode { get; set; }
    }
}
