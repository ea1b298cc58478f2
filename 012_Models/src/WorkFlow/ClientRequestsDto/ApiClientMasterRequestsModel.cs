using System.Collections.Generic;

namespace Models.WorkFlow.ClientRequestsDto
{
    /// <summary>A client master request as the workflow API gives it. Partial: screens add their fields in files of their own.</summary>
    public partial class ApiClientMasterRequestsModel
    {
        public int? MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public int ToTrackCode { get; set; }
        public List<ApiClientMasterRequestsSignatureModel> WfMasterRequestsSignatures { get; set; } = new List<ApiClientMasterRequestsSignatureModel>();
    }

    /// <summary>One signature step of a client master request.</summary>
    public partial class ApiClientMasterRequestsSignatureModel
    {
        public int MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int StepNumber { get; set; }
    }
}
