namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic sponser role (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicSponserRoleModel
    {
        public int? SponserRoleCode { get; set; }
    }
}
