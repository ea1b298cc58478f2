namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic scopus category (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicScopusCategoryModel
    {
        public int? ScopusCategoryCode { get; set; }
    }
}
