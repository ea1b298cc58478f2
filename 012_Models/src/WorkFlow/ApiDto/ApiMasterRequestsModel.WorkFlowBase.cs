using System.Collections.Generic;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The master request's fields the workflow base controller reads (track, employee, signature steps).</summary>
    public partial class ApiMasterRequestsModel
    {
        public int TrackCode { get; set; }
        public int? EmployeeCode { get; set; }
        public List<ApiMasterRequestsSignatureModel> WfMasterRequestsSignatures { get; set; } = new List<ApiMasterRequestsSignatureModel>();
    }

    public partial class ApiMasterRequestsSignatureModel
    {
        public int MasterRequestSignatureCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int StepNumber { get; set; }
    }
}
