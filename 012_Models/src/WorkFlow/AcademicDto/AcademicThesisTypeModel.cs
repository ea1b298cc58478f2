namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic thesis type (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicThesisTypeModel
    {
        public int? ThesisTypeCode { get; set; }
    }
}
