using System.Collections.Generic;
using Models.WorkFlow.ApiDto;

namespace Models.WorkFlow
{
    public partial class ReimbursementReqtCustomDetailsSignModel
    {
        public ApiMasterRequestsModel RequestDetails { get; set; }
        public Personal.EmployeeModel EmployeeInfo { get; set; }
        public List<TypeResidencyFeesModel> TypeResidencyFees { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
    }
}
