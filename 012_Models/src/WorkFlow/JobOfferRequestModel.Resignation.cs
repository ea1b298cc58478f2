namespace Models.WorkFlow
{
    /// <summary>The job-offer part of a master request: the candidate, the job and the offer sent for signature.</summary>
    public partial class JobOfferRequestModel
    {
        public int? MasterRequestCode { get; set; }
        public int? JobOfferCode { get; set; }
        public int ForeignerUserCode { get; set; }
        public int RecruitJobCode { get; set; }
        public string SectionCode { get; set; }
        /// <summary>The candidate's name, filled by the screen from the foreigner user.</summary>
        public string CandidateName { get; set; }
    }
}
namespace Models.WorkFlow.ApiDto
{
    public partial class ApiMasterRequestsModel
    {
        public JobOfferRequestModel JobOfferRequest { get; set; }
    }
}
