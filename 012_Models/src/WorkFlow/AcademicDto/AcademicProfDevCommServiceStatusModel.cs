namespace Models.WorkFlow.AcademicDto
{
    /// <summary>An academic prof dev comm service status (a lookup of the academic requests) as the academic workflow web API returns it.</summary>
    public partial class AcademicProfDevCommServiceStatusModel
    {
        public int? ProfessionalDevelopmentCommunityServiceStatusCode { get; set; }
    }
}
