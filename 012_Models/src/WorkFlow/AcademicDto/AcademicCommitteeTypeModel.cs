namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A committee type as the academic workflow web API returns it.</summary>
    public partial class AcademicCommitteeTypeModel
    {
        public int? CommitteeTypeCode { get; set; }
    }
}
