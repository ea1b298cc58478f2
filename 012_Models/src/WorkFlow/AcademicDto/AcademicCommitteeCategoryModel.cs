namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic committee category (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCommitteeCategoryModel
    {
        public int? CommitteeCategoryCode { get; set; }
    }
}
