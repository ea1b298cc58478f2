namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic committee authorization (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicCommitteeAuthorizationModel
    {
        public int? CommitteeAuthorizationCode { get; set; }
    }
}
