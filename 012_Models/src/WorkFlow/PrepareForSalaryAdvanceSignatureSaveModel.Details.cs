using System.Collections.Generic;

namespace Models.WorkFlow
{
    /// <summary>What the salary advance signature form needs: the request, the employee, the comment rules, the employee's
    /// earlier salary advance requests and the files of the earlier signatures.</summary>
    public partial class PrepareForSalaryAdvanceSignatureSaveModel
    {
        public ApiDto.ApiMasterRequestsModel MasterRequest { get; set; }
        public Personal.EmployeeModel EmployeeInfoNavigations { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedCommentMandatory { get; set; }
        public List<ApiDto.ApiMasterRequestsModel> FollowRequestSalaryAdvance { get; set; } = new List<ApiDto.ApiMasterRequestsModel>();
        public List<MasterRequestsSignatureFileModel> MasterRequestsSignatureFiles { get; set; } = new List<MasterRequestsSignatureFileModel>();
    }
}
