namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A co/extra-curricular activity type as the academic workflow web API returns it.</summary>
    public partial class AcademicCurricularActivityTypeModel
    {
        public int? CurricularActivityTypeCode { get; set; }
    }
}
