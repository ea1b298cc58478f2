namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A co/extra-curricular activity type as the academic workflow web API returns it.</summary>
    public class AcademicCurricularActivityTypeModel
    {
        public int? CurricularActivityTypeCode { get; set; }
    }
}
