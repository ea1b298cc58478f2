namespace Models.WorkFlow.AcademicDto
{
    /// <summary>A professional development / community service type as the academic workflow web API returns it.</summary>
    public partial class AcademicProfDevCommServiceTypeModel
    {
        public int? ProfessionalDevelopmentCommunityServiceTypeCode { get; set; }
    }
}
