namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the workflow screens P, S-Z.</summary>
    public partial class ApiMasterRequestsModel
    {
        public ScholarshipRequestModel ScholarshipRequest { get; set; }
        public SocialCareRequestModel SocialCareRequestNavigations { get; set; }
        public VehiclesRequestModel VehiclesRequestNavigations { get; set; }
    }
}
