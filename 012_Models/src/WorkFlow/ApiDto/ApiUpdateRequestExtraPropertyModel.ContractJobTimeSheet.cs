using System;

namespace Models.WorkFlow.ApiDto
{
    /// <summary>The contract a renew-contract request's signer sets (contract type and its dates).</summary>
    public partial class ApiUpdateRequestExtraPropertyModel
    {
        public byte? RenewContractRequestRenewContractCode { get; set; }
        public DateTime? RenewContractRequestRenewContractFromDate { get; set; }
        public DateTime? RenewContractRequestRenewContractToDate { get; set; }
        public string NewJobRequestSectionCode { get; set; }
        public ApiUpdateMonthlyEffectReqPropertyModel UpdateMonthlyEffectReqProperty { get; set; }
        public System.Collections.Generic.List<ApiUpdateTimeSheetRequestDetailReqPropertyModel> TimeSheetRequestDetailReqProperty { get; set; }
    }
}
