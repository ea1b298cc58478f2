namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic relevance type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicRelevanceTypeModel
    {
        public int? RelevanceTypeCode { get; set; }
    }
}
