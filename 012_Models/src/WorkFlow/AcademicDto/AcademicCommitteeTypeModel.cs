namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A committee type as the academic workflow web API returns it.</summary>
    public class AcademicCommitteeTypeModel
    {
        public int? CommitteeTypeCode { get; set; }
    }
}
