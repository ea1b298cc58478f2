namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic committee role (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCommitteeRoleModel
    {
        public int? CommitteeRoleCode { get; set; }
    }
}
