namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic curricular activity category (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCurricularActivityCategoryModel
    {
        public int? CurricularActivityCategoryCode { get; set; }
    }
}
