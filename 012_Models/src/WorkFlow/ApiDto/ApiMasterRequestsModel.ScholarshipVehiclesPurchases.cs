using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The scholarship, social care, vehicle, time sheet and purchases parts of a request.</summary>
    public partial class ApiMasterRequestsModel
    {
        public ScholarshipRequestModel ScholarshipRequest { get; set; }
        public SocialCareRequestModel SocialCareRequestNavigations { get; set; }
        public VehiclesRequestModel VehiclesRequestNavigations { get; set; }
        /// <summary>The time sheet request's cost center (the employee's by default).</summary>
        public string CostCenter { get; set; }
        public List<TimeSheetRequestDetailModel> TimeSheetRequestDetail { get; set; }
        public PurchasesRequestModel PurchasesRequest { get; set; }
    }
}
