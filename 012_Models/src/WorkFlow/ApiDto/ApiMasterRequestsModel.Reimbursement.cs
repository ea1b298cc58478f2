namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the workflow request screens.</summary>
    public partial class ApiMasterRequestsModel
    {
        public ReimbursementRequestModel ReimbursementRequest { get; set; }
        public MedicalInquiryRequestModel MedicalInquiryRequest { get; set; }
    }
}
