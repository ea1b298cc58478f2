namespace Models.WorkFlow.ApiDto
{
    /// <summary>The request parts of the workflow screens M, N, O, R.</summary>
    public partial class ApiMasterRequestsModel
    {
        public ReimbursementRequestModel ReimbursementRequest { get; set; }
        public MedicalInquiryRequestModel MedicalInquiryRequest { get; set; }
    }
}
