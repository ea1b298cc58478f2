namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic co extra curricular location (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCoExtraCurricularLocationModel
    {
        public int? CoExtraCurricularLocationCode { get; set; }
    }
}
